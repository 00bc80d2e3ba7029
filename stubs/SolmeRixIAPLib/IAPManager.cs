// Stand-in for SolmeRixIAPLib, the in-app purchase library over the platform stores: no store is reached and nothing
// is ever paid. A purchase that is started fails on the next frame ("purchasing unavailable"); no purchase completes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolmeRixIAPLib
{
	/// <summary>
	/// Init creates one IAPManager or OneTimePurchaseManager on a GameObject kept across scenes.
	/// Buy and InitiatePurchase only queue the request, and that manager's next Update fails it. A
	/// given onFailed callback replaces the OnTransactionFailed event. OnPurchaseInitiated fires at
	/// once.
	/// </summary>
	public interface IPurchaseRequest
	{
		string PurchaseSKU { get; }
	}

	[Serializable]
	public class IAPProduct : IPurchaseRequest
	{
		public string purchaseSKU;

		public string PurchaseSKU { get { return purchaseSKU; } }
	}

	public class ProductPurchaseRequest : IPurchaseRequest
	{
		public string PurchaseSKU { get; set; }
	}

	// the store's answer of a completed purchase
	public class PurchaseResult
	{
		public string TransactionID;
		public string OriginalJson;
	}

	public class PayoutDefinition
	{
	}

	// a purchase receipt, kept as its JSON
	public class ValidationInfo
	{
		public string json;

		public void InitializeObject(string _json)
		{
			json = _json;
		}
	}

	public class IAPManager : MonoBehaviour
	{
		public const string Unavailable = "purchasing unavailable";

		static IAPManager instance;

		public event Action<string, float> OnCheckout;
		public event Action<PurchaseResult> OnTransactionComplete;
		public event Action<string, PayoutDefinition> OnTransactionFailed;

		readonly List<Action> pending = new List<Action>();

		public static IAPManager Init()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("IAPManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<IAPManager>();
			}
			return instance;
		}

		public static void Buy(string sku, Action<PurchaseResult> onComplete, Action<string, PayoutDefinition> onFailed, string payload)
		{
			IAPManager manager = Init();
			manager.pending.Add(() =>
			{
				if (onFailed != null) onFailed(Unavailable, null);
				else if (manager.OnTransactionFailed != null) manager.OnTransactionFailed(Unavailable, null);
			});
		}

		// nothing is ever bought here, so there is no transaction to finish
		public static void CompletePurchase(string transactionID)
		{
		}

		void Update()
		{
			if (pending.Count == 0) return;
			Action[] calls = pending.ToArray();
			pending.Clear();
			foreach (Action call in calls) call();
		}
	}

	public class OneTimePurchaseManager : MonoBehaviour
	{
		public static OneTimePurchaseManager Instance { get; private set; }

		public event Action<IPurchaseRequest> OnPurchaseInitiated;
		public event Action<IPurchaseRequest, string, string, ValidationInfo> OnPurchaseCompleted;
		public event Action<IPurchaseRequest, string> OnPurchaseFailed;

		readonly List<IPurchaseRequest> pending = new List<IPurchaseRequest>();

		public static OneTimePurchaseManager Init()
		{
			if (Instance == null)
			{
				GameObject go = new GameObject("OneTimePurchaseManager");
				DontDestroyOnLoad(go);
				Instance = go.AddComponent<OneTimePurchaseManager>();
			}
			return Instance;
		}

		public void InitiatePurchase(string productID, IPurchaseRequest request)
		{
			if (OnPurchaseInitiated != null) OnPurchaseInitiated(request);
			pending.Add(request);
		}

		void Update()
		{
			if (pending.Count == 0) return;
			IPurchaseRequest[] requests = pending.ToArray();
			pending.Clear();
			foreach (IPurchaseRequest request in requests)
			{
				if (OnPurchaseFailed != null) OnPurchaseFailed(request, IAPManager.Unavailable);
			}
		}
	}
}
