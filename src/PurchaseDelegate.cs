using UnityEngine;

/// <summary>
/// The bridge between the shop and the store: the diamond packs (their ids and diamond counts set to
/// match the scene's IAPButtons) credit diamonds, any other product is the no-ads one.
/// </summary>
public class PurchaseDelegate : SingletonMB<PurchaseDelegate>
{
    public delegate void OnStoreInitialized();
    public event OnStoreInitialized onStoreInitialized;

    public string[] m_DiamondProductIds;
    public int[] m_DiamondCounts;

    void Start()
    {
        VoodooSauce.InitializePurchase(m_DiamondProductIds, StoreInitialized);
    }

    void StoreInitialized()
    {
        if(onStoreInitialized != null) onStoreInitialized();
    }

    public void Purchase(string _ProductId)
    {
        VoodooSauce.Purchase(_ProductId, OnPurchaseCompleted);
    }

    public void RestorePurchase()
    {
        VoodooSauce.RestorePurchases();
        OptionsView.Instance.RefreshNoAds();
    }

    void OnPurchaseCompleted(string _ProductId)
    {
        int pack = System.Array.IndexOf(m_DiamondProductIds, _ProductId);
        if(pack >= 0)
        {
            StatsManager.Instance.AddCurrency(m_DiamondCounts[pack]);
        }
        else
        {
            OptionsView.Instance.RefreshNoAds();
        }
    }
}
