/*
 * Represents a quantity as a float mantissa and an integer power of ten, so the value is size ×
 * 10^space and very large or very small amounts stay within float precision. Comparisons, addition
 * and subtraction first rescale one operand into the other's power of ten, and skip the rescale
 * when a size is near zero. Normalization moves the power so that the mantissa falls in [1,10) or
 * in another chosen decade. The log helpers map values to and from log10 and interpolate as
 * percentages offset by a base. Nested subclasses reuse the storage, and Acceleration, Temperature
 * and Time read the value back at power zero before any unit conversion.
 */
namespace DrariFen {
    [System.Serializable]
    public class Metrics {
        /// <summary>
        /// These serialized fields hold the mantissa and the power, so the value is _size *
        /// 10^_space. For example, 2.5 with space 3 is 2500.
        /// </summary>
        [UnityEngine.SerializeField] protected float _size;
        [UnityEngine.SerializeField] protected int _space;
        /// <summary>
        /// The properties are virtual. Clear and the arithmetic methods go through them, but
        /// CopyFrom, CopyFromZOnly and the constructors write the fields directly, so an overriding
        /// setter never sees those writes.
        /// </summary>
        public virtual float size { get { return _size; } set { _size = value; } }
        public virtual int space { get { return _space; } set { _space = value; } }
        public Metrics() {}
        public Metrics(Metrics from) { this.CopyFrom(from); }
        public Metrics(float __size, int __space) { this._size = __size; this._space = __space; }
        /// <summary>
        /// This single-argument form sets the power to zero, so size is the plain value.
        /// </summary>
        public Metrics(float __size) { this._size = __size; this._space = 0;}
        public virtual void Clear() {
            this.space = 0;
            this.size = 0;
        }
        public virtual void CopyFrom(Metrics from) {
            this._space = from.space;
            this._size = from.size;
        }
        /// <summary>
        /// Copies the space and the absolute z component of the MSpace vector and ignores x and y,
        /// so the copied size is never negative.
        /// </summary>
        public virtual void CopyFromZOnly(MSpace from) {
            this._space = from.space;
            this._size = UnityEngine.Mathf.Abs(from.vector.z);
        }
        /// <summary>
        /// Rescales b into a's power with b.size * 10^(b.space - a.space) and then compares
        /// mantissas with Mathf.Approximately. For example, a = 50@0 and b = 5@1 give bSize 50, so
        /// they are equal. When either size is near zero the rescale is skipped, so zero equals
        /// zero at any power. Two nulls are equal; exactly one null is unequal.
        /// </summary>
        public static bool operator ==(Metrics a, Metrics b) { // a == b
            if (((object)a == null) || ((object)b == null)) return ((object)a == null) && ((object)b == null);
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return UnityEngine.Mathf.Approximately(a.size, bSize);
        }
        /// <summary>
        /// Mirrors == with the same rescale, and returns true when exactly one side is null.
        /// </summary>
        public static bool operator !=(Metrics a, Metrics b) { // a != b
            if (((object)a == null) || ((object)b == null)) return (!((object)a == null) || !((object)b == null));
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return !UnityEngine.Mathf.Approximately(a.size, bSize);
        }
        /// <summary>
        /// All four ordering operators log an error and return false when either side is null, so
        /// both a &lt; b and a &gt;= b can be false. The inclusive forms count approximate equality
        /// as a match and the strict forms reject it.
        /// </summary>
        public static bool operator >=(Metrics a, Metrics b) { // a >= b
            if (((object)a == null) || ((object)b == null)) { UnityEngine.Debug.LogError("Error comparing Metrics >= Null"); return false; }
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return UnityEngine.Mathf.Approximately(a.size, bSize) || a.size > bSize;
        }
        public static bool operator <=(Metrics a, Metrics b) { // a <= b
            if (((object)a == null) || ((object)b == null)) { UnityEngine.Debug.LogError("Error comparing Metrics <= Null"); return false; }
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return UnityEngine.Mathf.Approximately(a.size, bSize) || a.size < bSize;
        }
        public static bool operator >(Metrics a, Metrics b) { // a > b
            if (((object)a == null) || ((object)b == null)) { UnityEngine.Debug.LogError("Error comparing Metrics > Null"); return false; }
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return !UnityEngine.Mathf.Approximately(a.size, bSize) && a.size > bSize;
        }
        public static bool operator <(Metrics a, Metrics b) { // a < b
            if (((object)a == null) || ((object)b == null)) { UnityEngine.Debug.LogError("Error comparing Metrics < Null"); return false; }
            float bSize = (a.space == b.space || UnityEngine.Mathf.Approximately(a.size, 0.0f) || UnityEngine.Mathf.Approximately(b.size, 0.0f)) ? b.size : (b.size * UnityEngine.Mathf.Pow(10, (b.space - a.space)));
            return !UnityEngine.Mathf.Approximately(a.size, bSize) && a.size < bSize;
        }
        /// <summary>
        /// Runs the same test as operator &gt; on raw mantissa/power pairs, so no Metrics instances
        /// are needed. b_size is rescaled into a_space first.
        /// </summary>
        public static bool IsGreaterThan(float a_size, int a_space, float b_size, int b_space) { // a > b
            b_size = (a_space == b_space || UnityEngine.Mathf.Approximately(a_size, 0.0f) || UnityEngine.Mathf.Approximately(b_size, 0.0f)) ? b_size : (b_size * UnityEngine.Mathf.Pow(10, (b_space - a_space)));
            return !UnityEngine.Mathf.Approximately(a_size, b_size) && a_size > b_size;
        }
        /// <summary>
        /// Runs the same test as operator &gt;= on raw pairs.
        /// </summary>
        public static bool IsGreaterThanOrEqual(float a_size, int a_space, float b_size, int b_space) { // a >= b
            b_size = (a_space == b_space || UnityEngine.Mathf.Approximately(a_size, 0.0f) || UnityEngine.Mathf.Approximately(b_size, 0.0f)) ? b_size : (b_size * UnityEngine.Mathf.Pow(10, (b_space - a_space)));
            return UnityEngine.Mathf.Approximately(a_size, b_size) || a_size > b_size;
        }
        /// <summary>
        /// Anything that is not a Metrics, including null, is unequal. Otherwise this defers to the
        /// tolerant == operator.
        /// </summary>
        public override bool Equals(object obj) { // obj == this
            if (!(obj is Metrics)) return false;
            return (this == (Metrics)obj);
        }
        public bool Equals(Metrics b) { // b == this
            return (this == b);
        }
        public override int GetHashCode() { return this.size.GetHashCode() ^ this.space.GetHashCode(); }
        public override string ToString() { return "Metrics(" + this._size + "|" + this._space + ")"; }

        /// <summary>
        /// Changes the power and keeps the value by computing size / 10^(spaceTo - space). For
        /// example, 500@0 converted to space 2 becomes 5@2. A near-zero size only takes the new
        /// power.
        /// </summary>
        public virtual void ConvertSpace(int spaceTo) {
            if (this.space == spaceTo) return;
            if (UnityEngine.Mathf.Approximately(this.size, 0)) {
                this.space = spaceTo;
                return;
            }
            this.size = this.size / UnityEngine.Mathf.Pow(10, (spaceTo - this.space));
            this.space = spaceTo;
        }
        /// <summary>
        /// The vector overload scales by 10^(spaceFrom - spaceTo), the same factor as the float
        /// form. A zero-length vector or equal spaces return the input unchanged.
        /// </summary>
        public static UnityEngine.Vector3 ConvertSize(UnityEngine.Vector3 positionFrom, int spaceFrom, int spaceTo) {
            if (UnityEngine.Mathf.Approximately(positionFrom.sqrMagnitude, 0) || spaceFrom == spaceTo) return positionFrom;
            return (positionFrom * UnityEngine.Mathf.Pow(10, (spaceFrom - spaceTo)));
        }
        /// <summary>
        /// The result keeps the power of whichever operand is larger. For example, with this = 3@0
        /// and dist = 2@1 (20), dist is larger, so this becomes 0.3@1 and then 2.3@1, which is 23.
        /// Otherwise dist is rescaled into this power and added. A near-zero dist leaves this
        /// unchanged.
        /// </summary>
        public virtual void AddDist(Metrics dist) {
            if (UnityEngine.Mathf.Approximately(dist.size, 0)) return;
            if (dist > this) {
                this.ConvertSpace(dist.space);
                this.size += dist.size;
            } else {
                this.size += dist.GetSize(space);
            }
        }
        /// <summary>
        /// Chooses the result power by comparing powers, not values. A higher distSpace converts
        /// this into that power before adding; otherwise dist is rescaled into this power.
        /// </summary>
        public virtual void AddDist(float dist, int distSpace) {
            if (UnityEngine.Mathf.Approximately(dist, 0)) return;
            if (distSpace > this.space) {
                this.ConvertSpace(distSpace);
                this.size += dist;
            } else {
                this.size += Metrics.ConvertSize(dist, distSpace, this.space);
            }
        }
        /// <summary>
        /// If one input is near zero, the other is returned with its own power, and if both are
        /// near zero the result is 0@0. Otherwise both are rescaled into the higher power and
        /// added, so 5@0 + 3@1 gives 0.5 + 3 = 3.5@1.
        /// </summary>
        public static void AddDist(float dist0, int dist0Space, float dist1, int dist1Space, out float distFinal, out int distFinalSpace) {
            distFinal = 0;
            distFinalSpace = 0;
            if (UnityEngine.Mathf.Approximately(dist0, 0) || UnityEngine.Mathf.Approximately(dist1, 0)) {
                if (!UnityEngine.Mathf.Approximately(dist0, 0)) {
                    distFinal = dist0;
                    distFinalSpace = dist0Space;
                    return;
                }
                if (!UnityEngine.Mathf.Approximately(dist1, 0)) {
                    distFinal = dist1;
                    distFinalSpace = dist1Space;
                    return;
                }
                return;
            }
            distFinalSpace = (dist0Space > dist1Space) ? dist0Space : dist1Space;
            distFinal = ConvertSize(dist0, dist0Space, distFinalSpace) + ConvertSize(dist1, dist1Space, distFinalSpace);
        }
        /// <summary>
        /// Subtraction clamps at zero: when dist exceeds this, the size becomes 0 and the power is
        /// kept. Otherwise dist is rescaled into this power and subtracted, so the power never
        /// changes here.
        /// </summary>
        public virtual void SubDist(Metrics dist) {
            if (UnityEngine.Mathf.Approximately(dist.size, 0)) return;
            if (dist > this) {
                this.size = 0;
                return;
            } else {
                this.size -= dist.GetSize(space);
            }
        }
        /// <summary>
        /// Rescales dist into this power first, then clamps at zero in the same way.
        /// </summary>
        public virtual void SubDist(float dist, int distSpace) {
            if (UnityEngine.Mathf.Approximately(dist, 0)) return;
            if (this.space != distSpace)
                dist = Metrics.ConvertSize(dist, distSpace, this.space);
            if (dist > this.size) {
                this.size = 0;
                return;
            } else {
                this.size -= dist;
            }
        }
        /// <summary>
        /// This static form works on a ref pair. distFromSpace is never changed, and the result is
        /// clamped to zero when distSub is larger.
        /// </summary>
        public static void SubDist(ref float distFrom, ref int distFromSpace, float distSub, int distSubSpace) {
            if (UnityEngine.Mathf.Approximately(distSub, 0)) return;
            if (distSubSpace != distFromSpace)
                distSub = Metrics.ConvertSize(distSub, distSubSpace, distFromSpace);
            if (distSub > distFrom) {
                distFrom = 0;
                return;
            } else {
                distFrom -= distSub;
            }
        }


        /// <summary>
        /// A percent of exactly 0 or 1 copies an endpoint. Other values round the interpolated
        /// power to an int and interpolate both mantissas taken in that power, with Mathf.Lerp
        /// clamping percent to [0,1]. For example, from 1@0 to 1@2 at 0.5 gives space 1 and
        /// Lerp(0.1, 10, 0.5) = 5.05, which is 50.5, linear in value and not in log10.
        /// </summary>
        public virtual void Lerp(Metrics from, Metrics to, float percent) {
            if (percent == 1) {
                this.CopyFrom(to);
                return;
            }
            if (percent == 0) {
                this.CopyFrom(from);
                return;
            }
            int spaceTo = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Lerp(from.space, to.space, percent));
            this.size = UnityEngine.Mathf.Lerp(from.GetSize(spaceTo), to.GetSize(spaceTo), percent);
            this.space = spaceTo;
        }

        /// <summary>
        /// Moves the power so the mantissa lands in [1,10). For example, 2500@0 becomes 2.5@3 and
        /// 0.05@0 becomes 5@-2. Zero or negative sizes reset to 0@0.
        /// </summary>
        public virtual void NormalizeSpace() {
            if (this.size <= 0) { this.size = 0; this.space = 0; return; }
            if (this.size < 1 || this.size >= 10)
                this.ConvertSpace(this.space + Log10ToInt(this.size));
        }
        /// <summary>
        /// Applies the same normalization to a ref float pair.
        /// </summary>
        public static void NormalizeSpace(ref float size, ref int space) {
            if (size <= 0) { size = 0; space = 0; return; }
            if (size < 1 || size >= 10)
                ConvertSpace(ref size, ref space, space + Log10ToInt(size));
        }
        /// <summary>
        /// Applies the same normalization to a double pair, using the double overloads of
        /// Log10ToInt and ConvertSpace.
        /// </summary>
        public static void NormalizeSpace(ref double size, ref int space) {
            if (size <= 0) { size = 0; space = 0; return; }
            if (size < 1 || size >= 10)
                ConvertSpace(ref size, ref space, space + Log10ToInt(size));
        }
        /// <summary>
        /// Picks the power from the vector's length and divides every component by the same factor,
        /// so the direction is kept and the length lands in [1,10). A near-zero length resets to
        /// the zero vector at power 0.
        /// </summary>
        public static void NormalizeSpace(ref UnityEngine.Vector3 vector, ref int space) {
            float size = vector.magnitude;
            if (UnityEngine.Mathf.Approximately(size, 0)) { vector = UnityEngine.Vector3.zero; space = 0; return; }
            int spaceFinal = Metrics.GetNormalizedSpace(size, space);
                vector = vector / UnityEngine.Mathf.Pow(10, (spaceFinal - space));
                space = spaceFinal;
        }
        /// <summary>
        /// Widens the [1,10) band to [10^logSpace, 10^(logSpace+1)). For example, logSpace 2 with
        /// 2500@0 gives space 0 + 3 - 2 = 1, which is 250@1. A call with no argument binds to the
        /// parameterless overload, because C# prefers the candidate without optional parameters.
        /// </summary>
        public virtual void NormalizeSpace(int logSpace = 0) {
            if (this.size <= 0) { this.size = 0; this.space = 0; return; }
            if (this.size < UnityEngine.Mathf.Pow(10, logSpace) || this.size >= UnityEngine.Mathf.Pow(10, logSpace + 1))
                this.ConvertSpace(this.space + Log10ToInt(this.size) - logSpace);
        }
        /// <summary>
        /// Reports the power that normalization would give without changing this, and returns 0 for
        /// non-positive sizes.
        /// </summary>
        public virtual int GetNormalizedSpace() {
            if (this.size <= 0) return 0;
            if (this.size >= 1 && this.size < 10) return this.space;
            return (this.space + Log10ToInt(this.size));
        }
        public static int GetNormalizedSpace(float size, int space) {
            if (size <= 0) return 0;
            if (size >= 1 && size < 10) return space;
            return (space + Log10ToInt(size));
        }
        /// <summary>
        /// Returns the plain value, so 2.5@3 gives 2500.
        /// </summary>
        public float GetSizeSpaceZero() {
            return Metrics.ConvertSize(this.size, this.space, 0);
        }
        /// <summary>
        /// Returns the mantissa this value would have at power spaceTo, without changing this.
        /// </summary>
        public float GetSize(int spaceTo) {
            return Metrics.ConvertSize(this.size, this.space, spaceTo);
        }
        /// <summary>
        /// A near-zero size or equal powers only set the power, and the mantissa is left as is.
        /// </summary>
        public static void ConvertSpace(ref float size, ref int space, int spaceTo) {
            if (UnityEngine.Mathf.Approximately(size, 0) || space == spaceTo) { space = spaceTo; return; }
            size = size / UnityEngine.Mathf.Pow(10, (spaceTo - space));
            space = spaceTo;
        }
        /// <summary>
        /// The double form tests for exactly zero rather than approximately zero.
        /// </summary>
        public static void ConvertSpace(ref double size, ref int space, int spaceTo) {
            if (size == 0 || space == spaceTo) { space = spaceTo; return; }
            size = size / System.Math.Pow(10, (spaceTo - space));
            space = spaceTo;
        }
        /// <summary>
        /// Gives the same result as GetSize on the given instance.
        /// </summary>
        public static float ConvertSize(Metrics size, int spaceTo) {
            if (UnityEngine.Mathf.Approximately(size.size, 0) || size.space == spaceTo) return size.size;
            return (size.size / UnityEngine.Mathf.Pow(10, (spaceTo - size.space)));
        }
        public static float ConvertSize(float size, int space, int spaceTo) {
            if (UnityEngine.Mathf.Approximately(size, 0) || space == spaceTo) return size;
            return (size / UnityEngine.Mathf.Pow(10, (spaceTo - space)));
        }
        /// <summary>
        /// Returns log10 of the full value, so 2.5@3 gives 3 + 0.398 = 3.398. The size must be
        /// positive for a finite result.
        /// </summary>
        public float GetLogSize() {
            return this.space + UnityEngine.Mathf.Log10(this.size);
        }
        /// <summary>
        /// Splits the log into integer and fraction by truncating toward zero, so 3.398 gives
        /// 2.5@3. A negative input such as -1.5 gives space -1 and size 10^-0.5 ≈ 0.316, a mantissa
        /// below 1.
        /// </summary>
        public void SetLogSize(float logSize) {
            this.space = (int)logSize;
            this.size = UnityEngine.Mathf.Pow(10, logSize - this.space);
        }
        public static float GetLogSize(float size, int space) {
            return space + UnityEngine.Mathf.Log10(size);
        }
        /// <summary>
        /// Adding logSize multiplies the value by 10^logSize, and SetLogSize splits the result
        /// again.
        /// </summary>
        public void AddLogSize(float logSize) {
            this.SetLogSize(this.GetLogSize() + logSize);
        }
        /// <summary>
        /// Computes log10(dist2 / dist1) with both mantissas taken in the larger operand's power.
        /// For example, dist1 = 10@0 and dist2 = 1@3 give sizes 0.01 and 1, so the result is 0 -
        /// (-2) = 2.
        /// </summary>
        public static float GetDeltaLogSize(Metrics dist1, Metrics dist2) {
            int spaceFinal = (dist1 > dist2) ? dist1.space : dist2.space;
            return UnityEngine.Mathf.Log10(dist2.GetSize(spaceFinal)) - UnityEngine.Mathf.Log10(dist1.GetSize(spaceFinal));
        }
        /// <summary>
        /// Scales dist0 by 10^addLogSize and returns the difference from dist0 as a mantissa in the
        /// higher of the two powers. For example, 5@0 with addLogSize 1 gives 5@1, delta space 1
        /// and delta 5 - 0.5 = 4.5, which is 45.
        /// </summary>
        public static void GetDeltaSizeFromAddingLogSize(Metrics dist0, float addLogSize, out float deltaSize, out int deltaSizeSpace) {
            float size;
            int space;
            Metrics.SetLogSize(dist0.GetLogSize() + addLogSize, out size, out space);
            deltaSizeSpace = (dist0.space > space) ? dist0.space : space;
            deltaSize = Metrics.ConvertSize(size, space, deltaSizeSpace) - dist0.GetSize(deltaSizeSpace);
        }
        /// <summary>
        /// Inverts the method above by returning log10((dist0 + delta) / dist0), summed in the
        /// higher power. For example, 5@0 with delta 4.5@1 gives log10(50) - log10(5) = 1.
        /// </summary>
        public static float GetLogSizeFromDeltaSize(Metrics dist0, float deltaSize, int deltaSizeSpace) {
            int spaceFinal = (dist0.space > deltaSizeSpace) ? dist0.space : deltaSizeSpace;
            return Metrics.GetLogSize(dist0.GetSize(spaceFinal) + Metrics.ConvertSize(deltaSize, deltaSizeSpace, spaceFinal), spaceFinal) - dist0.GetLogSize();
        }
        /// <summary>
        /// Places act between zero and full on a log scale shifted by base: (log(act+base) -
        /// log(base)) / (log(full+base) - log(base)). For example, act 9, full 99 and base 1 give
        /// (1 - 0) / (2 - 0) = 0.5. An act of 0 gives 0, because AddDist then returns base alone.
        /// </summary>
        public static float GetLogSizePercent(float distActSize, int distActSpace, float distFullSize, int distFullSpace, float distBaseSize, int distBaseSpace) {
            float distAct1Size;
            int distAct1Space;
            Metrics.AddDist(distActSize, distActSpace, distBaseSize, distBaseSpace, out distAct1Size, out distAct1Space);
            float distFull1Size;
            int distFull1Space;
            Metrics.AddDist(distFullSize, distFullSpace, distBaseSize, distBaseSpace, out distFull1Size, out distFull1Space);
            float distAct1Log = Metrics.GetLogSize(distAct1Size, distAct1Space);
            float distFull1Log = Metrics.GetLogSize(distFull1Size, distFull1Space);
            float distBaseLog = Metrics.GetLogSize(distBaseSize, distBaseSpace);
            return (distAct1Log - distBaseLog) / (distFull1Log - distBaseLog);
        }
        public static float GetLogSizePercent(Metrics distAct, Metrics distFull, Metrics distBase) {
            return Metrics.GetLogSizePercent(distAct.size, distAct.space, distFull.size, distFull.space, distBase.size, distBase.space);
        }
        /// <summary>
        /// Takes the numerator already in log form, log(act+base) - log(base), and divides it by
        /// the same denominator as above.
        /// </summary>
        public static float GetLogSizePercent(float logDistAct, Metrics distFull, Metrics distBase) {
            float distFull1Size;
            int distFull1Space;
            Metrics.AddDist(distFull.size, distFull.space, distBase.size, distBase.space, out distFull1Size, out distFull1Space);
            float distFull1Log = Metrics.GetLogSize(distFull1Size, distFull1Space);
            float distBaseLog = distBase.GetLogSize();
            return (logDistAct) / (distFull1Log - distBaseLog);
        }
        /// <summary>
        /// Inverts GetLogSizePercent: it interpolates in log10 between base and to+base, converts
        /// back, and subtracts base. For example, percent 0.5, to 99 and base 1 give log 1, which
        /// is 1@1, and subtracting base as 0.1@1 leaves 0.9@1, which is 9.
        /// </summary>
        public static void SetLogSizePercent(float percent, Metrics distTo, Metrics distBase, out float distActSize, out int distActSpace) {
            float distTo1Size;
            int distTo1Space;
            Metrics.AddDist(distTo.size, distTo.space, distBase.size, distBase.space, out distTo1Size, out distTo1Space);
            float distTo1Log = Metrics.GetLogSize(distTo1Size, distTo1Space);
            float distBaseLog = distBase.GetLogSize();
            Metrics.SetLogSize(distBaseLog + percent * (distTo1Log - distBaseLog), out distActSize, out distActSpace);
            Metrics.SubDist(ref distActSize, ref distActSpace, distBase.size, distBase.space);
        }
        /// <summary>
        /// Splits the log with the same truncation as the instance SetLogSize.
        /// </summary>
        public static void SetLogSize(float logSize, out float size, out int space) {
            space = (int)logSize;
            size = UnityEngine.Mathf.Pow(10, logSize - space);
        }
        /// <summary>
        /// Returns floor(log10(v)) by stepping a power of ten from 1. For example, 2500 steps
        /// through 10, 100 and 1000 and stops at 10000, giving 3, while 0.05 steps to 0.1 and then
        /// 0.01, giving -2. Negative, near-zero, NaN or infinite input logs an error and returns 0.
        /// </summary>
        public static int Log10ToInt(float v) {
            if (v < 0 ||
                UnityEngine.Mathf.Approximately(v, 0) ||
                System.Single.IsNaN(v) ||
                System.Single.IsInfinity(v)) { UnityEngine.Debug.LogError("Log10ToInt: wrong value[" + v + "]"); return 0; }
            float n = 1;
            int p = 0;
            if (n == v) return p;
            if (n < v) {
                do {
                    n *= 10;
                    if (n > v) break;
                    ++p;
                } while (true);
            } else {
                do {
                    n /= 10;
                    --p;
                } while (n > v);
            }
            return p;
        }
        /// <summary>
        /// The double version rejects only exact zero, not values near zero.
        /// </summary>
        public static int Log10ToInt(double v) {
            if (v < 0 ||
                v == 0 ||
                System.Double.IsNaN(v) ||
                System.Double.IsInfinity(v)) { UnityEngine.Debug.LogError("Log10ToInt: wrong value[" + v + "]"); return 0; }
            double n = 1;
            int p = 0;
            if (n == v) return p;
            if (n < v) {
                do {
                    n *= 10;
                    if (n > v) break;
                    ++p;
                } while (true);
            } else {
                do {
                    n /= 10;
                    --p;
                } while (n > v);
            }
            return p;
        }
        /// <summary>
        /// Counts the decades between two values as the absolute difference of their normalized
        /// powers, so 2500 (power 3) and 0.05 (power -2) give 5. A non-positive, NaN or infinite
        /// size on either side logs an error and returns 0.
        /// </summary>
        public static int LogDist(Metrics dist1, Metrics dist2) {
            if (dist1.size < 0 || UnityEngine.Mathf.Approximately(dist1.size, 0) || System.Single.IsNaN(dist1.size) || System.Single.IsInfinity(dist1.size)) { UnityEngine.Debug.LogError("LogDist: wrong size of dist1[" + dist1.size + "]"); return 0; }
            if (dist2.size < 0 || UnityEngine.Mathf.Approximately(dist2.size, 0) || System.Single.IsNaN(dist2.size) || System.Single.IsInfinity(dist2.size)) { UnityEngine.Debug.LogError("LogDist: wrong size of dist2[" + dist2.size + "]"); return 0; }
            return System.Math.Abs(dist1.GetNormalizedSpace() - dist2.GetNormalizedSpace());
        }



        /// <summary>
        /// The constructor stores the value at power zero, and GetSize returns the plain value.
        /// </summary>
        public class Acceleration : Metrics {
            public Acceleration(float __size) : base(__size) {}
            public float GetSize() { return this.GetSizeSpaceZero(); } // m/s2
        }
        public class Temperature : Metrics {
            public enum MType { Celsius, Kelvin, Fahrenheit }
            public MType type;
            public Temperature(float __size, MType __type) : base(__size) {
                this.type = __type;
            }
            
            public static float ConvertCelsiusToFahrenheit(float celsius) { return celsius * 1.8f + 32; }
            public static float ConvertFahrenheitToCelsius(float fahrenheit) { return (fahrenheit - 32) / 1.8f; }
            public static float ConvertCelsiusToKelvin(float celsius) { return celsius + 273.15f; }
            public static float ConvertKelvinToCelsius(float kelvin) { return kelvin - 273.15f; }
            public static float ConvertFahrenheitToKelvin(float fahrenheit) { return ConvertCelsiusToKelvin(ConvertFahrenheitToCelsius(fahrenheit)); }
            public static float ConvertKelvinToFahrenheit(float kelvin) { return ConvertCelsiusToFahrenheit(ConvertKelvinToCelsius(kelvin)); }
            /// <summary>
            /// Converts the plain value from the stored scale to the requested one, and the same
            /// scale returns it unchanged. For example, 100 Celsius in Fahrenheit is 100 * 1.8 + 32
            /// = 212, and Kelvin to Fahrenheit passes through Celsius. An enum value outside the
            /// three named ones falls through to the unconverted size.
            /// </summary>
            public float GetSize(MType _type) {
                float size = this.GetSizeSpaceZero();
                if (this.type == _type) return size;
                switch (this.type) {
                    case MType.Celsius:
                        switch (_type) {
                            case MType.Kelvin: return ConvertCelsiusToKelvin(size);
                            case MType.Fahrenheit: return ConvertCelsiusToFahrenheit(size);
                        }
                        break;
                    case MType.Kelvin:
                        switch (_type) {
                            case MType.Celsius: return ConvertKelvinToCelsius(size);
                            case MType.Fahrenheit: return ConvertKelvinToFahrenheit(size);
                        }
                        break;
                    case MType.Fahrenheit:
                        switch (_type) {
                            case MType.Celsius: return ConvertFahrenheitToCelsius(size);
                            case MType.Kelvin: return ConvertFahrenheitToKelvin(size);
                        }
                        break;
                }
                return size;
            }
        }
        public class Time : Metrics {
            public enum MType { Seconds, Minutes, Hours, Days, Years }
            public MType type;
            /// <summary>
            /// Unlike Acceleration and Temperature, Time accepts a nonzero power, and the getters
            /// convert to power zero first.
            /// </summary>
            public Time(float __size, MType __type, int __space = 0) : base(__size, __space) {
                this.type = __type;
            }
            /// <summary>
            /// Multiplies the plain value by seconds per unit: 1 day gives 86400, and a year counts
            /// 365.2422 days.
            /// </summary>
            public float GetSeconds() {
                float size = this.GetSizeSpaceZero();
                switch (this.type) {
                    case MType.Seconds: return size;
                    case MType.Minutes: return size * 60;
                    case MType.Hours: return size * 60 * 60;
                    case MType.Days: return size * 60 * 60 * 24;
                    case MType.Years: return size * 60 * 60 * 24 * 365.2422f;
                }
                return size;
            }
            /// <summary>
            /// The same unit returns the plain value directly. Other units go through seconds and
            /// divide by the target's seconds per unit, with 31556925 used for a year. For example,
            /// 2 hours in minutes is 7200 / 60 = 120.
            /// </summary>
            public float GetSize(MType _type) {
                if (this.type == _type) return this.GetSizeSpaceZero();
                float size = this.GetSeconds();
                switch (_type) {
                    case MType.Seconds: return size;
                    case MType.Minutes: return size / 60;
                    case MType.Hours: return size / 3600;
                    case MType.Days: return size / 86400;
                    case MType.Years: return size / 31556925.0f;
                }
                return size;
            }
        }
        /// <summary>
        /// Only forwards size and power to the base class.
        /// </summary>
        public class Weight : Metrics {
            public Weight(float __size, int __space) : base(__size, __space) {}
        }
    }
}
