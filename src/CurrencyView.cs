/*
 * Shows the currency amount as plain text in a single shared view.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyView : SingletonMB<CurrencyView> 
{
    public Text m_CurrencyText;

    public void SetCurrency(int _Value)
    {
        m_CurrencyText.text = _Value.ToString();
    }
}
