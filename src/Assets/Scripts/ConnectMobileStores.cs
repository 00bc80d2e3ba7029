/*
 * Receives Unity IAP store events and turns them into the app's own entitlement callbacks for
 * whichever project ProjectSwitcher selects. When the store initializes, the controller and
 * extensions are kept in static fields. Existing receipts are then searched for store-specific
 * product ids, and earlier purchases are granted again through onPurchaseComplete and, for SSS3,
 * onGoogleNBO. New purchases arrive in ProcessPurchase, which matches the generic product id for
 * the active project; failures go to onPurchaseFailed. Price lookup and restore only work after
 * initialization has filled the static fields.
 */
using com.kleberswf.lib.core;
using DrariFen;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class ConnectMobileStores : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every instance shares the controller from the last OnInitialized; IsInitialized
    /// checks both fields.
    /// </summary>
    public static IStoreController m_StoreController;
    public static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Generic product ids: ProcessPurchase matches them against definition.id, and they are what
    /// onPurchaseComplete receives.
    /// </summary>
    public const string HQ_TEXTURES_NO_ADS = "hq_textures_no_ads";
    public const string NBO_REGISTRATION = "nbo_registration";

    public const string VR_UNLOCK = "additional_space_views";

    public const string VRORBITER_UNLOCK = "hq_textures";

    /// <summary>
    /// Store-specific ids, searched for as substrings of receipt text in OnInitialized rather than
    /// compared with product ids.
    /// </summary>
    private const string HQ_TEXTURES_NO_ADS_APPLE_APPSTORE = "com.eu.velnenix.PrileVio.HqTextures_NoAds_AppleStore";
    private const string HQ_TEXTURES_NO_ADS_GOOGLE_PLAY = "com.eu.velnenix.prilevio.hq_textures_no_ads_googleplay";
    private const string NBO_REGISTRATION_GOOGLE_PLAY = "com.eu.velnenix.prilevio.nbo_registration";

    private const string VR_UNLOCK_APPSTORE = "com.eu.velnenix.solarvr.vr_unlock_applestore";
    private const string VR_UNLOCK_GOOGLE_PLAY = "com.eu.velnenix.solarvr.vr_unlock_googleplay";

    private const string VRORBITER_UNLOCK_APPSTORE = "com.eu.velnenix.solarvr.vrorbiter_unlock_applestore";
    private const string VRORBITER_UNLOCK_GOOGLE_PLAY = "com.eu.velnenix.solarvr.vrorbiter_unlock_googleplay";

    /// <summary>
    /// Receives the generic id of a granted purchase, whether it is new or was found in a receipt
    /// at start-up.
    /// </summary>
    public Action<string> onPurchaseComplete;
    public Action<string, PurchaseFailureReason> onPurchaseFailed;

    public Action<GoogleNBOCheckResult> onGoogleNBO;

    /// <summary>
    /// Returns the store's localized price once initialized, and an empty string before that.
    /// </summary>
    public string GetPriceString(string productId)
    {
        if (IsInitialized)
        {
            return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
        }
        else
        {
            return string.Empty;
        }
    }

    public void InitializePurchasing()
    {
    }

    public bool IsInitialized
    {
        get
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
    }

    public void BuyProductID(string productId)
    {
    }

    /// <summary>
    /// Restore runs through the Apple extension on iPhone, macOS and in the editor; elsewhere it
    /// only logs. The result is true whenever the store is initialized, including on the
    /// unsupported-platform branch.
    /// </summary>
    public bool RestorePurchases()
    {
        if (!IsInitialized)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            return false;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer || Application.isEditor)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }

        return true;
    }


    /// <summary>
    /// Each project looks only for its own receipts; products of other projects are ignored.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        switch (Singleton<ProjectSwitcher>.Instance.project)
        {
            case ProjectSwitcher.Project.SSS3:
                bool hq_TexturesNoAdsReceiptFound = false;
                bool nbord_Registered = false;

                foreach (Product product in controller.products.all)
                {
                    if (!string.IsNullOrEmpty(product.receipt))
                    {
                        if (product.receipt.Contains(HQ_TEXTURES_NO_ADS_GOOGLE_PLAY) ||
                            product.receipt.Contains(HQ_TEXTURES_NO_ADS_APPLE_APPSTORE))
                        {
                            hq_TexturesNoAdsReceiptFound = true;
                        }

                        if (product.receipt.Contains(NBO_REGISTRATION_GOOGLE_PLAY))
                        {
                            nbord_Registered = true;
                        }
                        break;
                    }
                }

                if (hq_TexturesNoAdsReceiptFound)
                {
                    if (onPurchaseComplete != null)
                        onPurchaseComplete(HQ_TEXTURES_NO_ADS);
                }

                // For SSS3, the registration result is reported on each successful initialization
                // as Registered or NotRegistered, so a listener gets an answer even without a
                // receipt.
                if (onGoogleNBO != null)
                {
                    onGoogleNBO(nbord_Registered ? GoogleNBOCheckResult.Registered : GoogleNBOCheckResult.NotRegistered);
                }

                break;

            case ProjectSwitcher.Project.VR:
                bool vrUnlockReceiptFound = false;

                foreach (Product product in controller.products.all)
                {
                    if (!string.IsNullOrEmpty(product.receipt))
                    {
                        if (product.receipt.Contains(VR_UNLOCK_GOOGLE_PLAY) ||
                            product.receipt.Contains(VR_UNLOCK_APPSTORE))
                        {
                            vrUnlockReceiptFound = true;
                        }
                        break;
                    }
                }

                if (vrUnlockReceiptFound)
                {
                    if (onPurchaseComplete != null)
                        onPurchaseComplete(VR_UNLOCK);
                }

                break;

            case ProjectSwitcher.Project.VROrbiter:
                bool vrOrbiterUnlockReceiptFound = false;

                foreach (Product product in controller.products.all)
                {
                    if (!string.IsNullOrEmpty(product.receipt))
                    {
                        if (product.receipt.Contains(VRORBITER_UNLOCK_GOOGLE_PLAY) ||
                            product.receipt.Contains(VRORBITER_UNLOCK_APPSTORE))
                        {
                            vrOrbiterUnlockReceiptFound = true;
                        }
                        break;
                    }
                }

                if (vrOrbiterUnlockReceiptFound)
                {
                    if (onPurchaseComplete != null)
                        onPurchaseComplete(VRORBITER_UNLOCK);
                }

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Registration cannot be checked then, so listeners get UnableToCheck whatever the project.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        if (onGoogleNBO != null)
        {
            onGoogleNBO(GoogleNBOCheckResult.UnableToCheck);
        }
    }

    /// <summary>
    /// Matches by project and exact ordinal id, so a product of another project counts as
    /// unrecognized and is reported to onPurchaseFailed as ProductUnavailable. Every branch returns
    /// Complete, the unrecognized one included.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        ProjectSwitcher.Project project = Singleton<ProjectSwitcher>.Instance.project;
        string productId = args.purchasedProduct.definition.id;

        if (project == ProjectSwitcher.Project.SSS3 && String.Equals(productId, HQ_TEXTURES_NO_ADS, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            if (onPurchaseComplete != null)
                onPurchaseComplete(HQ_TEXTURES_NO_ADS);
        }
        else if (project == ProjectSwitcher.Project.SSS3 && String.Equals(productId, NBO_REGISTRATION, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            if (onGoogleNBO != null)
                onGoogleNBO(GoogleNBOCheckResult.Registered);
        }
        else if (project == ProjectSwitcher.Project.VR && String.Equals(productId, VR_UNLOCK, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            if (onPurchaseComplete != null)
                onPurchaseComplete(VR_UNLOCK);
        }
        else if (project == ProjectSwitcher.Project.VROrbiter && String.Equals(productId, VRORBITER_UNLOCK, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productId));

            if (onPurchaseComplete != null)
                onPurchaseComplete(VRORBITER_UNLOCK);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", productId));
            if (onPurchaseFailed != null)
                onPurchaseFailed(productId, PurchaseFailureReason.ProductUnavailable);
        }

        return PurchaseProcessingResult.Complete; // this confirms purchase, we can't become consumable...
    }


    /// <summary>
    /// Reports the store-specific id, while success callbacks get the generic id, so a listener
    /// comparing ids must handle both forms.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}"
                                 , product.definition.storeSpecificId, failureReason));
        if (onPurchaseFailed != null)
            onPurchaseFailed(product.definition.storeSpecificId, failureReason);
    }

    /// <summary>
    /// Outcome of the registration check: NotRegistered and Registered come from receipts or a
    /// purchase, and UnableToCheck comes from a failed initialization.
    /// </summary>
    public enum GoogleNBOCheckResult
    {
        NotRegistered,
        Registered,
        UnableToCheck
    }
}
