/*
 * A store button for one product id. It shows the localized price from VoodooSauce and refreshes
 * it when PurchaseDelegate reports the store initialized. A click forwards the id to IAPView,
 * which starts the purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPButton : MonoBehaviour 
{
    public string m_ProductId;

    public Text m_PriceText;

    IAPView m_IAPView;
    Button m_BuyButton;
    PurchaseDelegate m_PurchaseDelegate;

	  void Awake()
	  {
        m_IAPView = IAPView.Instance;
        m_BuyButton = GetComponent<Button>();
        
        m_PurchaseDelegate = PurchaseDelegate.Instance;
        // The first price read in Start may come before the store is ready, so it is read again on
        // initialization.
        m_PurchaseDelegate.onStoreInitialized += RefreshPrice;
	  }

    void Start()
    {
        RefreshPrice();

        m_BuyButton.onClick.AddListener(() =>
        {
            m_IAPView.OnIAPButton(m_ProductId);
        });
    }

    void RefreshPrice()
    {
        m_PriceText.text = VoodooSauce.GetLocalizedProductPrice(m_ProductId);
    }  
}
