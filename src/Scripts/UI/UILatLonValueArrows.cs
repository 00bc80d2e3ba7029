/*
 * Lets pairs of arrow controls step the location stored in a Geo component. Awake subscribes
 * handlers to the onLeft and onRight events of each assigned arrow and skips unassigned ones.
 * Direction arrows flip the hemisphere whichever side is pressed, while degree, minute and second
 * arrows add or subtract 1, 1/60 or 1/3600 degree from the magnitude. Every change clamps the
 * magnitude and goes through geo.SetLocation with the other coordinate left as it was.
 */
using I2.Loc;
using DrariFen.Helpers;
using UnityEngine;

namespace DrariFen.UI {
    public class UILatLonValueArrows : MonoBehaviour {
        public Geo geo;
        public UIValueArrows arrowLatDir;
        public UIValueArrows arrowLatDeg;
        public UIValueArrows arrowLatMin;
        public UIValueArrows arrowLatSec;
        public UIValueArrows arrowLonDir;
        public UIValueArrows arrowLonDeg;
        public UIValueArrows arrowLonMin;
        public UIValueArrows arrowLonSec;

        const float Min2Deg = 1f / 60f;
        const float Sec2Deg = 1f / 3600f;
        /// <summary>
        /// One arc second; the magnitude is never clamped below it, so the value stays nonzero and
        /// its sign, and therefore its hemisphere, survives every step.
        /// </summary>
        const float MinAbsVal = 1f / 60f / 60f;
        /// <summary>
        /// Upper bounds for the magnitude, just under 90 and 180 degrees.
        /// </summary>
        const float MaxAbsLat = 89.99997f;
        const float MaxAbsLon = 179.99997f;

        void Awake() {
            if (arrowLatDir != null) {
                arrowLatDir.onLeft += OnLatDirLeft;
                arrowLatDir.onRight += OnLatDirRight;
            }
            if (arrowLatDeg != null) {
                arrowLatDeg.onLeft += OnLatDegLeft;
                arrowLatDeg.onRight += OnLatDegRight;
            }
            if (arrowLatMin != null) {
                arrowLatMin.onLeft += OnLatMinLeft;
                arrowLatMin.onRight += OnLatMinRight;
            }
            if (arrowLatSec != null) {
                arrowLatSec.onLeft += OnLatSecLeft;
                arrowLatSec.onRight += OnLatSecRight;
            }

            if (arrowLonDir != null) {
                arrowLonDir.onLeft += OnLonDirLeft;
                arrowLonDir.onRight += OnLonDirRight;
            }
            if (arrowLonDeg != null) {
                arrowLonDeg.onLeft += OnLonDegLeft;
                arrowLonDeg.onRight += OnLonDegRight;
            }
            if (arrowLonMin != null) {
                arrowLonMin.onLeft += OnLonMinLeft;
                arrowLonMin.onRight += OnLonMinRight;
            }
            if (arrowLonSec != null) {
                arrowLonSec.onLeft += OnLonSecLeft;
                arrowLonSec.onRight += OnLonSecRight;
            }
        }

        /// <summary>
        /// Both arrows of the direction control do the same thing, since there are only two
        /// hemispheres.
        /// </summary>
        void OnLatDirLeft() {
            SetLatInv();
        }
        void OnLatDirRight() {
            SetLatInv();
        }

        void OnLatDegLeft() {
            AddLat(-1);
        }
        void OnLatDegRight() {
            AddLat(1);
        }

        void OnLatMinLeft() {
            AddLat(-Min2Deg);
        }
        void OnLatMinRight() {
            AddLat(Min2Deg);
        }

        void OnLatSecLeft() {
            AddLat(-Sec2Deg);
        }
        void OnLatSecRight() {
            AddLat(Sec2Deg);
        }

        void OnLonDirLeft() {
            SetLonInv();
        }
        void OnLonDirRight() {
            SetLonInv();
        }

        void OnLonDegLeft() {
            AddLon(-1);
        }
        void OnLonDegRight() {
            AddLon(1);
        }

        void OnLonMinLeft() {
            AddLon(-Min2Deg);
        }
        void OnLonMinRight() {
            AddLon(Min2Deg);
        }

        void OnLonSecLeft() {
            AddLon(-Sec2Deg);
        }
        void OnLonSecRight() {
            AddLon(Sec2Deg);
        }

        /// <summary>
        /// Writes one coordinate and passes the current value of the other back unchanged.
        /// </summary>
        void SetLat(float lat) {
            geo.SetLocation(lat, geo.lon);
        }
        void SetLon(float lon) {
            geo.SetLocation(geo.lat, lon);
        }

        /// <summary>
        /// Clamps the magnitude, then negates the sign: a latitude of exactly 0 has Mathf.Sign 1,
        /// is raised to one arc second, and becomes -1/3600.
        /// </summary>
        void SetLatInv() {
            var val = Mathf.Abs(geo.lat);
            val = Mathf.Max(val, MinAbsVal);
            val = Mathf.Min(val, MaxAbsLat);
            SetLat(val * Mathf.Sign(geo.lat) * -1);
        }
        void SetLonInv() {
            var val = Mathf.Abs(geo.lon);
            val = Mathf.Max(val, MinAbsVal);
            val = Mathf.Min(val, MaxAbsLon);
            SetLon(val * Mathf.Sign(geo.lon) * -1);
        }

        /// <summary>
        /// Works on the magnitude, so the right arrow moves away from the equator in both
        /// hemispheres: -10 plus 1 becomes 11 × -1 = -11. Stepping toward zero stops at one arc
        /// second instead of crossing; only the direction arrows change hemisphere, e.g. 0.5 minus
        /// 1 gives -0.5, clamped to 1/3600, still positive.
        /// </summary>
        void AddLat(float addLat) {
            var val = Mathf.Abs(geo.lat);
            val += addLat;
            val = Mathf.Max(val, MinAbsVal);
            val = Mathf.Min(val, MaxAbsLat);
            SetLat(val * Mathf.Sign(geo.lat));
        }

        /// <summary>
        /// Same as AddLat, with the longitude bound.
        /// </summary>
        void AddLon(float addLon) {
            var val = Mathf.Abs(geo.lon);
            val += addLon;
            val = Mathf.Max(val, MinAbsVal);
            val = Mathf.Min(val, MaxAbsLon);
            SetLon(val * Mathf.Sign(geo.lon));
        }
    }
}
