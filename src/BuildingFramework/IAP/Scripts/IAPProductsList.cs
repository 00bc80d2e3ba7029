/*
 * A ScriptableObject that holds a product list and passes each purchase through IAPManager,
 * reporting progress through three public callbacks. InitiatePurchase stores the request as the
 * active one, calls IAPManager.Buy with this class's completion and failure handlers, then raises
 * OnPurchaseInitiated. A completed purchase has its raw JSON unescaped into a ValidationInfo, is
 * passed to OnPurchaseCompleted, and only then is closed with IAPManager.CompletePurchase. A
 * failure is reported against the stored active request, because the failure handler receives no
 * request of its own.
 */
using System;
using System.Collections.Generic;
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
    [Serializable]
    public class IAPProductsList : ScriptableObject
    {
        /// <summary>
        /// Holds the most recent request and is overwritten by every InitiatePurchase call, so a
        /// failure is always attributed to the latest purchase.
        /// </summary>
        private IPurchaseRequest activePurchaseRequest;
        public List<IAPProduct> products;

        public Action<IPurchaseRequest> OnPurchaseInitiated;
        public Action<PurchaseResult> OnPurchaseCompleted;
        public Action<IPurchaseRequest, string> OnPurchaseFailed;

        void OnDestroy()
        {
            Destroy();
        }

        protected virtual void Destroy()
        {
        }

        public virtual void Init()
        {
            IAPManager manager = IAPManager.Init();

            manager.OnCheckout += OnCheckoutHandler;
            manager.OnTransactionComplete += OnTransactionCompleteHandler;
            manager.OnTransactionFailed += OnTransactionFailedHandler;
        }

        public void OnCheckoutHandler(string ProductId, float FinalPrice)
        {
            Debug.Log("Dev - OnCheckoutHandler - ProductId -- > " + ProductId + " FinalPrice -- > " + FinalPrice);
        }

        void OnTransactionCompleteHandler(PurchaseResult result)
        {
            CallComplete(result);
        }

        void OnTransactionFailedHandler(string message, PayoutDefinition payoutDefinition)
        {
            CallFail(activePurchaseRequest, message);
        }

        public void InitiatePurchase(string productID)
        {
            // Finds the product by its purchaseSKU; if several products share a SKU, the first one
            // is used.
            int index = products.FindIndex(o => o.purchaseSKU == productID);
            InitiatePurchase(products[index]);
        }

        public void InitiatePurchase(IPurchaseRequest request)
        {
            // Set before Buy is called, so a failure raised during Buy still has a request to
            // report.
            activePurchaseRequest = request;

            Debug.Log("IAPProductsListfhfhgh::InitiatePurchase 1: " + request.PurchaseSKU);

            IAPManager.Buy(
                request.PurchaseSKU,
                OnTransactionCompleteHandler,
                OnTransactionFailedHandler,
                request.PurchaseSKU
            );

            // Raised after Buy returns, so a purchase that completes synchronously raises its
            // completed callback before this one.
            CallBeginPurchaseProcess(request.PurchaseSKU);
        }

        void OnApplicationQuit()
        {
        }

        private void CallBeginPurchaseProcess(string productID)
        {
            Debug.Log($"{name})::CallBeginPurchaseProcess1 ID" + productID);
            OnPurchaseInitiated?.Invoke(activePurchaseRequest);
        }

        private void CallFail(IPurchaseRequest purchaseRequest, string message)
        {
            OnPurchaseFailed?.Invoke(purchaseRequest, message);
        }

        public void CallComplete(PurchaseResult result)
        {
            ValidationInfo validationObject = new ValidationInfo();

            // Unescapes nested JSON, so {"a":"{\"b\":1}"} first becomes {"a":"{"b":1}"}, and
            // stripping the quotes around braces then gives {"a":{"b":1}}.
            validationObject.InitializeObject(result.OriginalJson.Replace("\\\"", "\"")
            .Replace("\\", string.Empty).Replace("\"{", "{")
            .Replace("}\"", "}").Replace("\n", string.Empty));

            OnPurchaseCompleted?.Invoke(result);

            // Called only after the completed callback's subscribers have run.
            IAPManager.CompletePurchase(result.TransactionID);
        }
    }
}
