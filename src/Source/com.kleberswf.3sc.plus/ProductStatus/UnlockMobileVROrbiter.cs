/*
 * An unlock singleton whose persisted status holds only an unlocked flag on top of the base
 * version field.
 */
using System;
using UnityEngine;
using DrariFen;
using System.Runtime.Serialization.Formatters.Binary;

[com.kleberswf.lib.core.Prefab("UnlockMobileVR", true)]
[RequireComponent(typeof(ConnectMobileStores))]
public class UnlockMobileVROrbiter : UnlockMobileGeneric<UnlockMobileVROrbiter, UnlockMobileVROrbiter.UnlockMobileStatus>
{
    [Serializable]
    public class UnlockMobileStatus : GenericStatus
    {
        public bool unlocked;
    }
}
