/*
 * Resolves named scene elements once at start-up. Init takes the element list from the engine's
 * view, looks up each expected galaxy, star group, body and asteroid field by its string id, and
 * stores it in a public field so other code can reach it without searching. GetBodyByID builds on
 * GetElementByID, and both log an error and return null when an id is missing, so a field still
 * null after Init means its id was absent. Init must run before any field is read. The inner and
 * outer planet lists are rebuilt at the end of Init, while the other group lists are left as they
 * are.
 */
namespace DrariFen.SSS3
{
    using System.Collections.Generic;

    using DrariFen.DeepSpace;
    using DrariFen.Stars;

    using UnityEngine;

    //--------------------------------------------------------------------------------------

    public class SSS3Elements : MonoBehaviour
    {
        public List<Element> elements;
        public Galaxy milkyway;
        public StarsGroup stars;
        Element.Target _sunTarget;
        /// <summary>
        /// Built on first read and then cached, so it captures whatever stars holds at that moment.
        /// Reading it before Init has set stars keeps a target built from the inspector value or
        /// null, because later reads return the cached instance.
        /// </summary>
        public Element.Target sunTarget { get { if (_sunTarget == null) { _sunTarget = new Element.Target(stars, 0); } return _sunTarget; } }

        public Body mercury;
        public Body venus;
        public Body earth;
        public Body mars;
        public Body jupiter;
        public Body saturn;
        public Body uranus;
        public Body neptune;
        public Body moon;
        public Body phobos;
        public Body deimos;
        public Body callisto;
        public Body europa;
        public Body ganymede;
        public Body io;
        public Body dione;
        public Body enceladus;
        public Body hyperion;
        public Body iapetus;
        public Body mimas;
        public Body rhea;
        public Body tethys;
        public Body titan;
        public Body ariel;
        public Body miranda;
        public Body oberon;
        public Body puck;
        public Body titania;
        public Body umbriel;
        public Body proteus;
        public Body triton;
        public Body ceres;
        public Body eris;
        public Body haumea;
        public Body makemake;
        public Body pluto;
        public Body comet67P;
        public Body cometEncke;
        public Body cometHalley;
        public Body cometISON;
        public Body cometLinear209p;
        public Body cometLovejoy2011;
        public Body cometLovejoy2013;
        public Body cometPanStarrs;
        public Body cometSidingSpring;
        public Body iss;
        public Body hst;
        public SchematicAsteroidField asteroidBelt;
        public SchematicAsteroidField kuiperBelt;

        // groups

        public List<Body> planets;
        public List<Body> moons;
        public List<Body> dwarfs;
        public List<Body> comets;
        public List<Body> spacecrafts;
        public List<SchematicAsteroidField> belts;

        public List<Body> planetsInner;
        public List<Body> planetsOuter;

        /// <summary>
        /// Excluded from Unity serialization, so it is never saved with the scene and only holds a
        /// value after Init assigns it.
        /// </summary>
        [System.NonSerialized] public Engine engine;

        public void Init(Engine _engine)
        {
            engine = _engine;

            // Every lookup below scans this list, so it must be filled first.
            elements = engine.view.GetElements(true, null);

            // The "as" cast yields null without any log when the id exists but the element has a
            // different type; GetElementByID logs only a missing id.
            milkyway = GetElementByID(elements, "milkyWay") as Galaxy;
            stars = GetElementByID(elements, "stars") as StarsGroup;

            mercury = GetBodyByID(elements, "mercury");
            venus = GetBodyByID(elements, "venus");
            earth = GetBodyByID(elements, "earth");
            mars = GetBodyByID(elements, "mars");

            jupiter = GetBodyByID(elements, "jupiter");
            saturn = GetBodyByID(elements, "saturn");
            uranus = GetBodyByID(elements, "uranus");
            neptune = GetBodyByID(elements, "neptune");

            moon = GetBodyByID(elements, "moon");
            phobos = GetBodyByID(elements, "phobos");
            deimos = GetBodyByID(elements, "deimos");
            callisto = GetBodyByID(elements, "callisto");
            europa = GetBodyByID(elements, "europa");
            ganymede = GetBodyByID(elements, "ganymede");
            io = GetBodyByID(elements, "io");
            dione = GetBodyByID(elements, "dione");
            enceladus = GetBodyByID(elements, "enceladus");
            hyperion = GetBodyByID(elements, "hyperion");
            iapetus = GetBodyByID(elements, "iapetus");
            mimas = GetBodyByID(elements, "mimas");
            rhea = GetBodyByID(elements, "rhea");
            tethys = GetBodyByID(elements, "tethys");
            titan = GetBodyByID(elements, "titan");
            ariel = GetBodyByID(elements, "ariel");
            miranda = GetBodyByID(elements, "miranda");
            oberon = GetBodyByID(elements, "oberon");
            puck = GetBodyByID(elements, "puck");
            titania = GetBodyByID(elements, "titania");
            umbriel = GetBodyByID(elements, "umbriel");
            proteus = GetBodyByID(elements, "proteus");
            triton = GetBodyByID(elements, "triton");

            ceres = GetBodyByID(elements, "ceres");
            eris = GetBodyByID(elements, "eris");
            haumea = GetBodyByID(elements, "haumea");
            makemake = GetBodyByID(elements, "makemake");
            pluto = GetBodyByID(elements, "pluto");

            // For the comets the field names and the ids differ (comet67P looks up "churyumov"),
            // so search by id string rather than by field name when renaming.
            comet67P = GetBodyByID(elements, "churyumov");
            cometEncke = GetBodyByID(elements, "encke");
            cometHalley = GetBodyByID(elements, "halley");
            cometISON = GetBodyByID(elements, "ison");
            cometLinear209p = GetBodyByID(elements, "linear209p");
            cometLovejoy2011 = GetBodyByID(elements, "lovejoy2011");
            cometLovejoy2013 = GetBodyByID(elements, "lovejoy2013");
            cometPanStarrs = GetBodyByID(elements, "panstarrs");
            cometSidingSpring = GetBodyByID(elements, "sidingspring");

            iss = GetBodyByID(elements, "iss");
            hst = GetBodyByID(elements, "hst");
            asteroidBelt = GetElementByID(elements, "asteroidBelt") as SchematicAsteroidField;
            kuiperBelt = GetElementByID(elements, "kuiperBelt") as SchematicAsteroidField;

            // Built from the field values at call time, so a planet whose id was missing enters
            // these lists as a null entry, not as a gap.
            planetsInner = new List<Body>() { mercury, venus, earth, mars };
            planetsOuter = new List<Body>() { jupiter, saturn, uranus, neptune };
        }

        /// <summary>
        /// Returns the body of the element with this id. A missing id is logged twice: once in
        /// GetElementByID and again here because the element is null. An element that exists but
        /// has no body is logged only here.
        /// </summary>
        Body GetBodyByID(List<Element> elements, string id)
        {
            var element = GetElementByID(elements, id);
            var body = element != null ? element.body : null;
            if (body == null) Debug.LogError("body id[" + id + "] not found!");
            return body;
        }

        /// <summary>
        /// Linear scan in list order, so with duplicate ids the first match wins. Each call costs
        /// one pass over the list, which makes Init proportional to ids times elements.
        /// </summary>
        Element GetElementByID(List<Element> elements, string id)
        {
            foreach (var element in elements)
            {
                if (element.id == id)
                    return element;
            }
            Debug.LogError("element id[" + id + "] not found!");
            return null;
        }
    }
}
