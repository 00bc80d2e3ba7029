/*
 * Blends solar-system bodies between their computed state and a schematic layout, using two
 * factors from 0 to 1: one for radii and one for orbital distances. SchematizeSizes and
 * SchematizeDistances set a target and either jump to it or tween the current factor toward it;
 * activating the game object lets ViewAddon register the add-on, which hooks OnUpdateViewStart
 * into the view. On each view update it tracks which displayed bodies are listed in SchemSize or
 * are comets, hooks their position calculation and radius update, unhooks those no longer shown,
 * and resets cached positions when a factor has moved. Once both factors and both targets are zero
 * it deactivates itself, which unregisters it and restores every tracked body.
 */
using System.Collections.Generic;
using UnityEngine;
using DrariFen.Ephimeris;

using DG.Tweening;

namespace DrariFen.ViewAddons
{
    public class Schematizer : ViewAddon
    {
        /// <summary>
        /// Each factor keeps three values: the current one read by the hooks, the one seen at the
        /// previous view update (used to detect change), and the target of the running or last
        /// change.
        /// </summary>
        private float _schematizeSizes = 1;
        private float _schematizeSizesLast = 1;
        private float _schematizeSizesFinal = 1;
        private float _schematizeDistances = 0;
        private float _schematizeDistancesLast = 0;
        private float _schematizeDistancesFinal = 0;

        public float schematizeSizes
        {
            get
            {
                // Reads as 0 while the add-on is inactive, whatever value is stored.
                if (!isActiveAndEnabled) return 0;
                return _schematizeSizes;
            }
        }
        
        public bool schematizeSizesFinished
        {
            get
            {
                // Exact float equality, so this is true only when the current value sits exactly
                // on the target, as it does right after a non-tweened set.
                return _schematizeSizes == _schematizeSizesFinal;
            }
        }
        
        
        public float schematizeDistances
        {
            get
            {
                if (!isActiveAndEnabled) return 0;
                return _schematizeDistances;
            }
        }

        public bool schematizeDistancesFinished
        {
            get
            {
                return _schematizeDistances == _schematizeDistancesFinal;
            }
        }

        /// <summary>
        /// Schematic radii are products in AU of SchemSizeAUBase, a class scale and a per-body
        /// factor: the sun is 0.1 * 1.0 * 2.20 = 0.22 AU, Jupiter 0.1 * 1.5 * 1.0 = 0.15 AU, and
        /// each dwarf 0.1 * 0.5 = 0.05 AU.
        /// </summary>
        private static float SchemSizeAUBase = 0.1f;
        private static float SchemSizeAUTerra = 1.0f;
        private static float SchemSizeAUGiant = 1.50f;
        private static float SchemSizeAUDwarf = SchemSizeAUTerra * 0.5f;

        public static Dictionary<string, MDist> SchemSize = new Dictionary<string, MDist>()
        {
            { "sun", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 2.20f) },
            { "mercury", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 0.50f) },
            { "venus", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 0.95f) },
            { "earth", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 1.00f) },
            { "mars", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 0.70f) },
            { "jupiter", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUGiant * 1.00f) },
            { "saturn", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUGiant * 0.90f) },
            { "uranus", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUGiant * 0.80f) },
            { "neptune", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUGiant * 0.80f) },
            { "moon", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUTerra * 0.22f) },
            { "ceres", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUDwarf) },
            { "eris", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUDwarf) },
            { "haumea", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUDwarf) },
            { "makemake", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUDwarf) },
            { "pluto", MDist.CreateAU(SchemSizeAUBase * SchemSizeAUDwarf) },
        };

        /// <summary>
        /// Comets have no SchemSize entry and all share this one radius instead.
        /// </summary>
        public static MDist SchemSizeComet = new MDist(5, MDist.Key.Rs);

        /// <summary>
        /// A body at index i of SchemDistQueue is placed at SchemDistAUFirst + SchemDistAUBase * i
        /// AU: Mercury at 0.6, Earth at 0.6 + 0.3 * 2 = 1.2, Pluto at 0.6 + 0.3 * 8 = 3.0.
        /// </summary>
        private static float SchemDistAUBase = 0.30f;
        private static float SchemDistAUFirst = 0.60f;

        public const float DurationDefault = 0.5f;

        public bool enableAsteroidBelt = true;
        public bool enableKuiperBelt = true;

        /// <summary>
        /// The order of this array fixes each body's schematic distance slot; apart from the moon,
        /// bodies not in it keep their computed positions.
        /// </summary>
        public static string[] SchemDistQueue = new string[] {"mercury", "venus", "earth", "mars", 
                                                                "jupiter", "saturn", "uranus", "neptune", "pluto" };

        /// <summary>
        /// The moon's schematic distance is Earth's schematic radius times this factor: 0.1 AU *
        /// 1.5 = 0.15 AU.
        /// </summary>
        private static float SchemDistMoonFromEarthRadius = 1.5f;

        
        public SchematicAsteroidField asteroidBelt;
        public SchematicAsteroidField kuiperBelt;
        

        public float duration = 0.5f;

        /// <summary>
        /// When this is "earth" the moon keeps its computed position and is only enlarged; the body
        /// whose element id equals it keeps its computed radius.
        /// </summary>
        public string nightskyModeID;
        Element.Target sunTarget;

        /// <summary>
        /// The bodies registered at the last view update, with their ids kept alongside for lookups
        /// by id.
        /// </summary>
        private List<Body> bodies = new List<Body>();
        private List<string> bodyIDs = new List<string>();

        /// <summary>
        /// Scratch buffers cleared and rebuilt on every update.
        /// </summary>
        private List<Element> elementsNext = new List<Element>();
        private List<Body> bodiesNext = new List<Body>();
        private List<string> bodyIDsNext = new List<string>();

        /// <summary>
        /// Static scratch values shared by every call and instance; each method writes distTemp and
        /// uses it before the next call that writes it.
        /// </summary>
        private static MDist distTemp = new MDist();
        private static MDist schematicViewDistanceMax = new MDist();

        /// <summary>
        /// Kept so that a new target or UpdateSizesImmediately can kill a running tween before
        /// starting another.
        /// </summary>
        DG.Tweening.Tweener tweenerSchematizeSizes;
        DG.Tweening.Tweener tweenerSchematizeDistances;

        /// <summary>
        /// Hooks the per-update handler and sets both belts' schematic radii from the slots of the
        /// planets on either side of them.
        /// </summary>
        protected override void Register()
        {
            
            base.Register();

            view.onUpdateView_Start += OnUpdateViewStart;

            // The asteroid belt lies between the Mars and Jupiter slots, inset by 0.2 of a slot:
            // inner 0.6 + 0.3 * 3 + 0.06 = 1.56 AU, outer 0.6 + 0.3 * 4 - 0.06 = 1.74 AU.
            float asteroidBeltMax = SchemDistAUFirst + SchemDistAUBase * (System.Array.IndexOf(SchemDistQueue, "jupiter")) - SchemDistAUBase * 0.20f;
            float asteroidBeltMin = SchemDistAUFirst + SchemDistAUBase * (System.Array.IndexOf(SchemDistQueue, "mars")) + SchemDistAUBase * 0.20f;

            distTemp.SetAU(asteroidBeltMax);
            asteroidBelt.radiusSchematicOuter.CopyFrom(distTemp);

            distTemp.SetAU(asteroidBeltMin);
            asteroidBelt.radiusSchematicInner.CopyFrom(distTemp);

            // Here the offset is added to the slot index before scaling: outer 0.6 + 0.3 * (8 +
            // 0.9) = 3.27 AU, inner 0.6 + 0.3 * (7 + 0.15) = 2.745 AU.
            float kuiperBeltMax = SchemDistAUFirst + SchemDistAUBase * (System.Array.IndexOf(SchemDistQueue, "pluto") + SchemDistAUBase * 3.0f);
            float kuiperBeltMin = SchemDistAUFirst + SchemDistAUBase * (System.Array.IndexOf(SchemDistQueue, "neptune") + SchemDistAUBase * 0.50f);

            distTemp.SetAU(kuiperBeltMax);
            kuiperBelt.radiusSchematicOuter.CopyFrom(distTemp);

            distTemp.SetAU(kuiperBeltMin);
            kuiperBelt.radiusSchematicInner.CopyFrom(distTemp);

            // The sun target is built once and reused on later registrations.
            if (sunTarget == null)
            {
                sunTarget = new Element.Target(view.elementsAll.starsGroup);
            }
            
            asteroidBelt.SetParent(sunTarget);
            kuiperBelt.SetParent(sunTarget);
        }

        /// <summary>
        /// Restores every tracked body, then empties the tracking lists and hides both belts.
        /// </summary>
        protected override void Unregister()
        {
            base.Unregister();
            
            foreach (var body in bodies)
            {
                UnregisterBody(body);
            }
            // Zeroing the last-seen values makes the first update after a later Register see a
            // change whenever a factor is nonzero, so cached positions get reset again.
            _schematizeDistancesLast = 0;
            _schematizeSizesLast = 0;
            bodies.Clear();
            bodyIDs.Clear();

            view.onUpdateView_Start -= OnUpdateViewStart;
            asteroidBelt.ClearParent();
            kuiperBelt.ClearParent();

            asteroidBelt.enableElement = false;
            kuiperBelt.enableElement = false;
        }
        
        /// <summary>
        /// Runs at the start of each view update and keeps the set of hooked bodies matched to what
        /// the view currently shows.
        /// </summary>
        void OnUpdateViewStart()
        {
            elementsNext.Clear();
            view.GetElements(true, elementsNext);
            bodiesNext.Clear();
            bodyIDsNext.Clear();
            
            // Only bodies with a SchemSize entry or of comet type are tracked; elements without a
            // body are skipped.
            foreach (Element element in elementsNext)
            {
                if (element.body == null) continue;
                
                if (SchemSize.ContainsKey(element.id) || element.body.type == Body.BodyType.Comet)
                {
                    bodiesNext.Add(element.body);
                    bodyIDsNext.Add(element.body.id);
                }
            }

            // Bodies are matched by id, so a body that stays in view is neither unhooked nor
            // hooked again.
            foreach (var body in bodies)
            {
                if (body != null && !bodyIDsNext.Contains(body.id))
                {
                    UnregisterBody(body);
                }
            }

            foreach (var body in bodiesNext)
            {
                if (!bodyIDs.Contains(body.id))
                {
                    RegisterBody(body);
                }
            }

            bodies.Clear();
            bodyIDs.Clear();
            foreach (var body in bodiesNext)
            {
                bodies.Add(body);
                bodyIDs.Add(body.id);
            }

            // A distance change moves every queued planet and the moon, so their cached positions
            // are dropped; a size change alone moves only the moon, whose override strength also
            // takes the size factor into account.
            if (_schematizeDistancesLast != _schematizeDistances)
            {
                foreach (var body in bodies)
                {
                    if (System.Array.IndexOf(SchemDistQueue, body.id) != -1 || body.id == "moon")
                    {
                        ResetJDPosition(body);
                    }
                }
            }
            else if (_schematizeSizesLast != _schematizeSizes)
            {
                foreach (var body in bodies)
                {
                    if (body.id == "moon")
                    {
                        ResetJDPosition(body);
                    }
                }
            }

            _schematizeDistancesLast = _schematizeDistances;
            _schematizeSizesLast = _schematizeSizes;
            
            // Belts are hidden while the size factor is about zero; otherwise they follow the
            // enable flags and receive both factors.
            if (Mathf.Approximately(_schematizeSizes, 0))
            {
                asteroidBelt.enableElement = false;
                kuiperBelt.enableElement = false;
            }
            else
            {
                asteroidBelt.enableElement = enableAsteroidBelt;
                kuiperBelt.enableElement = enableKuiperBelt;
                
                asteroidBelt.schematizeSizes = _schematizeSizes;
                asteroidBelt.schematizeDistances = _schematizeDistances;
                
                kuiperBelt.schematizeSizes = _schematizeSizes;
                kuiperBelt.schematizeDistances = _schematizeDistances;
            }

            // With both factors and both targets at zero there is nothing left to blend, so the
            // add-on deactivates and OnDisable runs Unregister through ViewAddon.
            if (_schematizeSizes == 0 && _schematizeSizesFinal == 0
                && _schematizeDistances == 0 && _schematizeDistancesFinal == 0 )
            {
                gameObject.SetActive(false);
                return;
            }
        }
        
        /// <summary>
        /// Removing a handler before adding it keeps a single subscription even if a body is
        /// registered twice; comets get only the radius hook, not the position override.
        /// </summary>
        void RegisterBody(Body body)
        {
            if (SchemSize.ContainsKey(body.id))
            {
                body.calc.ResetJD();
                
                body.calc.overrideCalcJDPosition -= OverrideCalcJDPosition;
                body.calc.overrideCalcJDPosition += OverrideCalcJDPosition;
                
                body.onUpdatePositionRotationAndRadius -= OnElementUpdatePositionAndRotation;
                body.onUpdatePositionRotationAndRadius += OnElementUpdatePositionAndRotation;
            }
            else if (body.type == Body.BodyType.Comet)
            {
                body.onUpdatePositionRotationAndRadius -= OnElementUpdatePositionAndRotation;
                body.onUpdatePositionRotationAndRadius += OnElementUpdatePositionAndRotation;
            }
        }

        /// <summary>
        /// The hooks are detached before position and radius are recomputed at the engine's current
        /// date, so the recomputation uses the body's own values; listed bodies also recompute
        /// their view distance limit.
        /// </summary>
        void UnregisterBody(Body body)
        {
            if (SchemSize.ContainsKey(body.id))
            {
                body.calc.ResetJD();
                
                body.calc.overrideCalcJDPosition -= OverrideCalcJDPosition;
                
                body.onUpdatePositionRotationAndRadius -= OnElementUpdatePositionAndRotation;
                
                body.UpdatePositionRotationAndRadius(view.engine.date.jd);

                body.UpdateViewDistanceMax();
            }
            else if (body.type == Body.BodyType.Comet)
            {
                body.calc.ResetJD();
                
                body.onUpdatePositionRotationAndRadius -= OnElementUpdatePositionAndRotation;
                
                body.UpdatePositionRotationAndRadius(view.engine.date.jd);
            }

            // While a factor is still nonzero, bodies that held a schematic position also drop
            // their cached positions, path line points included.
            if (_schematizeDistances != 0)
            {
                if (System.Array.IndexOf(SchemDistQueue, body.id) != -1 || body.id == "moon")
                {
                    ResetJDPosition(body);
                }
            }
            else
            if (_schematizeSizes != 0)
            {
                if (body.id == "moon")
                {
                    ResetJDPosition(body);
                }
            }
        }

        /// <summary>
        /// Drops both the calculator's cached date and any path line positions, so both are
        /// recomputed under the current override.
        /// </summary>
        void ResetJDPosition(Body body)
        {
            body.calc.ResetJD();
            if (body.pathLine != null)
            {
                body.pathLine.ResetJDPositions();
            }
        }

        /// <summary>
        /// Blends the incoming position in place toward a schematic distance; the moon takes
        /// precedence over the distance queue.
        /// </summary>
        void OverrideCalcJDPosition(Calc calc, double jd, MSpace position)
        {
            Body body = calc.GetComponent<Body>();

            if ((_schematizeSizes != 0 || _schematizeDistances != 0) && body.id == "moon") 
            {
                if (nightskyModeID == "earth") return;
                
                distTemp.CopyFrom(SchemSize["earth"]);
                distTemp.size *= SchemDistMoonFromEarthRadius;

                // The moon follows whichever factor is larger: sizes 0.3 and distances 0.8 blend
                // it 0.8 of the way toward 0.15 AU.
                float moonOverrideIntensity = Mathf.Max(_schematizeSizes, _schematizeDistances);
                position.Lerp(position, distTemp, moonOverrideIntensity);
                UpdateBodyViewDistanceMax(body, distTemp, moonOverrideIntensity);
                return;
            }
            if (_schematizeDistances != 0)
            {
                // Bodies outside SchemDistQueue return unchanged, so dwarf planets other than
                // Pluto keep their computed positions.
                int index = System.Array.IndexOf(SchemDistQueue, body.id);
                if (index == -1) return;
                
                // Earth at index 2 targets 0.6 + 0.3 * 2 = 1.2 AU, and its position is blended
                // toward that by the distance factor.
                distTemp.SetAU(SchemDistAUFirst + SchemDistAUBase * index);
                
                position.Lerp(position, distTemp, _schematizeDistances);

                UpdateBodyViewDistanceMax(body, distTemp, _schematizeDistances);
            }
        }

        /// <summary>
        /// Blends the body's view distance limit from its normally calculated value toward the
        /// camera sphere distance of the schematic distance, by the same factor that was used for
        /// the position.
        /// </summary>
        static void UpdateBodyViewDistanceMax(Body body, MDist schematicDist, float schematicPercent)
        {
            MDist envDist = body.viewDistanceMax;

            Body.CalculateViewDistanceMax(body, ref envDist);

            // A separate scratch is used so that the SphereDistance conversion leaves distTemp as
            // it was.
            schematicViewDistanceMax.CopyFrom(schematicDist);
            schematicViewDistanceMax.size = View.Camera.SphereDistance(schematicViewDistanceMax.size);

            envDist.Lerp(envDist, schematicViewDistanceMax, schematicPercent);
        }

        /// <summary>
        /// Sets the displayed radius of each listed body or comet from its computed and schematic
        /// radii each time it updates.
        /// </summary>
        void OnElementUpdatePositionAndRotation(Element element, double jd)
        {
            Body body = element.body;
            
            // In the earth night-sky mode the moon grows with the size factor up to 30 times its
            // computed radius: at 0.5 it is r + (30r - r) * 0.5 = 15.5r.
            if (nightskyModeID == "earth" && body.id == "moon")
            {
                body.radius.CopyFrom(body.calc.radius);

                body.radius.size = Mathf.Lerp(body.radius.size, body.radius.size * 30, _schematizeSizes);
                return;
            }
            
            
            MDist overrideRadius = null;

            if (SchemSize.ContainsKey(body.id))
            {
                overrideRadius = SchemSize[body.id];
            }
            else if (body.type == Body.BodyType.Comet)
            {
                overrideRadius = SchemSizeComet;
            }
            
            
            // The body whose id is nightskyModeID keeps its computed radius at any factor.
            if (_schematizeSizes == 0 || nightskyModeID == element.id)
            {
                body.radius.CopyFrom(body.calc.radius);
                return;
            }

            // Factors of exactly 0 and 1 copy a radius outright; values between interpolate, so
            // 0.25 goes a quarter of the way from the computed radius to the schematic one.
            if (_schematizeSizes == 1)
            {
                body.radius.CopyFrom(overrideRadius);
                return;
            }

            body.radius.Lerp(body.calc.radius, overrideRadius, _schematizeSizes);
        }

        void OnBeltUpdatePositionAndRotation(Element element, double jd)
        {
            SchematicAsteroidField belt = (SchematicAsteroidField)element;
            
            belt.schematizeSizes = _schematizeSizes;
        }

        /// <summary>
        /// Setting the same target again does nothing, so a running tween is not restarted;
        /// activating the game object registers the add-on if Init has already run.
        /// </summary>
        public void SchematizeSizes(float __schematizeSizes, bool tween)
        {
            if (_schematizeSizesFinal == __schematizeSizes) return;
            
            _schematizeSizesFinal = __schematizeSizes;

            gameObject.SetActive(true);
            if (tweenerSchematizeSizes != null)
            {
                DG.Tweening.TweenExtensions.Kill(tweenerSchematizeSizes);
                tweenerSchematizeSizes = null;
            }

            if (tween == false)
            {
                _schematizeSizes = __schematizeSizes;
                return;
            }
                
                // The duration scales with the distance to travel, with a floor of 0.2: with
                // duration 0.5, going from 0 to 1 takes 0.5 s and from 0.9 to 1 takes 0.1 s, while
                // shrinking runs at 0.8 of that with a linear ease.
                float diff = _schematizeSizesFinal - _schematizeSizes;
                float durationLetter = this.duration * Mathf.Max(0.2f, Mathf.Abs(diff));
                var letterEase = Ease.OutSine;

                if (diff < 0)
                {
                    durationLetter *= 0.8f;
                    letterEase = Ease.Linear;
                }
                
                tweenerSchematizeSizes = DOTween.To(() => _schematizeSizes,
                                v => _schematizeSizes = v, __schematizeSizes, durationLetter)
                        .SetEase(letterEase);
        }

        /// <summary>
        /// Works like SchematizeSizes, except that both directions use the full duration and
        /// OutSine.
        /// </summary>
        public void SchematizeDistances(float __schematizeDistances, bool tween)
        {
            if (_schematizeDistancesFinal == __schematizeDistances) return;
            
            _schematizeDistancesFinal = __schematizeDistances;

            gameObject.SetActive(true);
            if (tweenerSchematizeDistances != null)
            {
               DG.Tweening.TweenExtensions.Kill(tweenerSchematizeDistances);
                tweenerSchematizeDistances = null;
            }

            if (tween == false)
            {
                _schematizeDistances = __schematizeDistances;
                return;
            }
                
                float diff = _schematizeDistancesFinal - _schematizeDistances;
                float durationLetter = this.duration * Mathf.Max(0.2f, Mathf.Abs(diff));
                var letterEase = Ease.OutSine;
                
                tweenerSchematizeDistances = DOTween.To(() => _schematizeDistances,
                                v => _schematizeDistances = v, __schematizeDistances, durationLetter)
                        .SetEase(letterEase);
        }

        /// <summary>
        /// Jumps the size factor to its target and reapplies radii at once for the bodies now in
        /// view, instead of waiting for the next updates.
        /// </summary>
        public void UpdateSizesImmediately()
        {
            if (tweenerSchematizeSizes != null)
            {
                DG.Tweening.TweenExtensions.Kill(tweenerSchematizeSizes);
                tweenerSchematizeSizes = null;
            }

            _schematizeSizes = _schematizeSizesFinal;
            
            elementsNext.Clear();
            view.GetElements(true, elementsNext);
            bodiesNext.Clear();
            
            foreach (Element element in elementsNext)
            {
                if (element.body == null) continue;
                bodiesNext.Add(element.body);
            }

            // Unlike OnUpdateViewStart this walks every body in view, but only listed bodies and
            // comets get a radius, since other bodies have no schematic radius.
            foreach (var body in bodiesNext)
            {
                if (body.id == "moon")
                {
                    ResetJDPosition(body);
                }

                if (SchemSize.ContainsKey(body.id) || body.type == Body.BodyType.Comet)
                {
                    OnElementUpdatePositionAndRotation(body, view.engine.date.jd);
                }
            }
        }
    }
}
