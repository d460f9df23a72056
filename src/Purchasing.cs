/*
 * Wraps Unity IAP behind a lazily created singleton that also acts as the store listener. Init
 * loads the default product catalog and starts store initialization. OnInitialized later keeps the
 * controller and sets the ready flag that BuyProduct requires. BuyProduct stores one success
 * callback, which ProcessPurchase invokes with the bought product id and then clears.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Tool;

public class Purchasing : IStoreListener
{
    private IStoreController _payController;
    private ProductCatalog _catalog;
    /// <summary>
    /// Set only by OnInitialized, so a failed or still-pending initialization leaves it false: Init
    /// may then start again and purchases are refused.
    /// </summary>
    private bool _isInitSuccess;
    private static Purchasing _instance;

    public static Purchasing Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Purchasing();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Holds the callback of the latest BuyProduct call only; a second purchase started before the
    /// first completes replaces it.
    /// </summary>
    private Action<string> _paySuccessAct;

    public void Init()
    {
        if (_isInitSuccess)
            return;
        _catalog = ProductCatalog.LoadDefaultCatalog();
        LogTool.LogDebug(_catalog.allValidProducts);
        var configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        IAPConfigurationHelper.PopulateConfigurationBuilder(ref configurationBuilder, _instance._catalog);
        UnityPurchasing.Initialize(_instance, configurationBuilder);
    }

    #region 购买

    /// <summary>
    /// Returns true once the purchase flow has started, not when payment succeeds; success is
    /// reported later through the callback from ProcessPurchase.
    /// </summary>
    public bool BuyProduct(string id, Action<string> action = null)
    {
        if (HasProductInCatalog(id) && _isInitSuccess)
        {
            Product product = GetProduct(id);
            if (product != null)
            {
                _paySuccessAct = action;
                _payController.InitiatePurchase(product);
                return true;
            }
        }

        return false;
    }

    private bool HasProductInCatalog(string productID)
    {
        foreach (ProductCatalogItem item in this._catalog.allProducts)
        {
            if (item.id == productID)
            {
                return true;
            }
        }
        LogTool.LogDebug("未找到商品 " + productID);
        return false;
    }
    
    private Product GetProduct(string productID)
    {
        if ((this._payController != null) && (this._payController.products != null) && !string.IsNullOrEmpty(productID) && HasProductInCatalog(productID))
        {
            return this._payController.products.WithID(productID);
        }
        return null;
    }

    #endregion

    #region  监听

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        LogTool.LogDebug("init success");
        this._payController = controller;
        _isInitSuccess = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        LogTool.LogDebug("init failed");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        LogTool.LogDebug(e.purchasedProduct.definition.id);
        _paySuccessAct?.Invoke(e.purchasedProduct.definition.id);
        XChange.TrackEvent.TopUpTimes(1);
        XChange.XChangeAnalysis.AddPayTimes();
        _paySuccessAct = null;
        // Complete tells Unity IAP the transaction is finished, so it is not kept as pending and
        // delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        LogTool.LogDebug(product.definition.id+"  "+reason);
    }

    #endregion
}
