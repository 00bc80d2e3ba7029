/*
 * Keeps a ground grid plane attached to the view's focus and cross-fades it when the view moves to
 * a different focus. On each view update, before elements attach, it steps a small None, Hiding,
 * Showing state machine: the plane fades out while still aimed at the previous target, then is
 * aimed at the next target and fades back in. Register and Unregister add and remove the plane
 * from the view target's children and from the update hook.
 */
using UnityEngine;

namespace DrariFen.ViewAddons.GroundGrid
{
	public class GroundGridAddon : ViewAddon
	{
		public PlaneElement plane;

		OnMovePhase onMovePhase = OnMovePhase.None;
		float onMovePhaseTimeElapsed = 0f;
		
		public float positionOffsetRatio
		{
			get => plane.positionOffsetRatio;
			set => plane.positionOffsetRatio = value;
		}

		public float hideDurationOnMove = 0.25f;
		public float showDurationOnMove = 0.50f;

		protected override void Register()
		{
			base.Register();
			
			view.onUpdateView_BeforeElementsAttach += OnBeforeElemenetsAttach;
			plane.opacity = 1;
			view.target.childs.Add(plane);
		}

		protected override void Unregister()
		{
			base.Unregister();

			view.onUpdateView_BeforeElementsAttach -= OnBeforeElemenetsAttach;
			view.target.childs.Remove(plane);
			plane.gameObject.SetActive(false);
		}

		void OnBeforeElemenetsAttach()
		{
			View.Target target = view.target;
			bool moving = view.addons.interactMove.moving;
			// Only a move between focuses that differ triggers the fade; all other frames take the
			// else branch.
			if (moving && !view.addons.interactMove.prevView.focus.EqualsCountingWithCreatedGroupChild(view.addons.interactMove.nextView.focus))
            {
				// Hide prev -> change focus -> Show next
				switch (onMovePhase)
                {
					case OnMovePhase.None:
						{
							// Hiding starts this frame with zero elapsed time, so the opacity
							// formula below still gives 1 for this frame.
							onMovePhase = OnMovePhase.Hiding;
							onMovePhaseTimeElapsed = 0;
							break;
						}
					case OnMovePhase.Hiding:
						{
							onMovePhaseTimeElapsed += Time.deltaTime;
							// Switching to the next target waits for both the hide time and 85% of
							// the move rotation, so a fast move still waits for the fade and a
							// short fade still waits for the camera.
							if (onMovePhaseTimeElapsed > hideDurationOnMove && view.addons.interactMove.rotationReachedPercent >= 0.85f)
                            {
								onMovePhase = OnMovePhase.Showing;
								onMovePhaseTimeElapsed = 0;
							}
							break;
                        }
					case OnMovePhase.Showing:
						{
							onMovePhaseTimeElapsed += Time.deltaTime;
							break;
                        }
				}


				switch (onMovePhase)
				{
					case OnMovePhase.Hiding:
						{
							target = view.addons.interactMove.prevView;
							// Opacity follows whichever of rotation progress and fade time is
							// further behind; with hideDurationOnMove 0.25, 0.1 s elapsed gives
							// 0.4 and rotation 0.17 gives 0.2, so opacity is 0.8.
							plane.opacity = 1f - Mathf.Min(Mathf.Clamp01(view.addons.interactMove.rotationReachedPercent / 0.85f), Mathf.Clamp01(onMovePhaseTimeElapsed / hideDurationOnMove));
							break;
						}
					case OnMovePhase.Showing:
						{
							target = view.addons.interactMove.nextView;
							plane.opacity = Mathf.Clamp01(onMovePhaseTimeElapsed / showDurationOnMove);
							break;
						}
				}
			}
            else
            {
				onMovePhase = OnMovePhase.None;
				onMovePhaseTimeElapsed = 0;

				if (plane.opacity < 1)
				{
					// After a move, opacity climbs back at 1/showDurationOnMove per second, so it
					// goes from 0 to 1 in 0.5 s by default.
					plane.opacity = Mathf.Clamp01(plane.opacity + Time.deltaTime / showDurationOnMove);
				}
			}

			plane.target.CopyFrom(target.focus);
			plane.includeTargetRotation = target.includeFocusRotation;
		}

		private enum OnMovePhase
        {
			None,
			Hiding,
			Showing,
        }
	}
}
