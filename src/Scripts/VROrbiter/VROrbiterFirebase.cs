/*
 * Singleton that turns purchase and activation steps into named analytics events; each event
 * method ends in a debug trace written only while traceLogs is set, and UpdateAsPreloader runs the
 * one-time Init.
 */
using UnityEngine;
using com.kleberswf.lib.core;

namespace DrariFen.VROrbiter {
[Prefab("VROrbiterFirebase", true)]
public class VROrbiterFirebase : Singleton<VROrbiterFirebase> {

    private bool traceLogs = false;
    private float upgradeAttemptTime = float.NaN;
    private bool firebaseReady = false;

    private bool initDone = false;

    public void UpdateAsPreloader() {
        Init();
    }

    public void LogUpgradeAttempt() {

        upgradeAttemptTime = Time.time;
        FirebaseLogEvent("PurchaseUpgradeAttempt");
        
    }

    public void LogUpgradeSuccess() {
        // The explicit NaN check is needed because any comparison with NaN is false. A success
        // within 120 seconds of an attempt counts as a purchase: an attempt at 10 s and a success
        // at 100 s does, while a success at 200 s or with no attempt does not.
        if(float.IsNaN(upgradeAttemptTime) || Time.time - upgradeAttemptTime > 120.0f) {
            FirebaseLogEvent("UpgradeSuccessWithoutPurchase");
        } else {
            FirebaseLogEvent("PurchaseUpgradeSuccess");
        }
    }

    public void LogActivationAttempt() {
        FirebaseLogEvent("ActivationAttempt");
    }


    public void LogActivationSuccess() {
        FirebaseLogEvent("ActivationSuccess");
    }

    private void FirebaseLogEvent(string name) {
        if(traceLogs) {
            Debug.Log("____FirebaseAnalytics.LogEvent(name[" + name + "])");
        }
    }

    private void FirebaseLogEvent(string name, string parameterName, string parameterValue) {
        if(traceLogs) {
            Debug.Log("____FirebaseAnalytics.LogEvent(name[" + name + "], parameterName[" + parameterName + "], parameterValue[" + parameterValue + "])");
        }
    }

    private void Init() {

        if(initDone) {
            return;
        }
        initDone = true;

    }


}
} //namespace
