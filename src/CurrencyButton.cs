/*
 * A buy button whose price is paid in currency. It shows its price and is enabled only while
 * StatsManager's currency covers that price, rechecking on every currency change. Subclasses
 * attach their click action through AwakeSpecific.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyButton : MonoBehaviour
{
    public int m_Price;
	public Text m_PriceText;

    StatsManager m_StatsManager;
    protected Button m_BuyButton;
    protected IAPView m_IAPView;

	void Awake()
	{
        m_StatsManager = StatsManager.Instance;
        // Subscribed before the first Refresh, so later currency changes keep the button state
        // current.
        m_StatsManager.onCurrencyChanged += OnCurrencyChanged;

        m_IAPView = IAPView.Instance;

        m_BuyButton = GetComponent<Button>();
		m_PriceText.text = m_Price.ToString();
		// Example: m_Price 100 with currency 99 leaves the button disabled; at 100 it becomes
		// clickable.
		Refresh();

        // Runs last, once m_BuyButton and m_IAPView are set, so overrides can add listeners to the
        // button.
        AwakeSpecific();
	}
    
    void Refresh()
    {
        m_BuyButton.interactable = m_StatsManager.currency >= m_Price;
    }

    protected virtual void AwakeSpecific()
    {

    }

    protected virtual void OnCurrencyChanged(int _Value)
    {
        Refresh();
    }
}
