/*
 * A mobile store unlock singleton whose persisted status adds quality, texture and purchase flags
 * plus a long time value to the version.
 */
using System;
using UnityEngine;
using DrariFen;

[com.kleberswf.lib.core.Prefab("UnlockMobile", true)]
[RequireComponent(typeof(ConnectMobileStores))]
public class UnlockMobile : UnlockMobileGeneric<UnlockMobile, UnlockMobile.UnlockMobileStatus>
{
    [Serializable]
    public class UnlockMobileStatus : GenericStatus
    {
        public bool allowedQuality;
        public bool allowedTextures;
        public bool isBasicPurchase;
        public bool isGoogleNBO;
        public long googleNBOTime;
    }

}
