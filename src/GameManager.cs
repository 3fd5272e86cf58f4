/*
 * Runs one play session through three phases, FIRST_HIT, HITS and END, and measures the score as
 * how far the spawned gun has moved right from where it spawned. Awake caches the view and stats
 * singletons, loads and sorts the gun skins and spawns the saved gun before entering FIRST_HIT.
 * Update scores and tracks free-gun unlock progress only during HITS. END saves a new best, then
 * shows a skin or reward popup. Collecting the reward adds money and, in END, reloads the scene,
 * which starts the next run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class GameManager : SingletonMB<GameManager>
{
	/// <summary>
	/// Instantiated once in Start, at an x equal to the stored best score, when one exists.
	/// </summary>
	public GameObject m_BestLinePrefab;
    public delegate void OnGamePhaseChanged(GamePhase _GamePhase);
    public event OnGamePhaseChanged onGamePhaseChanged;

	/// <summary>
	/// Assigned at the end of ChangePhase, after that phase's side effects have run.
	/// </summary>
	private GamePhase m_CurrentPhase;
	/// <summary>
	/// The gun's x at spawn. The score is the current gun x minus this, and it is reset whenever a
	/// gun is spawned.
	/// </summary>
	private float m_BaseX;
	private Transform m_GunTr;
	private ScoreView m_ScoreView;
	private StatsManager m_StatsManager;
	private BulletView m_BulletView;
	private UpgradeView m_UpgradeView;
	private RewardView m_RewardView;
	private SkinUnlockedView m_SkinUnlockedView;
	private InfoView m_InfoView;
	private ConfirmationView m_ConfirmationView;
    private ProgressionView m_ProgressionView;
    private SkinView m_SkinView;
    private MainCamera m_MainCamera;
	private float m_EndTime;
	/// <summary>
	/// Holds the amount between CollectDoubleMoney and whichever callback pays it out.
	/// </summary>
	private int m_SavedEarningMoney;
	/// <summary>
	/// Only rises, because Update keeps the largest x offset reached during HITS.
	/// </summary>
	private float m_Score;
	private float m_BestScore;
	private int m_RemainingBulletCount;
	private SkinData m_NextFreeSkin;
	/// <summary>
	/// Set once the run reaches m_UnlockFreeGunGoal, so the unlock fires at most once per scene
	/// load. It also makes END show the skin popup instead of the reward.
	/// </summary>
	private bool m_HasUnlockedFreeGun;
	private float m_UnlockFreeGunGoal;
    private List<SkinData> m_FreeGuns;
    private List<SkinData> m_BuyableGuns;
    public GamePhase currentPhase { get { return m_CurrentPhase; } }
    public float score { get { return m_Score; } }
    public List<SkinData> freeGuns { get { return m_FreeGuns; } }
    public List<SkinData> buyableGuns { get { return m_BuyableGuns; } }

	void Awake()
	{
		Application.targetFrameRate = 60;
        
		// StatsManager is cached before LoadSkins, which reads the saved gun name from it.
		m_ScoreView = SingletonMB<ScoreView>.Instance;
		m_BulletView = SingletonMB<BulletView>.Instance;
		m_StatsManager = SingletonMB<StatsManager>.Instance;
		m_UpgradeView = SingletonMB<UpgradeView>.Instance;
		m_RewardView = SingletonMB<RewardView>.Instance;
		m_RewardView.gameObject.SetActive(false);
		m_SkinUnlockedView = SingletonMB<SkinUnlockedView>.Instance;
		m_SkinUnlockedView.gameObject.SetActive(false);
		m_InfoView = SingletonMB<InfoView>.Instance;
		m_InfoView.gameObject.SetActive(false);
		m_ConfirmationView = SingletonMB<ConfirmationView>.Instance;
		m_ConfirmationView.gameObject.SetActive(false);
        m_ProgressionView = SingletonMB<ProgressionView>.Instance;
        m_SkinView = SingletonMB<SkinView>.Instance;
        m_SkinView.gameObject.SetActive(false);
        m_MainCamera = SingletonMB<MainCamera>.Instance;

        // Fills m_FreeGuns, which Start needs for GetNextFreeGun.
        LoadSkins();

		// Entering FIRST_HIT here starts the cross-promo coroutine, which waits one frame before
		// showing it.
		ChangePhase(GamePhase.FIRST_HIT);
	}

    /// <summary>
    /// Needs a skin in Resources/Guns whose m_SkinName equals the saved selection, Base by default.
    /// Otherwise currentSkin is still null at the prefab lookup. When several names match, the last
    /// one wins.
    /// </summary>
    void LoadSkins()
    {
    	string selectedSkinName = m_StatsManager.selectedGun;
    	SkinData currentSkin = null;

    	m_FreeGuns = new List<SkinData>();
    	m_BuyableGuns = new List<SkinData>();
        SkinData[] loadedSkins = Resources.LoadAll<SkinData>("Guns");
        for(int i = 0; i < loadedSkins.Length; i++) {
        	if(loadedSkins[i].m_SkinName.Equals(selectedSkinName)) {
        		currentSkin = loadedSkins[i];
        	}
        	if(loadedSkins[i].m_Buyable) m_BuyableGuns.Add(loadedSkins[i]);
        	else m_FreeGuns.Add(loadedSkins[i]);
        }

        m_FreeGuns.Sort((x, y) => x.m_Order.CompareTo(y.m_Order));
        m_BuyableGuns.Sort((x, y) => x.m_Order.CompareTo(y.m_Order));

        GameObject prefab = currentSkin.m_SkinPrefab;
        // Spawns at the prefab's own position with no rotation, and m_BaseX records that x.
        GameObject created = Instantiate(prefab, prefab.transform.position, Quaternion.identity);
        m_GunTr = created.transform;
        m_BaseX = m_GunTr.position.x;
    }

	// ==========================================================
	// ==========================================================

	void Start ()
	{
		m_Score = 0;
		m_ScoreView.SetScore(m_Score);

		if(HasBestScore()) {
			m_UpgradeView.EnableBestScore(true);
			m_UpgradeView.SetBestScore(GetBestScore());
			Instantiate(m_BestLinePrefab, new Vector3(GetBestScore(), 0, 0), m_BestLinePrefab.transform.rotation);
		}
		else {
			m_UpgradeView.EnableBestScore(false);
		}

        // Null when no free gun is left to earn, which keeps the progress bar hidden for the whole
        // run.
        m_NextFreeSkin = GetNextFreeGun();
        m_HasUnlockedFreeGun = false;
		// Fixed for the run. UnlockFreeGun, called from Update, does not move it until the next
		// scene load.
		m_UnlockFreeGunGoal = GetUnlockFreeGunGoal();
        m_ProgressionView.EnableProgressionBar(false, null);
	}

	void Update()
	{
		if(m_CurrentPhase == GamePhase.HITS) {
			// Uses the current offset, not the best, so the progress bar falls back if the gun
			// moves left.
			float newScore = m_GunTr.position.x - m_BaseX;
			if(newScore > m_Score) {
				m_Score = newScore;
				m_ScoreView.SetScore(m_Score);
			}
            if(m_NextFreeSkin != null && !m_HasUnlockedFreeGun) {
                if(newScore < m_UnlockFreeGunGoal) {
                    // Example: 250 travelled toward a 500 goal sets the bar to 0.5.
                    m_ProgressionView.SetProgressionPercent(newScore / m_UnlockFreeGunGoal);
                }
                else {
                    m_HasUnlockedFreeGun = true;
                    // Saves the new count at once, while the unlocked skin is announced later by
                    // WaitAndDisplayPopup.
                    m_StatsManager.UnlockFreeGun();
                    m_MainCamera.PlayBestEffect();
                    m_ProgressionView.EnableProgressionBar(false, null);
                }
            }
		}
	}

	// ==========================================================
	// ==========================================================

	public void ChangePhase(GamePhase _GamePhase)
	{
		// The phase's side effects run first, then m_CurrentPhase is set, so onGamePhaseChanged
		// listeners read the new phase.
		switch(_GamePhase) {
			case GamePhase.FIRST_HIT:
				StartCoroutine(WaitAndShowCrossPromo());
				break;

			case GamePhase.HITS:
				VoodooSauce.OnGameStarted();
				VoodooSauce.HideCrossPromo();

                if(m_NextFreeSkin != null) {
                    m_ProgressionView.EnableProgressionBar(true, m_NextFreeSkin.m_WhitePreview);
                    m_ProgressionView.SetProgressionPercent(0);
                }
				
				// Bullets are refilled from StatsManager, level count times multiplier, each time
				// HITS starts.
				m_RemainingBulletCount = m_StatsManager.bulletCount;
				m_BulletView.SetBulletCount(m_RemainingBulletCount);
				break;

			case GamePhase.END:
				VoodooSauce.OnGameFinished(m_Score);

				// GetBestScore returns 0 when no key is saved, so any positive first score is
				// stored as the best.
				if(m_Score > GetBestScore()) {
					m_ScoreView.PlayEndEffect(true);
					PlayerPrefs.SetFloat("BestScore", m_Score);
				}
				else {
					m_ScoreView.PlayEndEffect(false);
				}

				m_ProgressionView.EnableProgressionBar(false, null);
				StartCoroutine(WaitAndDisplayPopup());
				break;
		}
		m_CurrentPhase = _GamePhase;
		if(onGamePhaseChanged != null) onGamePhaseChanged(_GamePhase);
	}

	IEnumerator WaitAndShowCrossPromo()
	{
		yield return null;
		VoodooSauce.ShowCrossPromo(null, null);
	}

	// ==========================================================
	// ==========================================================

	IEnumerator WaitAndDisplayPopup()
	{
		// One second after END, the skin popup replaces the reward popup when a gun was unlocked
		// this run.
		yield return new WaitForSeconds(1);

		if(m_HasUnlockedFreeGun) {
			m_SkinUnlockedView.Define(m_NextFreeSkin);
			m_SkinUnlockedView.gameObject.SetActive(true);
		}
		else {
			ShowRewardView();
		}
	}

	public void ShowRewardView()
	{
		m_RewardView.SetDescription("IN THIS RUN\nYOU EARNED");
		// Example: a score of 123.4 with multiplier 1.5 gives 185.1, which rounds to 185.
		m_RewardView.SetQuantity(Mathf.RoundToInt(m_Score * m_StatsManager.scoreMultiplier));
		m_RewardView.gameObject.SetActive(true);
	}

	public void CollectMoney(int _Money)
	{
		m_MainCamera.PlayMoneyEffect();
		m_StatsManager.EarnMoney(_Money);

		// Outside END, money is added with no interstitial and no reload.
		if(m_CurrentPhase == GamePhase.END) {
			if(!VoodooSauce.IsPremium() && VoodooSauce.IsInterstitialAvailable()) {
				VoodooSauce.ShowInterstitial(InterstitialCallback);
			}
			// The reload is scheduled at once and does not wait for the interstitial callback.
			StartCoroutine(WaitAndReload());
		}
	}

	void InterstitialCallback()
	{

	}

	public void CollectDoubleMoney(int _Money)
	{
		// Kept so that VideoCallback or OnCloseNoVideoPopup can pay it later.
		m_SavedEarningMoney = _Money;
		if(VoodooSauce.IsRewardedVideoAvailable()) {
			VoodooSauce.ShowRewardedVideo(VideoCallback);
		}
		else {
			// Closing this popup pays the single amount through CollectMoney.
			m_InfoView.onClosePopup += OnCloseNoVideoPopup;
			m_InfoView.SetDescription("NO VIDEO\nAVAILABLE");
			m_InfoView.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A completed video pays double and, in END, schedules the reload here. Otherwise closing the
	/// popup pays the single amount, and CollectMoney schedules it.
	/// </summary>
	void VideoCallback(bool _Completed)
	{
		// The money effect plays whether or not the video completed.
		m_MainCamera.PlayMoneyEffect();
		if(_Completed) {
			m_StatsManager.EarnMoney(m_SavedEarningMoney * 2);
		}
		else {
			m_InfoView.onClosePopup += OnCloseNoVideoPopup;
			m_InfoView.SetDescription("NO VIDEO\nAVAILABLE");
			m_InfoView.gameObject.SetActive(true);
		}
		if(_Completed && m_CurrentPhase == GamePhase.END) {
			StartCoroutine(WaitAndReload());
		}
	}

	void OnCloseNoVideoPopup()
	{
		// Unsubscribes itself, so each popup close pays once and handlers from repeated popups
		// don't pile up.
		m_InfoView.onClosePopup -= OnCloseNoVideoPopup;
		CollectMoney(m_SavedEarningMoney);
	}

	IEnumerator WaitAndReload()
	{
		yield return new WaitForSeconds(1);

		// Reloading the scene recreates this manager, so the next run starts again in FIRST_HIT.
		SceneManager.LoadScene("Game");
	}

	// ==========================================================
	// ==========================================================

	public bool HasBullet()
	{
		return m_RemainingBulletCount > 0;
	}

	public void UseBullet()
	{
		// There is no check here, so calling it at zero takes the count to -1.
		m_RemainingBulletCount--;
		m_BulletView.SetBulletCount(m_RemainingBulletCount);
	}

	// ==========================================================
	// ==========================================================

	public bool HasBestScore()
	{
		return PlayerPrefs.HasKey("BestScore");
	}

	public float GetBestScore()
	{
		return PlayerPrefs.HasKey("BestScore") ? PlayerPrefs.GetFloat("BestScore") : 0;
	}

	// ==========================================================
	// ==========================================================

	public void ChooseGun(SkinData _Skin)
	{
		// Saves the choice, then replaces the live gun. m_BaseX is reset to the new spawn x, so
		// the score is measured from there, and the camera follows the new transform.
		m_StatsManager.ChooseGun(_Skin.m_SkinName);

		Destroy(m_GunTr.gameObject);
        GameObject prefab = _Skin.m_SkinPrefab;
		GameObject created = Instantiate(prefab, prefab.transform.position, Quaternion.identity);
		m_GunTr = created.transform;
        m_BaseX = m_GunTr.position.x;
		m_MainCamera.ChangeTarget(m_GunTr);
	}

    // ==========================================================
    // ==========================================================

    public SkinData GetNextFreeGun()
    {
        // Takes index freeGunCount + 1. With no unlocks and four free guns this returns
        // m_FreeGuns[1]. Once the index reaches Count it returns null.
        int next = m_StatsManager.freeGunCount + 1;
        if(m_FreeGuns.Count > next) return m_FreeGuns[next];
        return null;
    }

	public float GetUnlockFreeGunGoal()
	{
		// The goal grows by 500 per unlock: 500 with none, 1000 after one, 1500 after two.
		return (m_StatsManager.freeGunCount + 1) * 500f;
	}
}
