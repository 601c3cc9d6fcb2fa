using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Every product type pays out through the same GUI_shop.PurchaseSuccess call, so the shop decides
/// what each pid grants.
/// </summary>
public class Iap : IapBase
{
    public BasePlayerStats bps;

    protected override void SuccessSubscription(string pid)
    {
        Debug.Log("IAP    SuccessWithCode " + pid);
        InstanceFinder.Find<GUI_shop>().PurchaseSuccess(pid);
    }

    protected override void SuccessNONConsumable(string pid)                      //pay out for nonconsumable
    {
        Debug.Log("IAP     SuccessNONConsumable .. " + pid);
        InstanceFinder.Find<GUI_shop>().PurchaseSuccess(pid);
    }

    protected override void SuccessCONSUMABLE(string pid)                         //pay out for consumable
    {
        Debug.Log("IAP     SuccessConsumable .. " + pid);
        InstanceFinder.Find<GUI_shop>().PurchaseSuccess(pid);
    }

    void SaveSecurePreferences(string blah)             //not used
    {

    }

    protected override void WaitShow()                           //show waiting panel
    {                                                         //in case payout is not instantaneous
        InstanceFinder.Find<GUI_shop>().ShowWaitPanel();
    }

    protected override void WaitHide()                           //hide waiting panel
    {
        InstanceFinder.Find<GUI_shop>().HideWaitPanel();
    }
}


/// <summary>
/// The store references are static, so they outlive this component. A later instance reuses them
/// instead of initializing again.
/// </summary>
public class IapBase : MonoBehaviour, IStoreListener              //adjusted for the google play payment system
{
    private static IStoreController iStoreController;
    private static IExtensionProvider iExtensionProvider;
    private static Action<bool> no;

    ///////////////////////////////
    /// DERIVE  THESE (in part)
    protected virtual void SuccessSubscription(string pid)
    {
        Debug.Log("In your derive you must write the processing to actually pay-out for " + pid);
    }
    protected virtual void SuccessNONConsumable(string pid)
    {
        Debug.Log("In your derive you must write the processing to actually pay-out for " + pid);
    }
    protected virtual void SuccessCONSUMABLE(string pid)
    {
        Debug.Log("In your derive you must write the processing to actually give the " + pid);
    }
    protected virtual void WaitShow()
    {
        Debug.Log("In your derive you must display an 'iap waiting' panel");
    }
    protected virtual void WaitHide()
    {
        Debug.Log("In your derive you must hide the 'iap waiting' panel");
    }
    /// <summary>
    /// Every failure path ends here, so the wait panel opened by Purchase is hidden. The error is
    /// shown in the shop when it is initialized and visible, and otherwise in the start screen
    /// prompt.
    /// </summary>
    void FinalResultProblem(string problem)
    {
        Debug.Log(problem);

        WaitHide();

        if (InstanceFinder.Find<GUI_shop>().isInitialized && InstanceFinder.Find<GUI_shop>().guiActive)
        {
            InstanceFinder.Find<GUI_shop>().InitShowMessage("InAppPurchase ERROR", problem);
        }
        else
            InstanceFinder.Find<startManager>().AddMessagePrompt(problem + "\n");
    }
    ////////////////// AS  CLIENT, you can do these methods : ///

    void Start()                                //initializes payment plugin... if not already initialized.... then restores purchases
    {
        // If not initialized, Initialize !
        if (iStoreController == null)
        {
            // Initialization is asynchronous. It only completes when OnInitialized stores the
            // controller and extensions.
            InitializePurchasing();
        }

        // Returns early until OnInitialized has stored both references. Only Apple platforms do
        // any work here.
        RestorePurchases();
    }

    /// <summary>
    /// if you need to know if transactions are complete -or- if you need their prices
    /// you will need this check
    /// </summary>
    /// <returns></returns>
    public bool[] GetProductPurchaseState(string[] pidArray)
    {
        // Returns null before initialization. Otherwise entries line up with pidArray by index,
        // and ids that are unknown or have no receipt stay false.
        if (IsInitialized())
        {
            bool[] b = new bool[pidArray.Length];
            for (int i = 0; i < b.Length; ++i)
            {
                UnityEngine.Purchasing.Product item = iStoreController.products.WithID(pidArray[i]);
                if (item != null && item.hasReceipt)
                {
                    b[i] = true;


                }
            }
            return b;
        }
        return null;
    }

    /// <summary>
    /// you may need to index the texts and keep track of what is being purchased
    /// </summary>
    /// <returns></returns>
    public string[] GetProductLocalizedPriceString(string[] pidArray)
    {
        if (IsInitialized())
        {
            // Entries line up with pidArray by index. Each id is expected to be one registered in
            // InitializePurchasing.
            string[] b = new string[pidArray.Length];
            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedPriceString;
            }
            return b;
        }
        return null;
    }
    public string[] GetProductLocalizedDescription(string[] pidArray)
    {
        if (IsInitialized())
        {
            string[] b = new string[pidArray.Length];
            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedDescription;
            }
            return b;
        }
        return null;
    }
    public string[] GetProductCurrencyCodes(string[] pidArray)
    {
        if (IsInitialized())
        {
            string[] b = new string[pidArray.Length];
            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = iStoreController.products.WithID(pidArray[i]).metadata.isoCurrencyCode;
            }
            return b;
        }
        return null;
    }
    public decimal[] GetProductLocalizedPrice(string[] pidArray)
    {
        if (IsInitialized())
        {
            decimal[] b = new decimal[pidArray.Length];
            for (int i = 0; i < b.Length; ++i)
            {
                b[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedPrice;
            }
            return b;
        }
        return null;
    }


    /// <summary>
    /// Init this instance.
    /// !!   Register groups of pids (ie for certain MODES) here... 
    /// </summary>
    public void InitializePurchasing()
    {
        InstanceFinder.Find<startManager>().AddMessagePrompt("Initialize iap ....\n");
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            Debug.Log("Couldn't initialize purchasing as IsInitialized failed.");
            // ... we are done here.
            return;
        }
        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each id must match the product id in the Google Play store, because _extensions.Add also
        // uses it as the GooglePlay id.
        builder.Add(ProductType.NonConsumable, "vip_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "vip_25_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "vip_35_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "vip_45_android");       // non-consumable

        builder.Add(ProductType.NonConsumable, "upgrade_1_atrium_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "upgrade_1_purgatory_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "upgrade_1_inferno_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "upgrade_2_purgatory_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "upgrade_2_inferno_android");       // non-consumable
        builder.Add(ProductType.NonConsumable, "upgrade_3_inferno_android");       // non-consumable


        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// Returns whether purchasing has been initialized and ready to use.
    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return iStoreController != null && iExtensionProvider != null;
    }

    private void tragicCommsFailuePIDS(string error)
    {
        // Could happen, just have to run again.
        Debug.Log("productListRequestFailedEvent: " + error);
    }
    /////////////////////////

    ///  restores previous purchases on Apple devices
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases fail, not initialized. Try later?");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("Since this is an Apple device, restoring purchases explicitly...");
            IAppleExtensions apple = iExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((bool result) =>
            {
                // The first phase of restoration completed. If no more callbacks are received, 
                // no purchases are available to restore.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
            return;
        }

        // We are not running on an Apple device. No work is necessary to restore purchases.
    }

    public void Purchase(string code)
    {
        Debug.Log("IAP    Purchase " + code);

        // Shown before the store call. It is hidden again by PurchaseSUCCESSFUL on success or by
        // FinalResultProblem on any failure.
        WaitShow();
        try
        {
            BuyProductID(code);

        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            FinalResultProblem("BuyProductID: FAIL\nException during purchase. " + e.ToString());
        }
    }

    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = iStoreController.products.WithID(productId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product == null)
            {
                Debug.Log("BuyProductID: fail, not found: " + productId);
                FinalResultProblem("BuyProductID: FAIL\nnot found: " + productId);
                return;
            }
            if (!product.availableToPurchase)
            {
                Debug.Log("BuyProductID: fail, not available for purchase (on this platform?) " + productId);
                FinalResultProblem("BuyProductID: FAIL\nnot available for purchase: " + productId);
                return;
            }
            Debug.Log("Purchasing product async, thanks Unity... " + product.definition.id);

            // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not from this
            // call.
            iStoreController.InitiatePurchase(product);
        }
        // Otherwise ...
        else
        {
            Debug.Log("BuyProductID fail, not initialized " + productId);
            FinalResultProblem("BuyProductID FAIL\nnot initialized: " + productId);
        }
    }
    ///////////////////////////
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        iStoreController = controller;
        iExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {

        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// This = PAY OUT STEP
    // Listened action
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The purchased Product
        Product product = args.purchasedProduct;
        Debug.Log("calledback from store to ProcessPurchase! --> " + product.definition.id);

        PurchaseSUCCESSFUL(product);

        // Complete tells Unity IAP the transaction is finished and need not be delivered again, so
        // the payout must already have run in PurchaseSUCCESSFUL.
        return PurchaseProcessingResult.Complete;
    }

    // Listened action
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string pid = product.definition.id;
        Debug.Log("FAILED buying ... " + pid);
        Debug.Log("FAILED buying ... error is " + failureReason);

        FinalResultProblem("BuyProductID: FAIL\n" + pid + " error: " + failureReason.ToString());
    }

    /// <summary>
    /// After your purchase completes, this fires. It routes the pay out by product type and hides the wait panel
    /// </summary>
    /// <param name="pp"></param>
    private void PurchaseSUCCESSFUL(Product pp)
    {
        Debug.Log("PurchaseSUCCESSFUL ....");

        // Only consumable, non-consumable and subscription products pay out. Any other type is
        // reported through FinalResultProblem.
        if (pp.definition.type == ProductType.Consumable)
        {
            Debug.Log("actual PurchaseSUCCESSFUL, consumable, routing " + pp.definition.id);

            SuccessCONSUMABLE(pp.definition.id);
            WaitHide();
        }
        else
        {
            if (pp.definition.type == ProductType.NonConsumable)
            {
                Debug.Log("actual PurchaseSUCCESSFUL, NONconsumable, routing " + pp.definition.id);

                SuccessNONConsumable(pp.definition.id);
                WaitHide();
            }
            else
            {
                if (pp.definition.type == ProductType.Subscription)
                {
                    Debug.Log("actual PurchaseSUCCESSFUL, Subscription, routing " + pp.definition.id);

                    SuccessSubscription(pp.definition.id);
                    WaitHide();
                }
                else
                {
                    Debug.Log("Disaster?  " + pp.definition.id);
                    FinalResultProblem("BuyProductID: FAIL\n" + pp.definition.type.ToString() + " not found");
                }
            }

        }
    }
}

/// <summary>
/// just a helper class to type the syntax
/// </summary>
public static class _extensions
{
    /// <summary>
    /// Registers the product under the same id both in the generic catalog and for Google Play.
    /// </summary>
    public static void Add(this ConfigurationBuilder cb, ProductType t, string code)
    {
        cb.AddProduct(
        code,
        t,
        new IDs {{
            code,
            GooglePlay.Name
        },

        }
        );

    }
}
