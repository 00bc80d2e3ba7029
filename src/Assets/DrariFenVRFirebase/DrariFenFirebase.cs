/*
 * Records upgrade and activation milestones as named analytics events. FirebaseLogEvent only
 * prints a trace line to the Unity log when traceLogs is set. LogUpgradeAttempt stamps the time,
 * and LogUpgradeSuccess uses that stamp to pick the event name depending on whether an attempt
 * came shortly before.
 */
using com.kleberswf.lib.core;
using UnityEngine;

namespace DrariFen.VR
{
    [Prefab("SolarVRFirebase", true)]
    public class SolarVRFirebase : Singleton<SolarVRFirebase>
    {
        private bool traceLogs = false;
        
        private bool firebaseReady = false;
        private bool initDone;

        
        /// <summary>
        /// NaN means no upgrade attempt has been logged yet, and LogUpgradeSuccess treats that as a
        /// success without purchase.
        /// </summary>
        float upgradeAttemptTime = float.NaN;
        
        
        public void UpdateAsPreloader()
        {
            Init();
        }

        public void LogUpgradeAttempt()
        {
            upgradeAttemptTime = Time.time;
            FirebaseLogEvent("PurchaseUpgradeAttempt");
        }
        public void LogUpgradeSuccess()
        {
            // Example: an attempt at 100 s and a success at 190 s give 90 s, inside the 120 s
            // window, so PurchaseUpgradeSuccess is logged; a success at 250 s gives 150 s and logs
            // UpgradeSuccessWithoutPurchase.
            if(float.IsNaN(upgradeAttemptTime) || (Time.time - upgradeAttemptTime > 2 * 60))
            {
                FirebaseLogEvent("UpgradeSuccessWithoutPurchase");
            } else
            {
                FirebaseLogEvent("PurchaseUpgradeSuccess");
            }
        }

        public void LogActivationAttempt()
        {
            FirebaseLogEvent("ActivationAttempt");
        }
        public void LogActivationSuccess()
        {
            FirebaseLogEvent("ActivationSuccess");
        }


        private void FirebaseLogEvent(string name)
        {
            if(traceLogs)
            {
                Debug.Log("____FirebaseAnalytics.LogEvent(name[" + name + "])");
            }
        }
        private void FirebaseLogEvent(string name, string parameterName, string parameterValue)
        {
            if(traceLogs)
            {
                Debug.Log("____FirebaseAnalytics.LogEvent(name[" + name + "], parameterName[" + parameterName + "], parameterValue[" + parameterValue + "])");
            }
        }
        
        private void Init()
        {
            // initDone makes every call after the first, such as repeated UpdateAsPreloader calls,
            // return at once.
            if(initDone)
            {
                return;
            }
            initDone = true;
        }
    }
}
