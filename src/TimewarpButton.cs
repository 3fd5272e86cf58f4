/*
 * A currency button that, on click, sends its price and m_HourCount to IAPView as a time-warp
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimewarpButton : CurrencyButton
{
    public int m_HourCount;

    protected override void AwakeSpecific()
    {
        m_BuyButton.onClick.AddListener(() => 
        {
            m_IAPView.OnTimewarpButton(m_Price, m_HourCount);
        });
    }
}
