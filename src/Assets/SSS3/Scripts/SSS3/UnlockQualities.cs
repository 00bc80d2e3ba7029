using System;
using UnityEngine;

// The product status of the higher qualities (SSS3Engine.CheckUnlockedQuality): locked until a purchase writes its status file.
[com.kleberswf.lib.core.Prefab("UnlockQualities", true)]
public class UnlockQualities : UnlockMobileGeneric<UnlockQualities, UnlockQualities.UnlockQualitiesStatus> {
    [Serializable]
    public class UnlockQualitiesStatus : GenericStatus {
        public bool unlocked;
    }

    public override int GetVersion() {
        return 0;
    }

    public override string GetFilePath() {
        return Application.persistentDataPath + "/qu.dat";
    }
}
