/*
 * Links a one-time purchase asset to the OneTimePurchaseManager singleton. Init adds this asset's
 * event handlers to the manager, and InitiatePurchase asks the manager to buy the product returned
 * by GetProductID.
 */
using System;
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
    [CreateAssetMenu(fileName = "OneTimePurchase", menuName = "ScriptableObjects/OneTimePurchases", order = 3)]
    public class OneTimePurchases : ScriptableObject
    {
        public GameObject prefabOfItem;

        public event Action<IPurchaseRequest> OnPurchaseInitiated;
        public event Action<IPurchaseRequest, string, string, ValidationInfo> OnPurchaseCompleted;
        public event Action<IPurchaseRequest, string> OnPurchaseFailed;

        public void Init()
        {
            OneTimePurchaseManager manager = OneTimePurchaseManager.Init();
            // Adds the handlers subscribed at this moment, so handlers added to this asset after
            // Init are not forwarded to the manager.
            manager.OnPurchaseInitiated += OnPurchaseInitiated;
            manager.OnPurchaseFailed += OnPurchaseFailed;
            manager.OnPurchaseCompleted += OnPurchaseCompleted;
        }

        public void InitiatePurchase()
        {
            OneTimePurchaseManager.Instance.InitiatePurchase(GetProductID(), new ProductPurchaseRequest());
        }

        /// <summary>
        /// Subclasses supply the product ID; the base version returns null.
        /// </summary>
        protected virtual string GetProductID()
        {
            return null;
        }
    }
}
