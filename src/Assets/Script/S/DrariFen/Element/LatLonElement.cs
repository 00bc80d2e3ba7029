/*
 * Places this element on its parent's surface from latitude, longitude and altitude, optionally
 * taking lat/lon from a linked Geo and then clearing the altitude. Both the per-frame update and
 * the relative position lookup refresh these inputs and call UpdateLatLon before the base method,
 * so the base always works with a current position and rotation. UpdateLatLon keeps the last
 * inputs and recomputes only when one of them changes.
 */
using System;
using UnityEngine;

namespace DrariFen
{
    public class LatLonElement : Element
    {
        public float lat;
        public float lon;
        public MDist altitude = new MDist();
        public bool altitudeInverse; 
        public bool clearAltitudeOnSourceGeo = true;
        //link this element to geo element
        public Geo geo;

        //last values
        MDist lastParentRadius = new MDist();
        float lastLat = Single.NaN;
        float lastLon = Single.NaN;
        MDist lastAltitude = new MDist();
        bool lastAltitudeInverse;

        public override void UpdatePositionRotationAndRadius(View __view)
        {
            // Set on each call because ElementGroup's position lookups rotate an element's found
            // position by the group rotation only when this flag is true.
            includeParentRotation = true;

            //read latlon from geo if is present
            if(geo != null){ 

                //copy latlon from geo
                lat = geo.lat;
                lon = geo.lon;
                
                if(clearAltitudeOnSourceGeo)
                {
                    altitude.Clear();
                    altitudeInverse = false;
                }
            }

            //compute position
            UpdateLatLon();

            base.UpdatePositionRotationAndRadius(__view);
        }

        public override bool FindRelativePositionAndRotationOfElement(Target __target, ref MSpace __position, ref Quaternion __rotation, 
            Target __from = null, double __jd = Double.NaN)
        {
            includeParentRotation = true;
            //read latlon from geo if is present


            if(geo != null){ 

                lat = geo.lat;
                lon = geo.lon;
				
                if(clearAltitudeOnSourceGeo)
                {
                    altitude.Clear();
                    altitudeInverse = false;
                }
            }

            //compute position
            UpdateLatLon();

            return base.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, __from, __jd);
        }

        public void UpdateLatLon()
        {
            // The parent may be a plain element or a group key; for a key, the group's created key
            // child supplies the radius.
            Element collider = parentTarget.GetElementOrCreatedGroupKeyElement();

            if(collider == null){
                Debug.LogError("lat lon element must have parent element");
            }
            //check dependency changes
            if(lastLat == lat && lastLon == lon && (Metrics)lastParentRadius == (Metrics)collider.radius && 
                (Metrics)lastAltitude == (Metrics)altitude && lastAltitudeInverse == altitudeInverse){
                // Nothing changed. The first call always gets past this check because lastLat
                // starts as NaN, and NaN never equals a number.
                return;
            }

            lastLat = lat;
            lastLon = lon;
            // Values are copied, not referenced, so later changes to the parent radius still
            // register as changes.
            lastParentRadius.CopyFrom(collider.radius);
            lastAltitude.CopyFrom(altitude);
            lastAltitudeInverse = altitudeInverse;




            _position.space = collider.radius.space;
            _position.SetSphere(-lon, lat, collider.radius.size);

            //if is moon, transform radius on ellipsoid
            if(collider.body != null){
                // Scaling each axis stretches the sphere point onto the body's ellipsoid.
                Vector3 scale = collider.body.calc.radiusScale;
                _position.SetVector(
                    _position.vector.x * scale.x, 
                    _position.vector.y * scale.y,
                    _position.vector.z * scale.z);
            }


            // Altitude is converted into the position's space; with radius 100 and altitude 5 the
            // size becomes 105, or 95 when inverted.
            _position.size += altitude.GetSize(_position.space) * (altitudeInverse ? -1 : 1);

            _rotation = _position.GetSphereGroundRotation();
        }

    }



}
