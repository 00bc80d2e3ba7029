using System;

namespace DrariFen
{
    // An ActionValue whose new values pass checkAvailable (when set) first: an unavailable value is refused, the old one kept.
    [System.Serializable]
    public class ActionValue_CheckAvailable<T> : ActionValue<T>
    {
        public Func<T, bool> checkAvailable;

        public ActionValue_CheckAvailable(T v) : base(v)
        {
        }

        public override T v
        {
            get
            {
                return _v;
            }
            set
            {
                if (checkAvailable != null && !checkAvailable(value)) return;
                base.v = value;
            }
        }
    }
}
