/*
 * Persists money, currency, upgrade levels, gun ownership and settings in PlayerPrefs, and turns
 * saved levels into stat values and prices. Each upgrade method deducts the price cached by the
 * last RefreshUpgrades, raises the saved level, then refreshes, which recomputes stats and prices
 * and pushes them to UpgradeView and BulletView. Start pays out offline earnings by whole hours
 * since the last payout. The views are fetched in Awake, so RefreshUpgrades waits until Start.
 */
using UnityEngine;

public class StatsManager : SingletonMB<StatsManager>
{
    public delegate void OnCurrencyChanged(int _Value);
    public event OnCurrencyChanged onCurrencyChanged;
    public AnimationCurve m_UpgradePricesCurve;

    private int m_BulletCount;
	/// <summary>
	/// Multiplies the level-based count in bulletCount. It stays 1 unless SetBulletMultiplier
	/// changes it.
	/// </summary>
	private int m_BulletMultiplier = 1;
    /// <summary>
    /// Prices are cached by RefreshUpgrades and charged as they stand by the upgrade methods.
    /// </summary>
    private int m_BulletCountPrice;
    private float m_BulletPower;
    private int m_BulletPowerPrice;
    private float m_CanonPower;
    private int m_CanonPowerPrice;
    private int m_OfflineEarning;
    private int m_OfflineEarningPrice;
    private bool m_VibrationEnabled;

    private MoneyView m_MoneyView;
    private CurrencyView m_CurrencyView;
    private UpgradeView m_UpgradeView;
    private BulletView m_BulletView;
    private RewardView m_RewardView;
    
    // ==========================================================

    public int money { get { return PlayerPrefs.HasKey("Money") ? PlayerPrefs.GetInt("Money") : 0; } }
    public int currency { get { return PlayerPrefs.HasKey("Currency") ? PlayerPrefs.GetInt("Currency") : 0; } }
    public int freeGunCount { get { return PlayerPrefs.HasKey("FreeGunCount") ? PlayerPrefs.GetInt("FreeGunCount") : 0; } }
    public string selectedGun { get { return PlayerPrefs.HasKey("SelectedGun") ? PlayerPrefs.GetString("SelectedGun") : "Base"; } }
    public float scoreMultiplier { get { return PlayerPrefs.HasKey("ScoreMultiplier") ? PlayerPrefs.GetFloat("ScoreMultiplier") : 1; } }
    public int bulletCount { get { return (m_BulletCount * m_BulletMultiplier); } }
    public float bulletPower { get { return m_BulletPower; } }
    public float canonPower { get { return m_CanonPower; } }
    public int offlineEarning { get { return m_OfflineEarning; } }
    public bool vibrationEnabled { get { return m_VibrationEnabled; } }

    private void Awake()
    {
        m_MoneyView = SingletonMB<MoneyView>.Instance;
        m_MoneyView.SetMoney(money, 0);
        m_CurrencyView = SingletonMB<CurrencyView>.Instance;
        m_CurrencyView.SetCurrency(currency);
        m_UpgradeView = SingletonMB<UpgradeView>.Instance;

        m_BulletView = SingletonMB<BulletView>.Instance;

        m_RewardView = SingletonMB<RewardView>.Instance;

        // Vibration defaults to on, and that default is written on the first launch.
        if(!PlayerPrefs.HasKey("VibrationEnabled")) {
            PlayerPrefs.SetInt("VibrationEnabled", 1);
        }
        m_VibrationEnabled = (PlayerPrefs.GetInt("VibrationEnabled") == 1);
    }

    void Start()
    {
        // Runs before the offline calculation, which needs m_OfflineEarning.
        RefreshUpgrades();

        System.DateTime now = System.DateTime.Now;
        // The first launch stores now, so no hours have passed yet.
        if(!PlayerPrefs.HasKey("OfflineEarningDate")) PlayerPrefs.SetString("OfflineEarningDate", now.ToString());

        // Written with ToString and read back with Parse, both using the current culture.
        System.DateTime lastLog = System.DateTime.Parse(PlayerPrefs.GetString("OfflineEarningDate"));
        System.TimeSpan difference = now.Subtract(lastLog);

        // Counts whole hours only, so 5 h 40 min gives 5.
        int nbHours = Mathf.FloorToInt((float)difference.TotalHours);

		if(m_OfflineEarning > 0 && nbHours > 0) {
		    // Example: 5 hours at an offline value of 2 gives 5 * 2 * 100 = 1000.
		    int money = nbHours * m_OfflineEarning * 100;

			m_RewardView.SetDescription("WHILE YOU\nWERE AWAY\nYOU EARNED");
		    m_RewardView.SetQuantity(money);
		    m_RewardView.gameObject.SetActive(true);

		    // The date only moves on a payout, so waits under an hour keep adding up, while the
		    // leftover minutes of a payout are dropped.
		    PlayerPrefs.SetString("OfflineEarningDate", now.ToString());
		}
    }

	// ==========================================================

	public void SetBulletMultiplier(int _BulletMultiplier)
	{
		m_BulletMultiplier = _BulletMultiplier;
		m_BulletView.SetBulletCount(bulletCount);
	}

	// ==========================================================

    private void RefreshUpgrades()
    {
        // Level 3 gives 2 + 3 * 1 = 5 bullets before the multiplier.
        m_BulletCount = InitStat("BulletCount", 2, 1);
		m_BulletView.SetBulletCount(bulletCount);
        // Price is base + round(base * level * grow), so level 2 costs 100 + round(100 * 2 * 1.4)
        // = 380.
        m_BulletCountPrice = GetPrice("BulletCount", 100, 1.4f);
        // Passes the next level number, its price and whether current money covers it.
        m_UpgradeView.SetBulletCountUI(GetStat("BulletCount") + 1, m_BulletCountPrice, money >= m_BulletCountPrice);

        m_BulletPower = InitStat("BulletPower", 700f, 10f);
        // Capped at 1100, which level 40 reaches (700 + 40 * 10). At the cap the price is not
        // recomputed and the UI gets -1 values.
        if(m_BulletPower >= 1100) {
            m_UpgradeView.SetBulletPowerUI(-1, -1, false);
        }
        else {
            m_BulletPowerPrice = GetPrice("BulletPower", 100, 1.2f);
            m_UpgradeView.SetBulletPowerUI(GetStat("BulletPower") + 1, m_BulletPowerPrice, money >= m_BulletPowerPrice);
        }

        m_CanonPower = InitStat("CanonPower", 1000f, 50f);
        // The 2000 cap is reached at level 20 (1000 + 20 * 50).
        if(m_CanonPower >= 2000) {
            m_UpgradeView.SetFirstShotUI(-1, -1, false);
        }
        else {
            m_CanonPowerPrice = GetPrice("CanonPower", 80, 1.4f);
            m_UpgradeView.SetFirstShotUI(GetStat("CanonPower") + 1, m_CanonPowerPrice, money >= m_CanonPowerPrice);
        }

        // The base of 1 means offline earning pays out from level 0 onward.
        m_OfflineEarning = InitStat("OfflineEarning", 1, 1);
        m_OfflineEarningPrice = GetPrice("OfflineEarning", 100, 1.4f);
        m_UpgradeView.SetOfflineEarningUI(GetStat("OfflineEarning") + 1, m_OfflineEarningPrice, money >= m_OfflineEarningPrice);
    }

    private int GetPrice(string _Save, int _Price, float _Grow)
    {
    	return _Price + Mathf.RoundToInt(_Price * GetStat(_Save) * _Grow);
    }

    private int GetStat(string _Save)
    {
        return PlayerPrefs.HasKey(_Save) ? PlayerPrefs.GetInt(_Save) : 0;
    }

    private int InitStat(string _Save, int _DefaultValue, int _Grow)
    {
        // Value is default + saved level * grow. A missing key acts as level 0, so both branches
        // agree there.
        return PlayerPrefs.HasKey(_Save) ? _DefaultValue + PlayerPrefs.GetInt(_Save) * _Grow : _DefaultValue;
    }

    private float InitStat(string _Save, float _DefaultValue, float _Grow)
    {
        return PlayerPrefs.HasKey(_Save) ? _DefaultValue + PlayerPrefs.GetInt(_Save) * _Grow : _DefaultValue;
    }

    // ==========================================================

    public void EarnMoney(int _Money)
    {
        PlayerPrefs.SetInt("Money", money + _Money);
        // The view gets both the new total and the change.
        m_MoneyView.SetMoney(money, _Money);
    }

    public void AddCurrency(int _Currency)
    {
        PlayerPrefs.SetInt("Currency", currency + _Currency);
        // Reads back the saved total, so the view and listeners get the stored value.
        int realCurrency = currency;
        m_CurrencyView.SetCurrency(realCurrency);
        if(onCurrencyChanged != null) onCurrencyChanged(realCurrency);
    }

    public void AddScoreMultiplier(float _ScoreMultiplier)
    {
        // The first call stores the argument as it is, and later calls add to the stored value.
        if(PlayerPrefs.HasKey("ScoreMultiplier")) {
            PlayerPrefs.SetFloat("ScoreMultiplier", scoreMultiplier + _ScoreMultiplier);
        }
        else {
            PlayerPrefs.SetFloat("ScoreMultiplier", _ScoreMultiplier);
        }
    }

    // ==========================================================

    public void UpgradeBulletCount()
    {
        // No balance check here. Affordability is computed in RefreshUpgrades and passed to
        // UpgradeView.
        PlayerPrefs.SetInt("Money", money - m_BulletCountPrice);
        m_MoneyView.SetMoney(money, -m_BulletCountPrice);
        PlayerPrefs.SetInt("BulletCount", GetStat("BulletCount") + 1);
        // The refresh recomputes the stat and the next price from the new level.
        RefreshUpgrades();
    }

    public void UpgradeBulletPower()
    {
        PlayerPrefs.SetInt("Money", money - m_BulletPowerPrice);
        m_MoneyView.SetMoney(money, -m_BulletPowerPrice);
        PlayerPrefs.SetInt("BulletPower", GetStat("BulletPower") + 1);
        RefreshUpgrades();
    }

    public void UpgradeCanonPower()
    {
        PlayerPrefs.SetInt("Money", money - m_CanonPowerPrice);
        m_MoneyView.SetMoney(money, -m_CanonPowerPrice);
        PlayerPrefs.SetInt("CanonPower", GetStat("CanonPower") + 1);
        RefreshUpgrades();
    }

    public void UpgradeOfflineEarning()
    {
        PlayerPrefs.SetInt("Money", money - m_OfflineEarningPrice);
        m_MoneyView.SetMoney(money, -m_OfflineEarningPrice);
        PlayerPrefs.SetInt("OfflineEarning", GetStat("OfflineEarning") + 1);
        RefreshUpgrades();
    }

    // ==========================================================

    public void ToggleVibration()
    {
        m_VibrationEnabled = !m_VibrationEnabled;
        PlayerPrefs.SetInt("VibrationEnabled", m_VibrationEnabled ? 1 : 0);
    }

    // ==========================================================

    public int UnlockFreeGun()
    {
    	// Returns the count before the increment and grants 20 currency for each unlock.
    	int result = freeGunCount;
        PlayerPrefs.SetInt("FreeGunCount", result + 1);
        AddCurrency(20);
        return result;
    }

    // ==========================================================

    public void ChooseGun(string _GunName)
    {
        PlayerPrefs.SetString("SelectedGun", _GunName);
    }

    // ==========================================================

    public bool IsPayableGunUnlocked(string _GunName)
    {
        // A gun counts as bought only when its PayableGun_ key holds 1.
        return PlayerPrefs.HasKey("PayableGun_" + _GunName) && PlayerPrefs.GetInt("PayableGun_" + _GunName) == 1;
    }

    public void UnlockPayableGun(string _GunName)
    {
        PlayerPrefs.SetInt("PayableGun_" + _GunName, 1);
    }
}
