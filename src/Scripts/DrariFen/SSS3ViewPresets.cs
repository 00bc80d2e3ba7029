/*
 * Builds named camera arrangements for the engine's View and classifies any current view back into
 * the nearest of them. SetPreset pauses playback, picks the look or orbit interaction and the time
 * slider mode, then lets one SetPreset_ helper write focus and position into view.target through
 * the nested Switcher. The Switcher records where the new focus sat before the jump. SetPreset
 * then either keeps the previous camera distance and glides to the new one, or starts a short
 * tween-in and marks a major change for the current frame. GetNearestPresetFromView compares the
 * camera-to-focus distance with thresholds taken from radii and child semi-major axes, and the
 * first match in a fixed priority wins. Static scratch MDist and MSpace fields are shared by every
 * instance and rewritten on each call, so these calculations must not overlap.
 */
using System;
using UnityEngine;
using DrariFen;
using DrariFen.Stars;

namespace DrariFen.SSS3
{
	public class ViewPresets : MonoBehaviour
	{
	
		public SSS3Engine engine;
		
		public DrariFen.UI.TimePlaySlider timeplaySlider;
		public LatLonElement latLon;

		/// <summary>
		/// Every member reads the view through the engine, so engine must be assigned before any
		/// call or Unity callback.
		/// </summary>
		public View view { get { return engine.view; } }
		

		/// <summary>
		/// Fraction of the screen a sphere should fill, passed to View.Camera.SphereDistance to
		/// turn a radius into a camera distance.
		/// </summary>
		public float defaultPlanetOrbitScreenSize = 0.7f;
		public float defaultPlanetSystemScreenSize = 1f;
		/// <summary>
		/// Log-size offset the Switcher applies before tweening back; the Short and Long maxima are
		/// the tween speeds for the tween-in and for keeping the previous distance.
		/// </summary>
		public float interactOrbitLogTweenStep = 0.15f;
		public float interactOrbitLogTweenMaxPSShort = 0.5f;
		public float interactOrbitLogTweenMaxPSLong = 2f;
		/// <summary>
		/// Degrees added to the normal 60° field of view for the look tween-in, and the maximum
		/// tween speed back in degrees per second.
		/// </summary>
		public float interactLookFOVTweenStep = 10f;
		public float interactLookFOVTweenMaxPS = 250f;
		/// <summary>
		/// Atmosphere alpha when the camera is fully on the ground; AfterElementsAttach lerps from
		/// 1 toward this value.
		/// </summary>
		public float alphaAtmosphereOnGround = 0.7f;

		public int majorChangeFrame = 0;
		/// <summary>
		/// True only during the frame in which SetPreset reset the position; on later frames it
		/// returns false even while majorChange stays true.
		/// </summary>
		public bool IsMajorChange() {
			return majorChange && majorChangeFrame == Time.frameCount;
		}


		/// <summary>
		/// Holds the previous focus and the new target's prior view position, so the finishing
		/// tween can choose its direction.
		/// </summary>
		private Switcher switcher = new Switcher();
		
		/// <summary>
		/// Snapshot of view.target taken at the start of SetPreset and cleared at its end; it is
		/// used only to decide whether the old distance is kept.
		/// </summary>
		private View.Target prevView = new View.Target();
		private bool firstRun = true;
		/// <summary>
		/// Star index 0 of starsGroup, the same index IsTargetSunOrAroundSun treats as the home
		/// star; it is reset on every SetPreset and is the default look-from point for PlanetOrbit.
		/// </summary>
		private Element.Target sunTarget = new Element.Target();


		/// <summary>
		/// Reusable scratch values that spare allocations; their contents are only valid within a
		/// single call.
		/// </summary>
		private MSpace tempPosition = new MSpace();
		private MDist tempDistance = new MDist();
		private MSpace lowestOrbitPointOfChildMoons = new MSpace();
		private MDist largestSMAxisOfChildMoons = new MDist();
		private Element.Target target = new Element.Target();
		private MDist distanceFromGround = new MDist();
		/// <summary>
		/// Static, so all instances share it.
		/// </summary>
		private static MSpace targetViewPosition = new MSpace();
		
		
		/// <summary>
		/// SetPreset has no branch for Other or StarSystem; for those only the shared steps run,
		/// and GetNearestPresetFromView never returns Other because its galaxy flag starts true.
		/// </summary>
		public enum Type{ Other, Nightsky, PlanetOrbit, ObjectOnOrbit, PlanetSystem, SolarSystem, StarSystem, NearStars, Galaxy}
		private Type _current = Type.Nightsky;
		public bool majorChange = true;
		private Element.Target _currentTarget = new Element.Target();
		/// <summary>
		/// Recomputes lazily: the preset is classified again only when the view focus no longer
		/// matches the focus cached by the last UpdateCurrentPreset.
		/// </summary>
		public Type current { get {
			if( ! _currentTarget.EqualsCountingWithCreatedGroupChild( view.target.focus ) ){
				UpdateCurrentPreset();
			}
			return _current;
		}}

		/// <summary>
		/// The cached focus is converted to its element group, so later comparisons in current
		/// match a focus that was converted the same way.
		/// </summary>
		public void UpdateCurrentPreset(){
			_current = GetNearestPresetFromView();
			_currentTarget.CopyFrom( view.target.focus );
			_currentTarget.ConvertElementToElementGroupIfPossible();
		}
		
		/// <summary>
		/// Works on a copy of _target, so the helpers below can convert and move it without
		/// touching the caller's object.
		/// </summary>
		public void SetPreset(Type _type, Element.Target _target = null){
			
			Element.Target target = new Element.Target( _target );

			view.pointerEvents.elementFocus.ClearElement();
						
			// ObjectOnOrbit needs a spacecraft with TLE data; otherwise the call returns after
			// only the focus highlight has been cleared.
			if( _type == Type.ObjectOnOrbit ){
				if( ! IsSpacecraftTLE( target ) ){
					Debug.LogError( "trying to set preset ObjectOnOrbit of invalid target [" + target + "]" );
					return;
				}
				view.pointerEvents.elementFocus.CopyFrom(target); //doubled view.Select() not required
			}
			
			target.CopyFrom( target );
			target.ConvertElementToElementGroupIfPossible();
			
			// The snapshot must be taken before the helpers replace view.target.focus.
			prevView.CopyFrom( view.target, false );
			prevView.focus.ConvertElementToElementGroupIfPossible();
			
			// Read before SetInteract swaps addons, because keeping the distance needs the orbit
			// interaction to have been active both before and after.
			bool prevInteract_Orbit = view.addons.interactOrbit.isActiveAndEnabled;
			view.pointerEvents.GetElementSel();
			
			view.pointerEvents.Clear();

			// Playback is paused so that bodies do not move while the camera settles.
			if( view.engine.date.playType == Date.PlayType.Play ){
				view.engine.date.SetPlayType( Date.PlayType.Pause );
			}
			
			timeplaySlider.SetPreset( _type == Type.Nightsky ? DrariFen.UI.TimePlaySlider.Preset.Nightsky : DrariFen.UI.TimePlaySlider.Preset.Default );
			
			// Nightsky uses the look interaction, and every other preset uses orbit.
			view.addons.SetInteract( _type == Type.Nightsky ? view.addons.interactLook : view.addons.interactOrbit );

			// Binds the switcher to this instance on each call, before any helper uses it.
			switcher.Init( this );
			
			sunTarget.SetElement( view.elementsAll.starsGroup, 0 );
			
			switch( _type ){
				case Type.SolarSystem: 
					SetPreset_SolarSystem( target );
					break;
				case Type.Nightsky: 
					SetPreset_Nightsky( target );
					break;
				case Type.PlanetOrbit: 
					SetPreset_PlanetOrbit( target );
					break;
				case Type.ObjectOnOrbit: 
					SetPreset_ObjectOnOrbit( target );
					break;
				case Type.PlanetSystem: 
					SetPreset_PlanetSystem( target );
					break;
				case Type.NearStars:
				case Type.Galaxy:
					SetPreset_NearStars();
					break;
			}
			
			// The old distance is kept only on a later call, for the same focus, with orbit active
			// before and after, and when the old camera distance exceeds the focus radius measured
			// in the old position's space.
			bool avoidPositionReset = false;
			if( ! firstRun 
				&& view.target.focus.EqualsCountingWithCreatedGroupChild( prevView.focus )
				&& view.addons.interactOrbit.isActiveAndEnabled
				&& prevInteract_Orbit
			){
				// Log-size difference between the preset's new position and the old one. The old
				// target is restored, and this difference is handed to the orbit interaction so
				// the camera glides to the preset distance at up to
				// interactOrbitLogTweenMaxPSLong.
				float addLogSize = Metrics.GetDeltaLogSize( prevView.position, view.target.position );

				if( prevView.position.size > view.target.focus.GetRadius( prevView.position.space ) ) {
					avoidPositionReset = true;

					view.target.CopyFrom( prevView, false );
					
					view.addons.interactOrbit.SetManualDistLogRemain( addLogSize, interactOrbitLogTweenMaxPSLong ); //smooth out the change
				}
			}
		
			majorChange = false;
			
			// Position was reset: flag the major change for this frame and start a tween-in. A
			// Nightsky call with a non-empty target tweens the field of view in with direction -1
			// (50° back to 60°); every other case uses the switcher's standard finish.
			if( ! avoidPositionReset ){
				majorChange = true;
				majorChangeFrame = Time.frameCount;
			
				if( _type == Type.Nightsky 
					&& view.addons.interactLook.isActiveAndEnabled
					&& target != null
					&& ! target.IsEmpty()
					&& target != view.elementsAll.bodyIDDict["earth"].selfTarget
				){
					switcher.SetInteractLookTweenIn( -1 );
				}
				else{
					switcher.SwitchFinishWithTween();
				}

			}
			else if(  _type == Type.ObjectOnOrbit ){
				view.target.focus.FindRelativePositionAndRotation( target, ref tempPosition );
				Vector3 lookDir = Quaternion.Inverse( view.target.focus.GetRotation() ) * tempPosition.vector.normalized;
				
				view.addons.interactOrbit.RotateAccordingToTargetViewRotation( view.target.focus, true, Quaternion.LookRotation(lookDir, Vector3.up), false );
			}
			
			// Refreshes the cached preset now that focus and position are final.
			UpdateCurrentPreset();
			
			// The spacecraft becomes the selection after the camera is placed; its pointer focus
			// was already set before the pointer state was cleared.
			if(_type == Type.ObjectOnOrbit ){ 
				view.Select( target );
			}

			// Cleared so that the snapshot does not keep references between calls.
			prevView.Clear();

			// The first call always resets the position, because the keep-distance test requires
			// firstRun to be false.
			firstRun = false;
			
		}
		
		/// <summary>
		/// Moves quickly only when orbit interaction is active and the new target is roughly in
		/// front of the camera. Otherwise, and when the target is already the focus, it falls back
		/// to a full PlanetOrbit preset. The quick path hands the flight to interactMove, which
		/// ends with the target filling defaultPlanetOrbitScreenSize; the cached preset is then
		/// refreshed lazily by current once the focus changes.
		/// </summary>
		public void ScreenTweenToPlanetOrbit(Element.Target _target){
			
			Element.Target target = new Element.Target( _target );
			
			if( view.target.focus.EqualsCountingWithCreatedGroupChild( target ) ){
				SetPreset( Type.PlanetOrbit, target );
				return;
			}
			
			
			bool quickChange = true;
			
			if( ! view.addons.interactOrbit.isActiveAndEnabled ) quickChange = false;
			
			if( quickChange ){ //check if target on screen
				view.target.FindElementViewPositonAndRotation( target, ref targetViewPosition );
				// The negated view-space vector is treated as the direction from the camera to the
				// target; the angle is measured from camera forward.
				float angle = Vector3.Angle( Vector3.forward, -targetViewPosition.vector );
				// Rejected only when the target is both off screen and more than 60° from forward,
				// so a target just past the screen edge still gets the quick move.
				if( ! view.camera.CheckOnScreen( -targetViewPosition.vector ) && angle > 60f ) quickChange = false;
			}
			
			if( ! quickChange ){ //least changes, position changes
				SetPreset( Type.PlanetOrbit, target );
				return;
			}

			engine.options.DisableSchematizeSizesSolarSystem();
			
			view.pointerEvents.Clear();

			view.pointerEvents.elementFocus.ClearElement();
			
			if( view.engine.date.playType == Date.PlayType.Play ){
				view.engine.date.SetPlayType( Date.PlayType.Pause );
			}
			
			view.addons.SetInteract( view.addons.interactMove );
			
			view.addons.interactMove.MoveFromCurrentToElementScreenSize( target, defaultPlanetOrbitScreenSize );
		}

		public void ScreenTweenToObjectOnOrbit(Element.Target _target){			
			SetPreset( Type.ObjectOnOrbit, _target );
		}

		/// <summary>
		/// Two view targets count as similar when they share the focus, differ by less than 0.1 in
		/// log size and agree on includeFocusRotation.
		/// </summary>
		private static bool CheckSimilarTarget( View.Target target1, View.Target target2 ){
			return target1.focus.EqualsCountingWithCreatedGroupChild( target2.focus )
				&& Mathf.Abs( Metrics.GetDeltaLogSize( target1.position, target2.position ) ) < 0.1f
				&& target1.includeFocusRotation == target2.includeFocusRotation;
		}


		/// <summary>
		/// Focuses the home star at SetSphereAU(0, 30, 4) and loads the archived schematized sizes.
		/// A target outside the home system is then selected and looked at, or only selected when
		/// it is the sun.
		/// </summary>
		private void SetPreset_SolarSystem( Element.Target target ){
			
			switcher.SwitchToElement( view.elementsAll.starsGroup, 0 );
			
			view.target.includeFocusRotation = false;
			view.target.position.SetSphereAU( 0, 30, 4 );
			
			engine.options.LoadSchematizeSizesSolarSystemArchived();
			
			if( target == null || target.IsEmpty() ) return;
			
			if( ! IsTargetSunOrAroundSun( target ) ){
				if( ! view.elementsAll.IsTargetSun( target ) ){
					view.SelectAndLookAt( target );
				}else{
					view.Select( target );
				}
				
				return;
			}
			
			// For a target more than 4 AU from the sun, the distance is pushed out as if the
			// target's orbit radius were a sphere filling defaultPlanetOrbitScreenSize, so the
			// whole orbit fits on screen.
			target.FindRelativePositionAndRotation( view.elementsAll.targetSun, ref tempPosition );
			if( tempPosition.GetSizeAU() > 4f ){
				view.target.position.space = tempPosition.space;
				view.target.position.size = View.Camera.SphereDistance( tempPosition.size, defaultPlanetOrbitScreenSize ); //distance from planet
			}
			
			view.Select( target );
		}
		
		/// <summary>
		/// Focuses the latLon element with its rotation included, so the camera rides the ground
		/// 1.6 units up in space 0 with identity rotation. It then turns toward the target unless
		/// the target is Earth itself.
		/// </summary>
		private void SetPreset_Nightsky( Element.Target target ){

			switcher.SwitchToElement( latLon );
			
			view.target.includeFocusRotation = true;
			view.target.position.space = 0;
			view.target.position.vector = Vector3.up * 1.6f;
			view.target.rotation = Quaternion.identity;

			engine.options.LoadSchematizeSizesNightskyArchived();

			if( target == null || target.IsEmpty() ) return;
			
			if( target.EqualsCountingWithCreatedGroupChild( view.elementsAll.bodyIDDict["earth"].selfTarget ) ) return; //already earth target

			view.SelectAndLookAt( target, true );
		}
		
		/// <summary>
		/// Sets the distance so the target's sphere fills defaultPlanetOrbitScreenSize. The camera
		/// lies along the negated relative vector toward lookFrom (the sun unless a spacecraft is
		/// given); when lookFrom is the target itself, it falls back to straight back along -Z.
		/// </summary>
		private void SetPreset_PlanetOrbit( Element.Target target, Element.Target lookFrom = null ){
			
			engine.options.DisableSchematizeSizesSolarSystem();

			switcher.SwitchToElement( target );
			
			target.GetRadius( out float radius, out int space );
			float distance = View.Camera.SphereDistance( radius, defaultPlanetOrbitScreenSize );
			
			view.target.focus.CopyFrom( target );
			view.target.focus.ConvertElementToElementGroupIfPossible();
			
			view.target.includeFocusRotation = false;
			
			view.target.position.space = space;
			if( lookFrom == null ) lookFrom = sunTarget;
			if( ! target.EqualsCountingWithCreatedGroupChild( lookFrom ) ){
				target.FindRelativePositionAndRotation( lookFrom, ref tempPosition );
				view.target.position.vector = - tempPosition.vector.normalized * distance;
			}else{
				view.target.position.vector = Vector3.back * distance;
			}
			
			// The 20° tilt is applied only when looking from the sun, which a null lookFrom
			// resolves to above.
			if( lookFrom == sunTarget ){
				view.target.position.vector = Quaternion.AngleAxis( -20, Vector3.right ) * view.target.position.vector; //tilt up angle
			}
		}
		
		/// <summary>
		/// Frames the planet the spacecraft belongs to, using the spacecraft as the look-from point
		/// so that the planet is viewed from the spacecraft's side.
		/// </summary>
		private void SetPreset_ObjectOnOrbit( Element.Target target ){
			engine.options.DisableSchematizeSizesSolarSystem();

			Element spacecraftElement = target.GetElementOrCreatedGroupKeyElement();
			// Returns silently for a non-spacecraft; SetPreset has already rejected targets
			// without TLE data.
			if( spacecraftElement.body == null || spacecraftElement.body.type != Body.BodyType.Spacecraft ) return;
			
			Body spacecraft = spacecraftElement.body;
			
			Body planet = target.GetNearestSphereBodyUpwards();
			if( planet == null ) return;
			
			SetPreset_PlanetOrbit( planet.selfTarget, spacecraft.selfTarget );
		}
		
		/// <summary>
		/// A moon is replaced by its parent planet for the measurements, but the focus stays on the
		/// original target. Missing moons are logged, and only a null planet aborts.
		/// </summary>
		private void SetPreset_PlanetSystem( Element.Target target ){
			engine.options.DisableSchematizeSizesSolarSystem();
			
			switcher.SwitchToElement( target );
			
			Body planet = target.GetNearestSphereBodyUpwards();
			
			if( planet != null && planet.type == Body.BodyType.Moon && planet.parentTarget != null && ! planet.parentTarget.IsEmpty() ){ //move to target moon's mothering planet
				planet = planet.parentTarget.GetElementOrCreatedGroupKeyElement().body;
			}
			
			if( planet == null || ! view.elementsAll.moonsDict.ContainsKey( planet ) || view.elementsAll.moonsDict[ planet ].Count == 0 ){
				Debug.LogError( "setting view preset PlanetSystem with target which has no moons" );
				if( planet == null ) return;
			}
			
			if( ! planet.FindLowestOrbitPointOfChildMoons( ref lowestOrbitPointOfChildMoons, view.engine.date.jd ) ){
				Debug.LogError( "could not find lowest moon orbit point" );
			}
			if(  ! planet.FindLargestSMAxisOfChildMoons( ref largestSMAxisOfChildMoons ) ){
				Debug.LogError( "could not find largest moon sm axis" );
			}
	
			// Faces away from the lowest moon orbit point projected onto the horizontal plane,
			// then turns 40° about the vertical and tilts 20° about the X axis.
			Quaternion rotation = Quaternion.LookRotation( -new Vector3( lowestOrbitPointOfChildMoons.vector.x, 0, lowestOrbitPointOfChildMoons.vector.z ) );
			rotation *= Quaternion.AngleAxis( -40, Vector3.up );
			rotation *= Quaternion.AngleAxis( 20, Vector3.right );
	
			// Reuses the semi-major-axis scratch to hold the camera distance at which the largest
			// moon orbit fills defaultPlanetSystemScreenSize, which is the whole screen by
			// default.
			largestSMAxisOfChildMoons.size = view.camera.SphereDistance( largestSMAxisOfChildMoons.size, defaultPlanetSystemScreenSize ); //distance from moon
	
			view.target.focus.CopyFrom( target );
			view.target.focus.ConvertElementToElementGroupIfPossible();
			
			view.target.includeFocusRotation = false;
			view.target.position.space = largestSMAxisOfChildMoons.space;
			view.target.position.vector = rotation * (Vector3.back * largestSMAxisOfChildMoons.size);
		}

		/// <summary>
		/// Shared by NearStars and Galaxy: focuses the home star at SetSphereLY(260, 20, 18).
		/// </summary>
		private void SetPreset_NearStars(){
			
			switcher.SwitchToElement( view.elementsAll.starsGroup, 0 );

			view.target.includeFocusRotation = false;
			
			view.target.position.SetSphereLY( 260f, 20f, 18f );
		
		}
		
		/// <summary>
		/// Does nothing unless the orbit object is active and the focus hierarchy holds a star
		/// other than the home star; -1 means that no star was found.
		/// </summary>
		public void TweenToNearStarsSunOnScreenDistance(){
			
			if( ! view.addons.interactOrbit.gameObject.activeSelf ) return;
			
			int starID = StarsGroup.FindStarIDFromTargetHierarchy( view.target.focus, true );
			if( starID == -1 || starID == 0 ) return;
			
			Element.Target starTarget = new Element.Target( view.elementsAll.starsGroup as ElementGroup, starID );
			starTarget.FindRelativePositionAndRotation( view.elementsAll.targetSun, ref tempPosition );
			// Turns the star-to-sun separation into a distance at which it fills
			// defaultPlanetOrbitScreenSize; the log difference from the current distance then
			// drives the orbit tween.
			tempPosition.size = View.Camera.SphereDistance( tempPosition.size, defaultPlanetOrbitScreenSize );
			float addLogSize = Metrics.GetDeltaLogSize( view.target.position, tempPosition );
			
			view.addons.interactOrbit.SetManualDistLogRemain( addLogSize, interactOrbitLogTweenMaxPSLong ); //smooth out the change
		}
				
		/// <summary>
		/// Forwards to the orbit interaction only while it is active; otherwise the call has no
		/// effect.
		/// </summary>
		public void RotateAccordingToTargetViewRotation( Element.Target target, bool tween, Quaternion addRotation, bool resetDistLogRemain = true ){
			if( view.addons.interactOrbit.isActiveAndEnabled ){
				view.addons.interactOrbit.RotateAccordingToTargetViewRotation( target, tween, addRotation, resetDistLogRemain );
			}
		}
		
		
		void OnEnable(){
			// Removing before adding keeps exactly one subscription, even if OnEnable runs
			// repeatedly.
			view.onUpdateView_AfterElementsAttach -= AfterElementsAttach;
			view.onUpdateView_AfterElementsAttach += AfterElementsAttach;
		}
		void OnDisable(){
			view.onUpdateView_AfterElementsAttach -= AfterElementsAttach;
		}

		/// <summary>
		/// Runs on every view update. Earth's atmosphere alpha is written, and its materials
		/// updated, only when the value changes.
		/// </summary>
		void AfterElementsAttach(){

			Body earth = view.elementsAll.bodyIDDict["earth"];
			SgtAtmosphere atmosphere = ((ModelEarth)(view.elementsAll.bodyIDDict["earth"].model)).GetAtmosphere();
			if( atmosphere != null ){
				float atmoPercent = CalculateBodyAtmospherePercent( earth, atmosphere );

				// Example: a percent of 0.5 gives an alpha of 1 + (0.7 − 1) × 0.5 = 0.85.
				float alpha = Mathf.Lerp( 1f, alphaAtmosphereOnGround, atmoPercent );
				if( atmosphere.Color.a != alpha ){
					atmosphere.Color = new Color( 1f, 1f, 1f, alpha );
					atmosphere.UpdateMaterials();
				}
			}
		}

		/// <summary>
		/// Returns 1 near the ground and 0 high up, from the camera's altitude relative to the
		/// body's size compared with the atmosphere height.
		/// </summary>
		private float CalculateBodyAtmospherePercent( Body body, SgtAtmosphere atmosphere ){
	
			float height = atmosphere.Height;
			
			// A camera farther than twice the radius from the centre gets 0 without a
			// ground-distance calculation.
			if( body.viewPosition.size > body.radius.GetSize( body.viewPosition.space ) * 2 ) return 0f;
			
			body.CalculateDistanceFromGround( body.viewPosition, body.viewRotation, ref distanceFromGround );
			
			// Altitude divided by (centre distance minus altitude), which makes the altitude
			// relative to the body's surface radius.
			float distance = distanceFromGround.size / (body.viewPosition.GetSize(distanceFromGround.space) - distanceFromGround.size);
			float atmoHeight_min = 0.5f * height;
			float atmoHeight_max = 0.6f * height;
			
			// Example with a Height of 0.1: the bounds are 0.05 and 0.06; a ratio of 0.055 gives 1
			// − 0.5 = 0.5, a ratio of 0.05 or less gives 1, and 0.06 or more gives 0.
			return 1f - Mathf.Clamp01( ( distance - atmoHeight_min ) / ( atmoHeight_max - atmoHeight_min ) ); //0 - small atmosphere, 1 - large atmosphere
	
		}
		public Type GetNearestPresetFromView(){
			return GetNearestPresetFromView( view, null );
		}
		/// <summary>
		/// Predicts the preset at the end of the current motion, using interactMove's next view
		/// while it is moving, or else the orbit's remaining log distance.
		/// </summary>
		public Type GetNearestPresetFromViewAfterMove(){
			View.Target moveTarget = view.target;
			float distLogAdd = 0f;
			if( view.addons.interactMove.moving ){
				moveTarget = view.addons.interactMove.nextView;
			}else if( view.addons.interactOrbit.gameObject.activeSelf ){
				distLogAdd = view.addons.interactOrbit.GetDistLogRemain();
			}
			return GetNearestPresetFromView( view, moveTarget, distLogAdd );
		}
		
		
		/// <summary>
		/// Thresholds and scratch values are static and shared by all instances, and they are
		/// rewritten on every classification. Only maxSolarSystem (20000 AU) is fixed, and
		/// maxNearStars is set once from the Milky Way radius while its size is still 0.
		/// </summary>
		public static MDist focusDistance_maxNightsky = new MDist();
		public static MDist focusDistance_maxPlanetOrbit = new MDist();
		public static MDist focusDistance_maxPlanetSystem = new MDist();
		
		public static MDist focusDistance_maxPlanetSystem_maxChildSMAxisDist = new MDist();
		public static MDist focusDistance_maxStarSystem = new MDist();
		public static MDist focusDistance_maxStarSystem_maxChildSMAxisDist = new MDist();
		public static MDist focusDistance_maxSolarSystem = MDist.CreateAU(20000);
		public static MDist focusDistance_maxNearStars = new MDist();
		
		private static MSpace focusViewPosition = new MSpace();
		private static Quaternion focusViewRotation = Quaternion.identity;
		private static MDist focusDistance = new MDist();
		private static MDist focusRadius = new MDist();
		
		/// <summary>
		/// Measures the camera's distance to the focus in the view being tested: the ground
		/// distance and radius of the nearest sphere body upward when there is one, or else the raw
		/// view distance and the target's own radius. distLogAdd shifts that distance in log scale.
		/// Each flag is then tested, and the chain at the end picks the first true one in priority
		/// order.
		/// </summary>
		public Type GetNearestPresetFromView( View view, View.Target viewTarget = null, float distLogAdd = 0f ){
			
			if( viewTarget == null ) viewTarget = view.target;
		
			Element.Target target = viewTarget.focus;
			Body nearestSphere = target.GetNearestSphereBodyUpwards();
			
			viewTarget.FindElementViewPositonAndRotation( viewTarget.focus, ref focusViewPosition, ref focusViewRotation);
			focusViewPosition.AddLogSize( distLogAdd );
			if( nearestSphere != null ){
				nearestSphere.CalculateDistanceFromGround( focusViewPosition , focusViewRotation, ref focusDistance );
				focusRadius.CopyFrom( nearestSphere.radius );
			}else{
				focusDistance.CopyFrom( focusViewPosition );
				target.GetRadius( ref focusRadius );
			}
			
			
			bool targetIsSunOrAroundSun = IsTargetSunOrAroundSun( target );
			
			bool nightsky = false;
			bool orbit = false;
			bool planetSystem = false;
			bool object_on_orbit = false;
			bool solarSystem = false;
			bool starSystem = false;
			bool nearStars = false;
			bool galaxy = true;
			
			
			// The night sky counts only for Earth in the home system, with the threshold being
			// Earth's radius with its space index lowered by 6.
			if( targetIsSunOrAroundSun && nearestSphere != null && nearestSphere.id == "earth" ){ //earth sphere + nightsky
				
				focusDistance_maxNightsky.CopyFrom( focusRadius );
				focusDistance_maxNightsky.space -= 6;
	
				nightsky = (Metrics) focusDistance < (Metrics) focusDistance_maxNightsky;
			}
			
			if( nearestSphere != null ){

				// Orbit and planet-system ranges apply outside the home system, or inside it only
				// when schematizeSizes is 0.
				if( ! targetIsSunOrAroundSun || view.addons.schematizer.schematizeSizes == 0 ){
					
					CalculateMaxDistancePlanetOrbit( nearestSphere, ref focusDistance_maxPlanetOrbit );
					
					orbit = (Metrics) focusDistance < (Metrics) focusDistance_maxPlanetOrbit;

				}
			}
			if( nearestSphere != null ){
				
				if( ! targetIsSunOrAroundSun || view.addons.schematizer.schematizeSizes == 0 ){
					
					CalculateMaxDistancePlanetSystem( nearestSphere, ref focusDistance_maxPlanetSystem );
					planetSystem = (Metrics) focusDistance < (Metrics) focusDistance_maxPlanetSystem;
				}
				
				// A star system is tested only for a sphere body outside the home system.
				if( ! targetIsSunOrAroundSun ){
					

					CalculateMaxDistanceStarSystem( target, ref focusDistance_maxStarSystem );
					starSystem = (Metrics) focusDistance < (Metrics) focusDistance_maxStarSystem;

				}
			}

			if( focusDistance_maxNearStars.size == 0 ){
				focusDistance_maxNearStars.CopyFrom( view.elementsAll.milkyWay.radius );
				focusDistance_maxNearStars.size *= 1;
			}
			
			// A spacecraft counts only inside the home system, within orbit or planet-system
			// range, and when the pointer focus is a TLE spacecraft that is a child of the nearest
			// sphere.
			if( targetIsSunOrAroundSun && ( orbit || planetSystem ) && IsSpacecraftTLE( view.pointerEvents.elementFocus ) && view.pointerEvents.elementFocus.IsChildOf( nearestSphere.selfTarget ) ){
				object_on_orbit = true;
			}

			if( targetIsSunOrAroundSun && (Metrics) focusDistance < (Metrics) focusDistance_maxSolarSystem ){
				solarSystem = true;
			}

			if( (Metrics) focusDistance < (Metrics) focusDistance_maxNearStars ){
				nearStars = true;
			}
			
			Type currentPreset = Type.Other;

			if( nightsky ){
				currentPreset = Type.Nightsky;
			}else if( object_on_orbit ){
				currentPreset = Type.ObjectOnOrbit;
			}else if( orbit ){
				currentPreset = Type.PlanetOrbit;
			}else if( planetSystem ){
				currentPreset = Type.PlanetSystem;
			}else if( solarSystem ){
				currentPreset = Type.SolarSystem;
			}else if( starSystem ){
				currentPreset = Type.StarSystem;
			}else if( nearStars ){
				currentPreset = Type.NearStars;
			}else if( galaxy ){
				currentPreset = Type.Galaxy;
			}

			return currentPreset;
		}
		
		/// <summary>
		/// True for a spacecraft body whose calc carries TLE data.
		/// </summary>
		private static bool IsSpacecraftTLE( Element.Target target ){
			Element element = target.GetElementOrCreatedGroupKeyElement();
			return element != null && element.body != null && element.body.type == Body.BodyType.Spacecraft && element.body.calc.tle != null;
		}
		
		/// <summary>
		/// Star ID 0 in the target's hierarchy marks the sun, or a body around it.
		/// </summary>
		private static bool IsTargetSunOrAroundSun( Element.Target target ){
			bool hasStar = StarsGroup.FindStarIDFromTargetHierarchy( target, out StarsGroup group, out int starID, true );
			return hasStar && starID == 0;
		}

		/// <summary>
		/// Planet-orbit range is the distance at which View.Camera.SphereDistance, called with 0.2
		/// and 60, places the body's radius; a null body leaves maxDist unchanged.
		/// </summary>
		public static void CalculateMaxDistancePlanetOrbit( Body body, ref MDist maxDist ){

			if( body == null ) return;

			maxDist.CopyFrom( body.radius );
			maxDist.size = View.Camera.SphereDistance( maxDist.size, 0.2f, 60f );
		}


		public static void CalculateMaxDistancePlanetSystem( Element.Target target, ref MDist maxDist ){
			CalculateMaxDistancePlanetSystem( target.GetNearestSphereBodyUpwards(), ref maxDist );
		}
		
		/// <summary>
		/// Uses the larger of the planet's radius and the largest semi-major axis among its moon or
		/// spacecraft children with elliptic orbits, and redirects a moon to its parent first. The
		/// result goes through the same SphereDistance call as the orbit range.
		/// </summary>
		public static void CalculateMaxDistancePlanetSystem( Body body, ref MDist maxDist ){
	
			if( body == null ) return;
			
			MDist maxChildSMAxisDist = focusDistance_maxPlanetSystem_maxChildSMAxisDist;
			maxChildSMAxisDist.Clear();


			if( body.type == Body.BodyType.Moon
				&& body.parentTarget != null
				&& ! body.parentTarget.IsEmpty()
			){ //move to target moon's mothering planet
				body = body.parentTarget.GetElementOrCreatedGroupKeyElement().body;
			}
			
			
			if( body.childs != null ){
				foreach( Element child in body.childs ){
					if( child.body != null && ( child.body.type == Body.BodyType.Moon || child.body.type == Body.BodyType.Spacecraft ) ){
						if( child.body.calc != null && child.body.calc.elliptic != null ){
							if( (Metrics)maxChildSMAxisDist < child.body.calc.elliptic.smAxis ){
								maxChildSMAxisDist.CopyFrom( child.body.calc.elliptic.smAxis );
							}
						}
					}
				}
			}
			
			maxDist.CopyFrom( ( Metrics ) maxChildSMAxisDist > ( Metrics ) body.radius ? maxChildSMAxisDist : body.radius );
			
			maxDist.size = View.Camera.SphereDistance( maxDist.size, 0.2f, 60f );
		}

		/// <summary>
		/// Uses the larger of the outermost star's radius and the farthest child star. That
		/// distance is the semi-major axis for stars with elliptic orbits and the plain position
		/// for the others.
		/// </summary>
		public static void CalculateMaxDistanceStarSystem( Element.Target target, ref MDist maxDist ){
			Body upmostStar = GetUpmostStarBody( target );
			
			MDist maxChildSMAxisDist = focusDistance_maxStarSystem_maxChildSMAxisDist;
			maxChildSMAxisDist.Clear();


			
			if( upmostStar != null && upmostStar.childs != null ){
				foreach( Element child in upmostStar.childs ){
					if( child.body != null && child.body.type == Body.BodyType.Star ){
						if( child.body.calc != null && child.body.calc.elliptic != null ){
							if( (Metrics)maxChildSMAxisDist < child.body.calc.elliptic.smAxis ){
								maxChildSMAxisDist.CopyFrom( child.body.calc.elliptic.smAxis );
							}
						}else{
							if( (Metrics)maxChildSMAxisDist < child.position ){
								maxChildSMAxisDist.CopyFrom( child.position );
							}
						}
					}
				}
			}
			
			maxDist.CopyFrom( ( Metrics ) maxChildSMAxisDist > ( Metrics ) upmostStar.radius ? maxChildSMAxisDist : upmostStar.radius );
			
			maxDist.size = View.Camera.SphereDistance( maxDist.size, 0.2f, 60f );
		}
		
		/// <summary>
		/// Walks the parent chain up to an empty or null target and keeps the last star seen, which
		/// is the outermost star enclosing the target.
		/// </summary>
		public static Body GetUpmostStarBody( Element.Target target ){
			
			Body starBody = null;
			
			for( Element.Target p = target; p != null && ! p.IsEmpty(); p = p.GetParent() ){
				Element element = p.GetElementOrCreatedGroupKeyElement();
				if( element != null && element.body != null && element.body.type == Body.BodyType.Star ){
					starBody = element.body;
				}
			}
			
			return starBody;
		}
		
		/// <summary>
		/// Each SwitchToElement overload records the old focus, and also the new target's view
		/// position as seen before the focus changes, then moves the focus; SwitchFinishWithTween
		/// later reads that position.
		/// </summary>
		private class Switcher{
			
			private ViewPresets presets;
			
			private View view { get { return presets.view; } }

			private Element.Target targetFrom = new Element.Target();
			private Element.Target target = new Element.Target();
			private MSpace positionFrom = new MSpace();
			
			public void Init( ViewPresets _presets ){
				presets = _presets;
			}

			public void SwitchToElement( ElementGroup targetGroup, int groupKey ){
				
				targetFrom.CopyFrom( view.target.focus );
				targetFrom.ConvertElementToElementGroupIfPossible();
				
				target.SetElement( targetGroup, groupKey );
				
				view.target.FindElementViewPositonAndRotation( target, ref positionFrom );
				
				view.target.focus.CopyFrom( target );
				view.target.focus.ConvertElementToElementGroupIfPossible();
			}
			
			public void SwitchToElement( Element targetElement ){
				
				targetFrom.CopyFrom( view.target.focus );
				targetFrom.ConvertElementToElementGroupIfPossible();
				
				target.SetElement( targetElement );

				// An element that already has a view reuses its cached view position instead of a
				// new lookup.
				if( targetElement.view != null ){
					positionFrom.CopyFrom( targetElement.viewPosition );
				}else{
					view.target.FindElementViewPositonAndRotation( target, ref positionFrom );
				}
				
				view.target.focus.CopyFrom( target );
				view.target.focus.ConvertElementToElementGroupIfPossible();
			}

			public void SwitchToElement( Element.Target _target ){
				
				targetFrom.CopyFrom( view.target.focus );
				targetFrom.ConvertElementToElementGroupIfPossible();
				
				target.CopyFrom( _target );
				target.ConvertElementToElementGroupIfPossible();
				
				if( target.GetTypeValue() == Element.Target.Type.Element && target.GetElement().view != null ){
					positionFrom.CopyFrom( target.GetElement().viewPosition );
				}else{
					view.target.FindElementViewPositonAndRotation( target, ref positionFrom );
				}
				
				view.target.focus.CopyFrom( target );
				view.target.focus.ConvertElementToElementGroupIfPossible();
				
			}
			
			/// <summary>
			/// Direction 1 is used when the camera ends up closer than the new target previously
			/// was, and -1 otherwise.
			/// </summary>
			public void SwitchFinishWithTween(){
				if( view.addons.interactOrbit.isActiveAndEnabled ){
					SetInteractOrbitTweenIn( view.target.position < positionFrom ? 1 : -1 );
				}else if( view.addons.interactLook.isActiveAndEnabled ){
					SetInteractLookTweenIn( 1 );
				}
			}
	
			public void SetInteractOrbitTweenIn( int direction = 1 ){
				// Example with a step of 0.15 and direction 1: the log size rises by 0.15, and the
				// orbit then tweens −0.15 back at up to interactOrbitLogTweenMaxPSShort.
				view.target.position.SetLogSize( view.target.position.GetLogSize() + presets.interactOrbitLogTweenStep * direction ); //target now a bit more far
				view.addons.interactOrbit.SetManualDistLogRemain( -presets.interactOrbitLogTweenStep * direction , presets.interactOrbitLogTweenMaxPSShort ); //tween to normal position
				view.addons.interactOrbit.ClearResetFlag(); //fix point change from OnEnable
			}
			
			public void SetInteractLookTweenIn( int direction = 1 ){
				
				// Example with direction -1: the field of view starts at 60 − 10 = 50° and tweens
				// to 60° at up to 250° per second.
				view.SetCameraFOV( 60 + presets.interactLookFOVTweenStep * direction ); // more than normal zoom
				view.addons.interactLook.SetManualZoomFOVFinal( 60f, presets.interactLookFOVTweenMaxPS ); //tween to normal fov
				view.addons.interactLook.ClearResetFlag(); //fix point change from OnEnable
			}
		}
	}
}
