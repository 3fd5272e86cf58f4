/*
 * A currency button that, on click, asks IAPView to buy m_Value of score multiplier at m_Price.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplierButton : CurrencyButton
{
    public float m_Value;

    protected override void AwakeSpecific()
    {
        m_BuyButton.onClick.AddListener(() => 
        {
            m_IAPView.OnMultiplierButton(m_Price, m_Value);
        });
    }
}
