/*
 * Wraps the VoxelBusters billing plugin. Start stores this component as the static instance and
 * requests the products listed in NPSettings, and the request callback caches the returned list
 * for Restore and for filling a DonatPopup. BuyItem sets the static PurchaseNow flag, which
 * notifies listeners through OnChangePurchaisenowProperty, and then starts the purchase. The
 * transaction callback passes purchased or restored product ids to DonatPopup.FinishBuy and clears
 * the flag at the end of the frame. Event handlers are attached in OnEnable and detached in
 * OnDisable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Linq;
using VoxelBusters.NativePlugins;

public class BillingController : MonoBehaviour
{
    public static BillingController instance = null;

    private BillingProduct[] products;
    private int m_productIter;
    private BillingProduct[] m_products;
    private bool m_productRequestFinished;

    private NPBinding npBinding;

    public static Action<bool> OnChangePurchaisenowProperty;
    public static bool _PurchaseNow = false;
    //--------------------------------------------
    // INITIALIZE
    //--------------------------------------------

    private void Start()
    {
        instance = this;
        m_products = NPSettings.Billing.Products;
        m_productRequestFinished = false;
        RequestBillingPrice(m_products);
    }

    public void Restore()
    {
        // products stays null until a request callback returns a non-null list, so Restore does
        // nothing before then.
        if (products != null && products.Any())
        {
            NPBinding.Billing.RequestForBillingProducts(products);
        }
    }

    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
    }

    void OnDisable()
    {
        Billing.DidFinishProductsRequestEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
    }
     /// <summary>
     /// Requests the billing price.
     /// </summary>
    public void RequestBillingPrice()
    {
        RequestBillingPrice(m_products);
    }
    /// <summary>
    /// Requests the billing price.
    /// </summary>
    /// <param name="_products">Products.</param>
    public void RequestBillingPrice(BillingProduct[] _products)
    {
        // The logged count comes from NPSettings, not from the array passed in, and the message is
        // logged at Exception level.
        LogOutputHandler.HandleLog("Request billing info " + NPSettings.Billing.Products.Count(), LogType.Exception);
        try
        {
            
            NPBinding.Billing.RequestForBillingProducts(_products);
        }
        catch (Exception e)
        {
            LogOutputHandler.HandleLog("Request billing info ex" + e.Message, LogType.Exception);
        }
    }
    //--------------------------------------------
    // BUY ITEMS
    //--------------------------------------------
    public void FillDonatSettings(DonatPopup popup)
    {
        if (products != null && products.Any())
        {
            popup.FillBillingProducts(products);
        }
    }
    //--------------------------------------------
    // CALLBACKS
    //--------------------------------------------

    private void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        LogOutputHandler.HandleLog("OnDidFinishProductsRequest " + (_regProductsList == null ? "null " : _regProductsList.Count().ToString()), LogType.Exception);

        // A null list keeps the earlier products and the finished flag unchanged; _error is not
        // inspected.
        if (_regProductsList != null)
        {
            m_productRequestFinished = true;
            products = _regProductsList;
        }
    }

    public static bool PurchaseNow
    {
        get
        {
            return _PurchaseNow;
        }
        set
        {
            _PurchaseNow = value;
            // Listeners are notified on every assignment, even when the value does not change.
            if (OnChangePurchaisenowProperty != null)
                OnChangePurchaisenowProperty(value);
        }
    }

    public void BuyItem(string item)
    {
        // Stops any pending LatePurchaseDisable, so a reset left over from an earlier transaction
        // cannot clear PurchaseNow during this new purchase.
        StopAllCoroutines();
        PurchaseNow = true;
        NPBinding.Billing.BuyProduct(item);
    }

    private void OnDidFinishTransaction(BillingTransaction _eachTransaction)
    {
        // Transactions that failed verification skip FinishBuy but still clear PurchaseNow below.
        if (_eachTransaction.VerificationState != eBillingTransactionVerificationState.FAILED)
        {
            if (_eachTransaction.TransactionState == eBillingTransactionState.PURCHASED)
            {
                DonatPopup.FinishBuy(_eachTransaction.ProductIdentifier);
            }
            else if (_eachTransaction.TransactionState == eBillingTransactionState.RESTORED)
            {
                if (IsTransactionWasUsed(_eachTransaction.TransactionIdentifier))
                {
                    SaveUsedTransaction(_eachTransaction.TransactionIdentifier);
                }
                DonatPopup.FinishBuy(_eachTransaction.ProductIdentifier);
            }
        }
        StartCoroutine(LatePurchaseDisable());
    }

    IEnumerator LatePurchaseDisable()
    {
        // Waiting for the end of the frame keeps PurchaseNow true for the rest of the frame in
        // which the transaction finished.
        yield return new WaitForEndOfFrame();
        PurchaseNow = false;
    }

    bool IsTransactionWasUsed(string id)
    {
    return false;        
    }

    void SaveUsedTransaction(string id)
    {
       
    }
}
