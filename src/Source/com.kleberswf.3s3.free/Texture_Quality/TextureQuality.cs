/*
 * A singleton that picks a texture quality tier and its texture resolution, and stores the tier
 * and an auto flag in PlayerPrefs. Init runs once. It reads the auto flag (default true) and
 * derives the tier from the Unity quality level, using the saved tier only when auto is off. It
 * lowers Max to Mid when IsTypeMaxAllowed says no. It then subscribes so that any change to auto
 * or type recomputes the resolution and saves the changed value. While auto is on, each recompute
 * takes the tier from the quality level again.
 */
using I2.Loc;
using System;
using UnityEngine;
using DrariFen.SSS3;
using DrariFen;

[com.kleberswf.lib.core.Prefab("TextureQuality", true)]
public class TextureQuality : com.kleberswf.lib.core.Singleton<TextureQuality>
{
    public enum Type
    {
        Max = 0,
        Mid = 1,
        Min = 2,
    }

    public const string PlayerPrefsKey_Type = "TextureQualtyType";
    public const string PlayerPrefsKey_Auto = "TextureQualtyAuto";

    public ActionValue<bool> auto = new ActionValue<bool>(true);
    /// <summary>
    /// Starts as Min until Init assigns the derived or saved tier.
    /// </summary>
    public ActionValue_CheckAvailable<Type> type = new ActionValue_CheckAvailable<Type>(Type.Min);
    public ActionValue<int> resolution = new ActionValue<int>(-1);

    /// <summary>
    /// Indexed by the enum's integer value: Max→1024, Mid→256, Min→128. The enum order and this
    /// array must stay aligned.
    /// </summary>
    public static int[] Resolutions = new int[] { 1024, 256, 128 };

    private bool initDone;

    //---------------------------------
    // Unity Methods
    //---------------------------------

    private void Awake()
    {
        Init();
    }


    //---------------------------------
    // Public Methods
    //---------------------------------

    public void Init()
    {
        if (initDone)
            return;
        initDone = true;

        bool _auto = true;
        // Only an explicitly saved 0 turns auto off; a missing key leaves it on.
        if (PlayerPrefs.HasKey(PlayerPrefsKey_Auto) && PlayerPrefs.GetInt(PlayerPrefsKey_Auto) == 0)
            _auto = false;

        Type _type = GetTypeFromCurrentLevel();

        if(!_auto && PlayerPrefs.HasKey(PlayerPrefsKey_Type))
            _type = (Type)PlayerPrefs.GetInt(PlayerPrefsKey_Type);

        if (_type == Type.Max && !IsTypeMaxAllowed())
            _type = Type.Mid;

        this.auto.v = _auto;
        this.type.v = _type;
        this.resolution.v = GetTypeResolution(this.type.v);

        // The handlers are attached after the first assignments, so those assignments neither save
        // to PlayerPrefs nor recompute through these handlers.
        this.auto.change += UpdateTypeAndResolution;
        this.type.change += UpdateTypeAndResolution;

        this.auto.change += SaveAuto;
        this.type.change += SaveType;

        UpdateTypeAndResolution();
    }


    private void SaveType()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey_Type, (int)type.v);
    }
    private void SaveAuto()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey_Auto, auto.v ? 1 : 0);
    }

    public void UpdateTypeAndResolution()
    {
        if (auto.v)
        {
            type.v = GetTypeFromCurrentLevel();
        }
        resolution.v = GetTypeResolution(type.v);
    }

    Type GetTypeFromCurrentLevel()
    {
        int _lvl = QualitySettings.GetQualityLevel();
        // Quality levels 0 and 1 give Mid, anything higher gives Max. The level-based choice never
        // yields Min.
        if (_lvl <= 1)
            return Type.Mid;
        return Type.Max;
    }

    public void SetTypeInt(int _type)
    {
        // Maps 0, 1 and 2 to the matching tier. Any other value leaves type unchanged.
        switch (_type)
        {
            case 0: type.v = Type.Max; return;
            case 1: type.v = Type.Mid; return;
            case 2: type.v = Type.Min; return;
        }
    }

    //---------------------------------
    // Static Methods
    //---------------------------------

    public static int GetTypeResolution(Type _type) { return Resolutions[(int)_type]; }




    //---------------------------------
    // Private Methods
    //---------------------------------

    private bool IsTypeMaxAllowed()
    {
        // Which check decides Max depends on the active project; projects without a case always
        // allow Max.
        switch (com.kleberswf.lib.core.Singleton<ProjectSwitcher>.Instance.project)
        {
            case ProjectSwitcher.Project.SSS3:
                {
                    return SSS3Engine.CheckUnlockedQuality();
                }
            case ProjectSwitcher.Project.VR:
                {
                    return com.kleberswf.lib.core.Singleton<UnlockMobileVR>.Instance.status.unlocked;
                }
            default:
                return true;
        }
    }
}
