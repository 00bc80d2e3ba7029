/*
 * Base behaviour for banner ads. It holds an id, a category, a randomize group and a show mode,
 * plus a UI reference passed in through Init before use. Subclasses override IsBannerValid and
 * Init, and ToString gives a readable label for the banner.
 */
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Ads {
public class BannerAdBase : MonoBehaviour
{
    public enum Type {
        SSS3Ad1 = 0,
        SSS3Ad2 = 1,
        SSS3Ad3 = 2,
        SSS3Merch = 3,
        SolarVR = 4,
        Other = 5,
    }

    public enum ShowType {
        OnQueue,
        OnlyOnDemand,
    }

    protected SSS3UIControl ui;
    public string id = "";
    public Type type = Type.Other;
    public int randomizeGroup = -1;
    public ShowType showType = ShowType.OnQueue;

    public virtual bool IsBannerValid() {
        return true;
    }

    public virtual void Init(SSS3UIControl _ui) {
        ui = _ui;
    }

    /// <summary>
    /// Returns the id when it is set; otherwise returns the Type name, for example "Other" for a
    /// banner left at its defaults.
    /// </summary>
    public override string ToString() {
        if (!string.IsNullOrEmpty(id)) {
            return id;
        }
        return type.ToString();
    }
}
}
