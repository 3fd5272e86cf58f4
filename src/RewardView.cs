/*
 * A reward popup that holds an amount. Its two collect buttons hide the popup and pass that amount
 * to GameManager's CollectMoney or CollectDoubleMoney.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardView : SingletonMB<RewardView>
{
    public Text m_Description;
    public Text m_Quantity;

    int m_SavedQuantity;

    GameManager m_GameManager;

    void Awake()
    {
        m_GameManager = GameManager.Instance;
    }

    public void SetDescription(string _Description)
    {
        m_Description.text = _Description;
    }

    public void SetQuantity(int _Quantity)
    {
        // The amount is kept because the collect buttons need it later, and the label holds only
        // formatted text.
        m_SavedQuantity = _Quantity;
        m_Quantity.text = m_SavedQuantity.ToString() + "m";
    }

    public void OnCollectButton()
    {
        // The popup hides before GameManager acts, so anything GameManager opens in response isn't
        // hidden afterwards.
        gameObject.SetActive(false);
        m_GameManager.CollectMoney(m_SavedQuantity);
    }

    public void OnCollectDoubleButton()
    {
        gameObject.SetActive(false);
        m_GameManager.CollectDoubleMoney(m_SavedQuantity);
    }
}
