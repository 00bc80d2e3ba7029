/*
 * A VR unlock singleton whose persisted status adds an unlocked flag, which TextureQuality checks
 * before allowing Max, and an alphaVersion flag.
 */
using System;
using UnityEngine;
using DrariFen;
using UnityEngine.UI;
using I2.Loc;
using System.Runtime.Serialization.Formatters.Binary;

[com.kleberswf.lib.core.Prefab("UnlockMobileVR", true)]
[RequireComponent(typeof(ConnectMobileStores))]
public class UnlockMobileVR : UnlockMobileGeneric<UnlockMobileVR, UnlockMobileVR.UnlockMobileStatus>
{
    [Serializable]
    public class UnlockMobileStatus : GenericStatus
    {
        public bool unlocked;
        public bool alphaVersion;
    }
}
