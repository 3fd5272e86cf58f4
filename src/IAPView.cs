/*
 * A shop panel with three tabs: diamond packs, multipliers and time warps. Multiplier and
 * time-warp buttons spend StatsManager currency and then report the result in InfoView. Time warps
 * first ask through ConfirmationView. Store product ids go to PurchaseDelegate.
 */
using UnityEngine;

public class IAPView : SingletonMB<IAPView>
{
    public RectTransform m_Group;

    public GameObject m_DiamondGroup;
    public GameObject m_MultiplierGroup;
    public GameObject m_TimewarpGroup;

    GameManager m_GameManager;
    StatsManager m_StatsManager;
    PurchaseDelegate m_PurchaseDelegate;

    InfoView m_InfoView;
    GameObject m_InfoViewGo;

    ConfirmationView m_ConfirmationView;
    GameObject m_ConfirmationViewGo;

    IAPMenu m_SelectedMenu;

    /// <summary>
    /// These hold the choice of the time warp in progress, because the confirmation callback takes
    /// no arguments.
    /// </summary>
    int m_SavedTimewarpPrice;
    int m_SavedTimewarpHourCount;

    enum IAPMenu
    {
        DIAMOND, MULTIPLIER, TIMEWARP
    }

    void Awake()
    {
        m_GameManager = GameManager.Instance;
        m_StatsManager = StatsManager.Instance;
        m_PurchaseDelegate = PurchaseDelegate.Instance;
        m_InfoView = InfoView.Instance;
        m_InfoViewGo = m_InfoView.gameObject;
        m_ConfirmationView = ConfirmationView.Instance;
        m_ConfirmationViewGo = m_ConfirmationView.gameObject;
    }

    void Start()
    {
        // The diamond tab is selected and the panel hidden after setup, so it opens hidden on its
        // first show.
        SelectMenu(IAPMenu.DIAMOND);
        gameObject.SetActive(false);
    }

    /* BUTTONS */

    public void OnReturnButton()
    {
        gameObject.SetActive(false);
    }

    public void OnIAPButton(string _ProductId)
    {
        m_PurchaseDelegate.Purchase(_ProductId);
    }

    public void OnMultiplierButton(int _Price, float _Value)
    {
        // Nothing happens if the player can't pay; no message is shown.
        if(m_StatsManager.currency >= _Price)
        {
            // Example: price 50 with currency 80 leaves 30, then the multiplier is added and the
            // new total is shown.
            m_StatsManager.AddCurrency(-_Price);
            m_StatsManager.AddScoreMultiplier(_Value);

            m_InfoView.SetDescription("You successfully purchased x" + _Value.ToString() + ", your multiplier now is x" + m_StatsManager.scoreMultiplier.ToString());
            m_InfoViewGo.SetActive(true);
        }
    }

    public void OnTimewarpButton(int _Price, int _HourCount)
    {
        m_SavedTimewarpPrice = _Price;
        m_SavedTimewarpHourCount = _HourCount;

        // The message gives an estimate, offlineEarning times hours: 120 per hour for 2 hours
        // reads "You will earn 240m". Passing null as the second callback means cancelling just
        // closes the dialog.
        m_ConfirmationView.Define("You will earn " + (m_StatsManager.offlineEarning * _HourCount).ToString() + "m doing this time warp, are you sure ?",
                                    OnTimewarpPurchased, null);

        m_ConfirmationViewGo.SetActive(true);
    }

    void OnTimewarpPurchased()
    {
        // Currency is checked again here because it may have changed while the dialog was open.
        if(m_StatsManager.currency >= m_SavedTimewarpPrice)
        {
            m_StatsManager.AddCurrency(-m_SavedTimewarpPrice);

            // Same formula as the estimate, using the saved hour count, so the amount earned
            // matches what was shown.
            int money = m_StatsManager.offlineEarning * m_SavedTimewarpHourCount;
            m_StatsManager.EarnMoney(money);

            m_InfoView.SetDescription("You earned " + money.ToString() + "m with time warp!");
            m_InfoViewGo.SetActive(true);
        }
    }

    void SelectMenu(IAPMenu _Menu)
    {
        // Each case turns on one group and turns off the other two, so only one tab shows at a
        // time.
        switch(_Menu)
        {
            case IAPMenu.DIAMOND:
                m_DiamondGroup.SetActive(true);
                m_MultiplierGroup.SetActive(false);
                m_TimewarpGroup.SetActive(false);
                break;

            case IAPMenu.MULTIPLIER:
                m_DiamondGroup.SetActive(false);
                m_MultiplierGroup.SetActive(true);
                m_TimewarpGroup.SetActive(false);
                break;

            case IAPMenu.TIMEWARP:
                m_DiamondGroup.SetActive(false);
                m_MultiplierGroup.SetActive(false);
                m_TimewarpGroup.SetActive(true);
                break;
        }

        m_SelectedMenu = _Menu;
    }

    public void SelectDiamondMenu()
    {
        SelectMenu(IAPMenu.DIAMOND);
    }

    public void SelectMultiplierMenu()
    {
        SelectMenu(IAPMenu.MULTIPLIER);
    }

    public void SelectTimewarpMenu()
    {
        SelectMenu(IAPMenu.TIMEWARP);
    }
}
