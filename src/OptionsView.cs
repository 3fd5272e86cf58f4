/*
 * Menu overlay with vibration, no-ads, restore, privacy, gun and shop buttons, plus a settings
 * submenu that toggles open and closed. It hides itself when GameManager enters the HITS phase. Ad
 * and privacy state come from VoodooSauce, and purchases go through PurchaseDelegate.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsView : SingletonMB<OptionsView> 
{
    public GameObject m_SettingsMenu;

    public Sprite m_VibrationOn;
    public Sprite m_VibrationOff;
    
    public GameObject m_VibrationButton;
    public GameObject m_NoAdsButton;
    public GameObject m_RestoreButton;
    public GameObject m_PolicyButton;

    bool m_SettingsEnabled;
    Image m_VibrationImage;

    GameManager m_GameManager;
    StatsManager m_StatsManager;

    GameObject m_SkinView;
    GameObject m_IAPView;

    PurchaseDelegate m_PurchaseDelegate;

	void Awake () 
	{
        m_StatsManager = StatsManager.Instance;
        m_PurchaseDelegate = PurchaseDelegate.Instance;
        m_GameManager = GameManager.Instance;

        // Only the GameObjects are kept, because these buttons just show the panels.
        m_SkinView = SkinView.Instance.gameObject;
        m_IAPView = IAPView.Instance.gameObject;

        // The settings submenu always starts closed, and the flag matches that.
        m_SettingsEnabled = false;
        m_SettingsMenu.SetActive(false);

        m_VibrationImage = m_VibrationButton.GetComponent<Image>();

        m_GameManager.onGamePhaseChanged += OnGamePhaseChanged;
	}

    void Start()
    {
        // The sprite is set in Start rather than Awake so StatsManager has had time to set up its
        // state.
        m_VibrationImage.sprite = m_StatsManager.vibrationEnabled ? m_VibrationOn : m_VibrationOff;
        RefreshNoAds();
        
        // The policy button is shown or hidden when this request calls UpdatePolicyButton back.
        VoodooSauce.RequestGdprApplicability(UpdatePolicyButton);
    }

    public void RefreshNoAds()
    {
        bool isPremium = VoodooSauce.IsPremium();
        // Premium players see neither the no-ads nor the restore button.
        m_NoAdsButton.SetActive(!isPremium);

        m_RestoreButton.SetActive(!isPremium);
    }

    /* EVENTS */

    void OnGamePhaseChanged(GamePhase _Phase)
    {
        // Leaving menu
        if(_Phase == GamePhase.HITS)
        {
            gameObject.SetActive(false); 
        }
    }

    /* BUTTONS */

    public void OnVibrationsButton()
    {
        m_StatsManager.ToggleVibration();
        // The state is read after the toggle, so the sprite shows the new setting.
        m_VibrationImage.sprite = m_StatsManager.vibrationEnabled ? m_VibrationOn : m_VibrationOff;

        if(m_StatsManager.vibrationEnabled)
        {
            // One vibration is played as feedback, and only when vibration was just turned on.
            Handheld.Vibrate();
        }
    }

    public void OnNoAdsButton()
    {
        m_PurchaseDelegate.Purchase("com.voodoo.gunvalley.noads");
    }

    public void OnRestoreButton()
    {
        m_PurchaseDelegate.RestorePurchase();
    }

    public void OnGunButton()
    {
        m_SkinView.SetActive(true);
    }

    public void OnIAPButton()
    {
        m_IAPView.SetActive(true);
    }

    public void OnSettingsButton()
    {
        m_SettingsEnabled = !m_SettingsEnabled;
        m_SettingsMenu.SetActive(m_SettingsEnabled);
    }

    public void OnPolicyButton()
    {
        // Passing null means no callback runs when the settings close.
        VoodooSauce.ShowGDPRSettings(null);
    }

    void UpdatePolicyButton(bool _IsApplicable)
    {
        m_PolicyButton.SetActive(_IsApplicable);
    }
}
