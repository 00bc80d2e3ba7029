/*
 * Stores a 3D position as a Cartesian vector together with its spherical form (two angles in
 * degrees and a radius) and an integer power-of-ten scale (`space`). Either form can be written
 * directly; the other is marked pending and rebuilt lazily when it is next read. The add,
 * subtract, distance and interpolation methods first rescale operands into a common `space` by
 * powers of ten. The unit helpers set a value and a fixed `space` per `MType`, and the operators,
 * hashing and string form all compare or write the vector plus `space`.
 */
using System;
using UnityEngine;

namespace DrariFen
{
    [Serializable]
    public class MSpace : MDist
    {
        /// <summary>
        /// Holds degX, degY and radius in x, y and z. It is valid only while `spherePending` is
        /// false.
        /// </summary>
        [SerializeField] [HideInInspector] protected Vector3 _sphere = new Vector3();
        // DegX - Longitude
        // DegY - Latitude
        // Size - radius

        [SerializeField] [HideInInspector] protected Vector3 _vector;
        /// <summary>
        /// True when `_vector` is stale and must be rebuilt from `_sphere` before being read;
        /// `spherePending` is the mirror flag for `_sphere`.
        /// </summary>
        [SerializeField] [HideInInspector] protected bool vectorPending;
        [SerializeField] [HideInInspector] protected bool spherePending;

        public MSpace()
        {
        }

        public MSpace(MSpace from)
        {
            CopyFrom(from);
        }

        /// <summary>
        /// Copies both stored forms and both pending flags as they are, so no conversion runs and
        /// any pending rebuild stays pending on the copy.
        /// </summary>
        public void CopyFrom(MSpace from)
        {
            _space = from._space;
            _size = from._size;

            _vector.x = from._vector.x;
            _vector.y = from._vector.y;
            _vector.z = from._vector.z;

            _sphere.x = from._sphere.x;
            _sphere.y = from._sphere.y;
            _sphere.z = from._sphere.z;

            vectorPending = from.vectorPending;
            spherePending = from.spherePending;
        }

        /// <summary>
        /// Only `space` and `size` are taken. `size` goes through the setter, so a zero size calls
        /// Clear, which also resets `space` to 0.
        /// </summary>
        public override void CopyFrom(Metrics from)
        {
            _space = from.space;
            size = from.size;
        }

        public UnityEngine.Vector3 vector
        {
            get
            {
                // Rebuilds the vector from the sphere on demand, so callers always see a current
                // value even right after a sphere write.
                if (vectorPending)
                    UpdateFromSphere();

                return _vector;
            }
            set
            {
                // if no changes - skip
                if(_vector == value && !vectorPending )
                    return;

                _vector = value;

                // `_size` tracks the vector's length directly, so the radius is correct before the
                // sphere is recomputed.
                _size = _vector.magnitude;

                vectorPending = false;
                spherePending = true;
            }
        }

        public UnityEngine.Vector3 sphere
        {
            get
            {
                if (spherePending)
                    UpdateFromVector();

                return _sphere;
            }
            set
            {
                // if no changes - skip
                if(_sphere == value && !spherePending)
                    return;

                // Normalizes before the second comparison, so an angle that wraps to the stored
                // one (for example degX 370 against a stored 10) is still skipped.
                NormalizeSphere(ref value);

                // if no changes - skip
                if(_sphere == value && !spherePending)
                    return;
                
                _sphere = value;

                // The radius becomes the size; the vector is rebuilt from these angles on the next
                // read.
                _size = _sphere.z;

                vectorPending = true;
                spherePending = false;
            }
        }

        public void SetSphere( float degX, float degY, float radius )
        {
            // skip
            if(_sphere.x == degX && _sphere.y == degY && _sphere.z == radius && !spherePending )
                return;

            NormalizeSphere(ref degX, ref degY);

            // skip
            if(_sphere.x == degX && _sphere.y == degY && _sphere.z == radius && !spherePending )
                return;

            _sphere.x = degX;
            _sphere.y = degY;
            _sphere.z = radius;

            _size = radius;

            vectorPending = true;
            spherePending = false;
        }

        /// <summary>
        /// Changes only the direction and keeps the current `_size` as the radius.
        /// </summary>
        public void SetSphere(float degX, float degY)
        {
            // skip
            if(_sphere.x == degX && _sphere.y == degY && !spherePending )
                return;

            NormalizeSphere(ref degX, ref degY);

            // skip
            if(_sphere.x == degX && _sphere.y == degY && !spherePending )
                return;

            _sphere.x = degX;
            _sphere.y = degY;
            _sphere.z = _size;

            vectorPending = true;
            spherePending = false;
        }

        /// <summary>
        /// Passes the current `size` so the radius is kept; the call goes through the
        /// three-argument overload, including its normalization and skip checks.
        /// </summary>
        public void SetSphere( Vector2 degXY )
        {
            SetSphere(degXY.x, degXY.y, size);
        }

        public void SetVector( float x, float y, float z )
        {
            // skip
            if(_vector.x == x && _vector.y == y && _vector.z == z && !vectorPending )
                return;

            _vector.x = x;
            _vector.y = y;
            _vector.z = z;
            
            _size = _vector.magnitude;

            vectorPending = false;

            spherePending = true;
        }

        /// <summary>
        /// Passes zero as the third component, so no roll is applied.
        /// </summary>
        public Quaternion GetSphereViewForwardRotation()
        {
            return GetSphereViewForwardRotation(new Vector3(sphere.x, sphere.y, 0));
        }

        /// <summary>
        /// Yaws by sphere.x around world up, then pitches by -sphere.y around the yawed right axis,
        /// then rolls by sphere.z around the resulting forward axis. Each step is premultiplied, so
        /// later axes are taken from the rotation built so far.
        /// </summary>
        public static Quaternion GetSphereViewForwardRotation(Vector3 sphere)
        {
            Quaternion rot = Quaternion.AngleAxis(sphere.x, Vector3.up);
            rot = Quaternion.AngleAxis(-sphere.y, rot * Vector3.right) * rot;
            rot = Quaternion.AngleAxis(sphere.z, rot * Vector3.forward) * rot;
            return rot;
        }

        public Quaternion GetSphereGroundRotation()
        {
            // The base orientation turns -90 degrees about right and then 180 degrees about
            // forward. Yaw by degX and pitch by +degY (not negated as in the view rotation) are
            // then applied on top.
            Quaternion rot = Quaternion.AngleAxis(-90, Vector3.right);
            rot *= Quaternion.AngleAxis(180,Vector3.forward);

            rot = Quaternion.AngleAxis(sphere.x, Vector3.up) * rot;
            float rY =  sphere.y;
            rot = Quaternion.AngleAxis(rY, rot * Vector3.right) * rot;

            return rot;
        }

        public override float size
        {
            get
            {
                return _size;
            }
            set
            {
                // if no changes - skip
                if(_size == value)
                    return;
                
                // A zero size cannot carry a direction, so everything is reset, including `space`.
                if(value == 0)
                {
                    Clear();
                    return;
                }
                
                _size = value;

                // Rescales along the existing direction when the vector is current and non-zero.
                // Example: vector (3,0,4), size 5, set size 10 gives (6,0,8), and the sphere is
                // marked for rebuild. Otherwise only the sphere radius is updated and the vector
                // is marked for rebuild.
                if(!vectorPending && _vector.magnitude > 0)
                {
                    _vector = _vector.normalized * _size;

                    spherePending = true;
                }
                else if(_sphere.z != _size)
                {
                    _sphere.z = _size;

                    vectorPending = true;
                }
            }
        }

        public override void Clear()
        {
            _space = 0;
            _size = 0;

            _sphere.x = 0;
            _sphere.y = 0;
            _sphere.z = 0;

            _vector.x = 0;
            _vector.y = 0;
            _vector.z = 0;

            vectorPending = false;
            spherePending = false;
        }

        /// <summary>
        /// Each form is negated only if it is current; a pending form is left alone. The sphere is
        /// turned by adding 180 to degX and mirroring degY, then wrapped again.
        /// </summary>
        public void Invert()
        {
            if(!vectorPending)
            { 
                _vector.x *= -1;
                _vector.y *= -1;
                _vector.z *= -1;
            }

            if(!spherePending)
            {
                _sphere.x += 180;
                _sphere.y *= -1;
                NormalizeSphere(ref _sphere.x, ref _sphere.y);
            }
        }

        public void AddVector(MSpace position)
        {
            AddVector(position.vector, position.space);
        }

        public void AddVectorRotated(MSpace position, Quaternion rotatedBy)
        {
            AddVector( rotatedBy * position.vector, position.space );
        }

        public void AddVectorRotated(Vector3 vector, int space, Quaternion rotatedBy)
        {
            AddVector( rotatedBy * vector, space );
        }

        /// <summary>
        /// Subtraction is addition of the negated vector, so it follows the same space rules as
        /// AddVector.
        /// </summary>
        public void SubVector( MSpace position )
        {
            AddVector(position.vector * -1, position.space);
        }

        public void SubVectorRotated(MSpace position, Quaternion rotatedBy)
        {
            AddVector( rotatedBy * (position.vector * -1), position.space );
        }

        public void SubVectorRotated(Vector3 vector, int space, Quaternion rotatedBy)
        {
            AddVector( rotatedBy * (vector * -1), space );
        }

        public void SubVector( Vector3 vector, int space )
        {
            AddVector(vector * -1, space);
        }

        /// <summary>
        /// Adds a vector given in another power-of-ten `space`. The result keeps the larger `space`
        /// of the two. Example: this is (500,0,0) in space 0, add (1,0,0) in space 3. The delta is
        /// 3, so this becomes (0.5,0,0)+(1,0,0) = (1.5,0,0) in space 3.
        /// </summary>
        public void AddVector(Vector3 _vector, int _space)
        {
            // if size is 0, take the added vector and space as they are
            if(Mathf.Approximately(size, 0))
            {
                // The vector is assigned before `space` so that `size` is already non-zero when
                // `space` is set.
                vector = _vector;
                space = _space;
                return;
            }

            // skip if vector size is 0
            if(Mathf.Approximately(_vector.magnitude, 0))
                return;

            int spaceDelta = _space - space;

            if(spaceDelta > 0)
            {
                vector = vector / Mathf.Pow(10, spaceDelta) + _vector;
                space = _space;
            }    
            else if (spaceDelta < 0)
            {
                // The added vector is smaller-scaled, so it is shrunk by 10^delta (delta is
                // negative) and `space` stays unchanged.
                vector += _vector * Mathf.Pow(10, spaceDelta);
            }    
            else vector += _vector;

            // Unity's Vector3 == is approximate, so a near-zero sum is snapped to an exact zero
            // vector and size.
            if(vector == Vector3.zero)
                vector = Vector3.zero;
        }

        /// <summary>
        /// Returns the vector expressed in `space2` by multiplying by 10^(space - space2). Example:
        /// (2,0,0) in space 3 asked in space 0 gives (2000,0,0).
        /// </summary>
        public Vector3 GetVector(int space2)
        {
            if(vectorPending)
                UpdateFromSphere();

            if(space == space2)
                return vector;
            
            float multi = 1 / Mathf.Pow(10, space2 - space);

            return new Vector3(vector.x * multi, vector.y * multi, vector.z * multi);
        }

        public static float Distance(MSpace s0, MSpace s1, MDist dist)
        {
            // Both points are measured in whichever `space` the comparison operator picks, and the
            // result is written into `dist` with that space.
            int space = s0 > s1 ? s0.space : s1.space;
            dist.space = space;
            dist.size = Vector3.Distance( s0.GetVector(space), s1.GetVector(space) );

            return dist.size;
        }

        public static float Distance(MSpace s0, MSpace s1, int space)
        {
            return Vector3.Distance( s0.GetVector(space), s1.GetVector(space) );
        }

        /// <summary>
        /// Uses exact endpoints for percent 0 and 1. In between, `space` is interpolated and
        /// rounded, and both vectors are converted into it before the Lerp. Example: space 0 to
        /// space 3 at 0.5 gives RoundToInt(1.5) = 2.
        /// </summary>
        public void Lerp(MSpace from, MSpace to, float percent)
        {
            if(percent == 1)
            {
                CopyFrom(to);
                return;
            }
            
            CopyFrom(from);

            if(percent == 0)
                return;

            int _space = Mathf.RoundToInt( Mathf.Lerp(from.space, to.space, percent) );

            vector = Vector3.Lerp(from.GetVector(_space), to.GetVector(_space), percent);
            // The `vector` setter does not touch `space`, so the interpolated space is stored
            // afterwards.
            this._space = _space;
        }

        /// <summary>
        /// Converts vector to sphere with degX = atan2(x, z), degY = atan2(y, sqrt(x²+z²)) and
        /// radius = length. A zero vector gives an all-zero sphere, because the angles are
        /// undefined there. Both flags are cleared, so the two forms are in sync afterwards.
        /// </summary>
        public void UpdateFromVector()
        {
            if(_vector.x == 0 && _vector.y == 0 && _vector.z == 0)
            {
                _sphere.x = 0;
                _sphere.y = 0;
                _sphere.z = 0;
            }
            else
            {
                float xx = _vector.x * _vector.x;
                float yy = _vector.y * _vector.y;
                float zz = _vector.z * _vector.z;

                _sphere.x = Deg.normalize( Deg.atan2(_vector.x, _vector.z) );
                _sphere.y = Deg.atan2(_vector.y, Mathf.Sqrt(xx+zz));
                _sphere.z = Mathf.Sqrt(xx+yy+zz);
            }

            vectorPending = false;
            spherePending = false;
        }

        /// <summary>
        /// This is the inverse of UpdateFromVector: x = r·cosY·sinX, y = r·sinY, z = r·cosY·cosX. A
        /// zero radius yields the zero vector whatever the angles are.
        /// </summary>
        public void UpdateFromSphere()
        {
            // Check for zero size
            if(_sphere.z == 0)
            {
                _vector.x = 0;
                _vector.y = 0;
                _vector.z = 0;
            }
            else
            {
                float sinX = Deg.sin(_sphere.x);
                float cosX = Deg.cos(_sphere.x);
                float sinY = Deg.sin(_sphere.y);
                float cosY = Deg.cos(_sphere.y);

                _vector.x = _sphere.z * cosY * sinX;
                _vector.y = _sphere.z * sinY;
                _vector.z = _sphere.z * cosY * cosX;
            }

            vectorPending = false;
            spherePending = false;
        }

        /// <summary>
        /// A stateless form of UpdateFromVector for a raw vector, with the same zero-vector case.
        /// </summary>
        public static Vector3 GetSphereFromVector( Vector3 vector )
        {
            if (vector.x == 0f && vector.y == 0f && vector.z == 0f)
            {
                return Vector3.zero;
            }

            Vector3 sphere = Vector3.zero;
            float xx = vector.x * vector.x;
            float yy = vector.y * vector.y;
            float zz = vector.z * vector.z;

            sphere.x = Deg.normalize( Deg.atan2(vector.x, vector.z) );
            sphere.y = Deg.atan2(vector.y, Mathf.Sqrt(xx+zz));
            sphere.z = Mathf.Sqrt(xx+yy+zz);

            return sphere;
        }

        /// <summary>
        /// Gives the direction a rotation points Vector3.forward at, so the radius is that vector's
        /// length.
        /// </summary>
        public static Vector3 GetSphereFromVector( Quaternion vectorRotation )
        {
            return GetSphereFromVector(vectorRotation * Vector3.forward);
        }

        public static Vector3 GetVectorFromSphere( Vector3 sphere )
        {
            // Check for zero size
            if(sphere.z == 0)
                return Vector3.zero;

            Vector3 vector = Vector3.zero;
            float sinX = Deg.sin(sphere.x);
            float cosX = Deg.cos(sphere.x);
            float sinY = Deg.sin(sphere.y);
            float cosY = Deg.cos(sphere.y);

            vector.x = sphere.z * cosY * sinX;
            vector.y = sphere.z * sinY;
            vector.z = sphere.z * cosY * cosX;

            return vector;
        }

        /// <summary>
        /// Wraps degX into 0..360 when it is out of range (in that case degY is also taken modulo
        /// 180). A degY beyond ±90 is then folded back over the pole, adding 180 to degX.
        /// </summary>
        void NormalizeSphere(ref Vector3 s)
        {
            if( s.x < 0 || s.x > 360 ) 
            {
                s.x %= 360;
                if( s.x < 0 )
                    s.x += 360;

                s.y %= 180;
            }
            
            if( s.y > 90 )
            {
                s.y = 180 - s.y;
                s.x += 180;
            }
            else if( s.y < -90 )
            {
                s.y = -180 - s.y;
                s.x += 180;
            }
        }
        
        /// <summary>
        /// Wraps x into 0..360, then brings y into -180..180, then folds y beyond ±90 over the
        /// pole. Example: x = -30, y = 100 becomes x = 330, then y = 80 and x = 510. x is not
        /// wrapped again after the fold.
        /// </summary>
        void NormalizeSphere(ref float x, ref float y)
        {
            if( x < 0 || x > 360 ) 
            {
                x = x % 360;
                if( x < 0 )
                    x = x + 360;
            }

            if( y > 360 || y < -360 )
                y = y % 360;

            if( y < -180)
                y = y + 360;
            else if (y > 180)
                y = y - 360;

            if( y > 90 )
            {
                y = 180 - y;
                x = x + 180;
            }
            else if( y < -90 )
            {
                y = -180 - y;
                x = x + 180;
            }
        }

        /// <summary>
        /// Sets the sphere with the radius scaled by the type's constant and then fixes `space`. An
        /// `MType` value not listed here changes nothing.
        /// </summary>
        public void SetSphereMetrics(MSpace.MType metrics, float degX, float degY, float radius)
        {
            switch(metrics)
            {
                case MSpace.MType.m:
                    SetSphere(degX, degY, radius);
                    space = 0;
                    break;

                case MSpace.MType.Km:
                    SetSphere(degX, degY, radius);
                    space = 3;
                    break;

                case MSpace.MType.AU:
                    SetSphere(degX, degY, radius * MSpace.AuToM11);
                    space = 11;
                    break;

                case MSpace.MType.PC:
                    SetSphere(degX, degY, radius * MSpace.PcToM16);
                    space = 16;
                    break;

                case MSpace.MType.LY:
                    SetSphere(degX, degY, radius * MSpace.LyToM15);
                    space = 15;
                    break;
            }
        }

        /// <summary>
        /// Maps latitude to degY and longitude to negated degX; GetLatLon applies the reverse
        /// mapping.
        /// </summary>
        public void SetLatLonMetrics(MSpace.MType metrics, float lat, float lon, float radius)
        {
            SetSphereMetrics(metrics, -lon, lat, radius);
        }

        public void GetLatLon(out float lat, out float lon)
        {
            lat = sphere.y;
            lon = -sphere.x;
        }

        public void SetVectorMetrics(MSpace.MType metrics, float x, float y, float z)
        {
            switch (metrics)
            {
                case MSpace.MType.m:
                    SetVector(x, y, z);
                    space = 0;
                    break;

                case MSpace.MType.Km:
                    SetVector(x, y, z);
                    space = 3;
                    break;

                case MSpace.MType.AU:
                    SetVector(x * MSpace.AuToM11, y * MSpace.AuToM11, z * MSpace.AuToM11);
                    space = 11;
                    break;

                case MSpace.MType.PC:
                    SetVector(x * MSpace.PcToM16, y * MSpace.PcToM16, z * MSpace.PcToM16);
                    space = 16;
                    break;

                case MSpace.MType.LY:
                    SetVector(x * MSpace.LyToM15, y * MSpace.LyToM15, z * MSpace.LyToM15);
                    space = 15;
                    break;
            }
        }

        /// <summary>
        /// Applies only the multiplier and not the `space`, so callers must pair the result with
        /// the matching `space` themselves. Types without a case are returned unchanged.
        /// </summary>
        public static Vector3 ConverVectorToDefaultSpaceMetrics(MSpace.MType metrics, Vector3 vector)
        {
            switch (metrics)
            {
                case MSpace.MType.AU:
                    return vector * MSpace.AuToM11;

                case MSpace.MType.PC:
                    return vector * MSpace.PcToM16;

                case MSpace.MType.LY:
                    return vector * MSpace.LyToM15;

                default:
                    return vector;
            }
        }

        public void SetSphereAU(float degX, float degY, float radius)
        {
            SetSphere(degX, degY, radius * MSpace.AuToM11);
            space = 11;
        }

        public void SetVectorAU(float x, float y, float z)
        {
            SetVector(x * MSpace.AuToM11, y *  MSpace.AuToM11, z *  MSpace.AuToM11);
            space = 11;
        }

        public void SetSphereLY(float degX, float degY, float radius)
        {
            SetSphere(degX, degY, radius * MSpace.LyToM15);
            space = 15;
        }

        /// <summary>
        /// Returns the vector rescaled by 10^(position.space - space). Zero vectors and equal
        /// spaces return the vector unchanged.
        /// </summary>
        public static Vector3 ConvertVector(MSpace position, int space)
        {
            if(Mathf.Approximately(position.vector.sqrMagnitude, 0) || position.space == space)
                return position.vector;
            
            return position.vector * Mathf.Pow(10, position.space - space);
        }
        
        public static Vector3 ConvertVector(Vector3 position, int space, int spaceTo)
        {
            if(Mathf.Approximately(position.sqrMagnitude, 0.0f) || space == spaceTo)
                return position;
            
            return position * Mathf.Pow(10, space - spaceTo);
        }

        #region Operators

        /// <summary>
        /// Compares vectors after bringing b into a's `space`. When either size is about 0 no
        /// scaling is applied, since a zero vector is the same in any space. The final Vector3 ==
        /// is Unity's approximate comparison.
        /// </summary>
        public static bool operator == (MSpace a, MSpace b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            // Return true if the fields match:
            // compare v3 value
            Vector3 vector2Convert = (a.space == b.space || Mathf.Approximately(a.size, 0) || Mathf.Approximately(b.size, 0)) ? b.vector : b.vector * Mathf.Pow(10, b.space - a.space);
            return a.vector == vector2Convert;
        }

        public static bool operator != (MSpace a, MSpace b)
        {
            // If both are null, or both are same instance, return false.
            if (System.Object.ReferenceEquals(a, b))
                return false;

            // If one is null, but not both, return true.
            if (((object)a == null) || ((object)b == null))
                return true;

            // Return true if the fields differ:
            Vector3 vector2Convert = (a.space == b.space || Mathf.Approximately(a.size, 0) || Mathf.Approximately(b.size, 0)) ? b.vector : b.vector * Mathf.Pow(10, b.space - a.space);
            return a.vector != vector2Convert;
        }

        public override bool Equals(object obj)
        {
            if(!(obj is MSpace))
                return false;

            return this == ((MSpace) obj);
        }

        public bool Equals(MSpace b)
        {
            return this == b;
        }
        
        /// <summary>
        /// The hash uses `vector` and `space`, while equality rescales across spaces. Two instances
        /// that compare equal in different spaces can therefore hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return vector.GetHashCode() ^ space.GetHashCode();
        }
        #endregion
        
        public override string ToString()
        {
            return "MSpace(" + vector.x + "," + vector.y + "," + vector.z + "|" + _space + "|" + ToStringLabel(NameType.Shortest, false, true) + ")";
        }

        /// <summary>
        /// Writes x|y|z|space with default number formatting, which is the four-token form both
        /// deserializers expect.
        /// </summary>
        public override string SerializeString()
        {
            return vector.x + "|" + vector.y + "|" + vector.z + "|" + space; 
        }

        public override void DeserializeString(string from)
        {
            // Cleared first, so on any error the instance is left zeroed rather than partly
            // written.
            Clear();

            if(string.IsNullOrEmpty(from))
            {
                Debug.LogError("MSpace Deserialization Error");
                return;
            }

            string[] tokens = from.Split('|');

            if(tokens.Length != 4)
            {       
                Debug.LogError("MSpace Deserialization Error");
                return;
            }

            
            float x;
            float y;
            float z;

            int s;

            // float.TryParse and int.TryParse use the current culture, matching the default
            // formatting used by SerializeString.
            if(float.TryParse(tokens[0], out x) && float.TryParse(tokens[1], out y) && float.TryParse(tokens[2], out z) && int.TryParse(tokens[3], out s))
            {
                SetVector(x, y, z);
                space = s;
            }
            else
                Debug.LogError("MSpace DeserializeValue Error");
        }

        /// <summary>
        /// Returns null for empty input, a wrong token count or any parse failure. Only the last
        /// two are logged.
        /// </summary>
        public static MSpace DeserializeStringMSpace(string from)
        {
            if(string.IsNullOrEmpty(from))
            {
                return null;
            }

            string[] tokens = from.Split('|');

            if(tokens.Length != 4)
            {       
                Debug.LogError("MSpace Deserialization Error");
                return null;
            }

            
            float x;
            float y;
            float z;

            int s;

            if(float.TryParse(tokens[0], out x) && float.TryParse(tokens[1], out y) && float.TryParse(tokens[2], out z) && int.TryParse(tokens[3], out s))
            {
                MSpace m = new MSpace();
                m.SetVector(x, y, z);
                m.space = s;
                
                return m;
            }
            else
                Debug.LogError("MSpace DeserializeValue Error");

            return null;
        }
    }
}
