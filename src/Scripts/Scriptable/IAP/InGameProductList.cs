/*
 * A product list subclass that keeps the base purchase flow and logs on destroy how many
 * subscribers each purchase callback still has.
 */
using UnityEngine;
using TMPro;
using SolmeRix;
using SolmeRixIAPLib;
using UnityEngine.Networking;
using I2.ThirdParty.Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using I2.Loc;

namespace SolmeRix
{
    [CreateAssetMenu(fileName = "IAPProductsList", menuName = "ScriptableObjects/IAP/IAPProductsList", order = 3)]
    public class InGameProductList : IAPProductsList
    {
        void OnDestroy()
        {
            Destroy();
        }

        /// <summary>
        /// This hides the base Init instead of overriding it, so a call through this type does
        /// nothing, while a call through an IAPProductsList reference still runs the base
        /// subscription.
        /// </summary>
        public void Init()
        {
        }

        protected override void Destroy()
        {
            base.Destroy();

            // The null check is needed because a delegate with no subscribers is null, and
            // GetInvocationList would throw on it.
            if (OnPurchaseInitiated != null)
                Debug.Log($"Init::InGameProductList: ({name}) - OnPurchaseInitiated count: {OnPurchaseInitiated.GetInvocationList().Length}");

            if (OnPurchaseCompleted != null)
                Debug.Log($"Init::InGameProductList: ({name})  - OnPurchaseCompleted count: {OnPurchaseCompleted.GetInvocationList().Length}");

            if (OnPurchaseFailed != null)
                Debug.Log($"Init::InGameProductList: ({name})  - OnPurchaseFailed count: {OnPurchaseFailed.GetInvocationList().Length}");
        }
    }
}
