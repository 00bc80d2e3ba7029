/*
 * Engine for a scene centred on one proxy element. At startup it resets the options so the view
 * orbits that element, and every frame it rotates the element to the ground rotation of its
 * position before the base update runs.
 */
namespace DrariFen.ProxyProject
{
	public class ProxyProjectEngine : Engine
	{
		public ProxyElement baseElement;

		#region Auto proccess
		protected override void InitEngine(bool start)
		{
			// Initialization always runs with start set to true, whatever the caller passes.
			base.InitEngine(true);
		}

		protected override void StartEngine()
		{
			//script default options
			ResetDefaultOptions();

			base.StartEngine();
		}

		protected override void Update()
		{
			baseElement.SetRotation(baseElement.position.GetSphereGroundRotation());

			base.Update();
		}
		#endregion Auto proccess

		public void ResetDefaultOptions()
		{
			view.target.focus.CopyFrom(baseElement.selfTarget);
			view.target.includeFocusRotation = true;
			view.target.position.space = baseElement.radius.space;
			// The view distance is set from three times the element's radius size in its radius
			// space, for example 6 for a radius of 2.
			view.target.position.SetSphere(0f, 30f, baseElement.radius.size * 3f);

			date.SetPlayType(Date.PlayType.Actual);

			foreach (Body body in view.elementsAll.bodies)
			{
				body.enablePathLine = false;
			}

			//enable only base element and adjust some values
			foreach (Element elem in view.elementsAll.elements)
			{
				// Every element is enabled first. Then DSOs are disabled, proxies other than
				// baseElement are disabled, and comets, dwarfs and spacecraft are disabled.
				elem.enableElement = true;

				if (elem.dso != null) elem.enableElement = false;
				else if (elem.proxy != null) elem.enableElement = elem == baseElement;
				else if (elem.body != null)
				{
					Body body = elem.body;
					if (body.type == Body.BodyType.Comet || body.type == Body.BodyType.Dwarf || body.type == Body.BodyType.Spacecraft)
					{
						body.enableElement = false;
					}
				}
			}

			//disable unused components
			view.addons.DisableAll();

			// All addons are disabled first, so only the orbit interaction and the ground grid set
			// after this stay on.
			view.addons.SetInteract(view.addons.interactOrbit);

			view.addons.groundGrid.gameObject.SetActive(true);
			view.addons.groundGrid.positionOffsetRatio = 0.15f;

			view.addons.positionLines.gameObject.SetActive(false);

			view.elementsAll.starsGroup.stars.enableParticles = false;
			view.elementsAll.starsGroup.constellations.enableType = DrariFen.Stars.ConstellationsControl.EnableType.None;
			view.elementsAll.starsGroup.enableFindingPointerObject = DrariFen.Stars.StarsGroup.EnableFindingPointerObject.None; ;
		}
	}
}
