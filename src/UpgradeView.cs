/*
 * The pre-run menu with a best score and four upgrade rows. Each row shows a level and price and
 * is enabled or disabled by values passed in. Upgrade buttons call StatsManager. A blinking "tap
 * to play" label runs until GameManager enters HITS; then the blink stops and the whole group
 * fades out with input turned off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeView : SingletonMB<UpgradeView> 
{
	public Text m_TapToPlayText;

	public Button m_BulletCountButton;
	public Text m_BulletCountLevel;
	public Text m_BulletCountPrice;
	public Image m_BulletCountOverlay;

	public Button m_BulletPowerButton;
	public Text m_BulletPowerLevel;
	public Text m_BulletPowerPrice;
	public Image m_BulletPowerOverlay;

	public Button m_FirstShotButton;
	public Text m_FirstShotLevel;
	public Text m_FirstShotPrice;
	public Image m_FirstShotOverlay;

	public Button m_OfflineEarningButton;
	public Text m_OfflineEarningLevel;
	public Text m_OfflineEarningPrice;
	public Image m_OfflineEarningOverlay;

	public Text m_BestScoreText;

	StatsManager m_StatsManager;
    GameManager m_GameManager;
    CanvasGroup m_Group;

	Color m_ColorBuffer;

	/// <summary>
	/// Kept so the endless blink can be stopped when the phase changes.
	/// </summary>
	Coroutine m_TapToPlayCoroutine;

	void Awake() 
	{
		m_StatsManager = StatsManager.Instance;
        m_GameManager = GameManager.Instance;
        m_Group = GetComponent<CanvasGroup>();

		// White with only alpha changing, so the label blinks without changing hue.
		m_ColorBuffer = Color.white;

		m_TapToPlayCoroutine = StartCoroutine(BlinkTapToPlay());
        m_GameManager.onGamePhaseChanged += OnGamePhaseChanged;
	}

    void OnGamePhaseChanged(GamePhase _GamePhase)
    {
        if(_GamePhase == GamePhase.HITS)
        {
            // The blink is stopped first; otherwise it would keep setting the label's alpha during
            // the fade-out.
            StopCoroutine(m_TapToPlayCoroutine);
            StartCoroutine(Disappear());
        }
    }

	IEnumerator BlinkTapToPlay()
	{
		// Each cycle fades out over 0.5s and back in over 0.5s, until stopped.
		while(true)
		{
			float _Time = 0f;
			while(_Time < 1f)
			{
				_Time += Time.deltaTime / 0.5f;

				m_ColorBuffer.a = Mathf.Lerp(1f, 0f, _Time);
				m_TapToPlayText.color = m_ColorBuffer;
				yield return(null);
			}

			_Time = 0f;
			while(_Time < 1f)
			{
				_Time += Time.deltaTime / 0.5f;

				m_ColorBuffer.a = Mathf.Lerp(0f, 1f, _Time);
				m_TapToPlayText.color = m_ColorBuffer;
				yield return(null);
			}
		}
	}    

    IEnumerator Disappear()
    {
        // Input is cut before the fade starts, so no upgrade can be bought while the menu
        // disappears.
        m_Group.interactable = false;

        float _Time = 0f;
        while(_Time < 1f)
        {
            _Time += Time.deltaTime / 0.5f;

            // Lerp clamps _Time, so the alpha stops at 0 even when the last step passes 1.
            m_Group.alpha = Mathf.Lerp(1f, 0f, _Time);
            yield return(null);
        }
    }

	public void EnableBestScore(bool _Enable)
	{
		m_BestScoreText.enabled = _Enable;
	}

	public void SetBestScore(float _Score)
	{
		m_BestScoreText.text = "Best : " + _Score.ToString("F2") + "m";
	}

	public void SetBulletCountUI(int _Level, int _Price, bool _Available)
	{
		// The button and its overlay are always set to opposite states: the overlay shows when the
		// row is unavailable.
		m_BulletCountButton.interactable = _Available;
		m_BulletCountOverlay.enabled = !_Available;

		// A price of -1 marks the maximum level and replaces both labels with MAX. Otherwise level
		// 3 at price 150 shows "Lv 3" and "150m".
		if(_Price == -1)
		{
			m_BulletCountLevel.text = "Lv MAX";
			m_BulletCountPrice.text = "MAX";
		}
		else
		{
			m_BulletCountLevel.text = "Lv " + _Level.ToString();
			m_BulletCountPrice.text = _Price + "m";
		}
	}

	public void SetBulletPowerUI(int _Level, int _Price, bool _Available)
	{
		// The same pattern as the bullet count row: an overlay when unavailable, and -1 meaning
		// MAX.
		m_BulletPowerButton.interactable = _Available;
		m_BulletPowerOverlay.enabled = !_Available;

		if(_Price == -1)
		{
			m_BulletPowerLevel.text = "Lv MAX";
			m_BulletPowerPrice.text = "MAX";
		}
		else
		{
			m_BulletPowerLevel.text = "Lv " + _Level.ToString();
			m_BulletPowerPrice.text = _Price + "m";
		}
	}

	public void SetFirstShotUI(int _Level, int _Price, bool _Available)
	{
		// The same pattern again for this row; the level is shown only when the price isn't -1.
		m_FirstShotButton.interactable = _Available;
		m_FirstShotOverlay.enabled = !_Available;

		if(_Price == -1)
		{
			m_FirstShotLevel.text = "Lv MAX";
			m_FirstShotPrice.text = "MAX";
		}
		else
		{
			m_FirstShotLevel.text = "Lv " + _Level.ToString();
			m_FirstShotPrice.text = _Price + "m";
		}
	}

	public void SetOfflineEarningUI(int _Level, int _Price, bool _Available)
	{
		// The last row follows the same rules as the other three.
		m_OfflineEarningButton.interactable = _Available;
		m_OfflineEarningOverlay.enabled = !_Available;

		if(_Price == -1)
		{
			m_OfflineEarningLevel.text = "Lv MAX";
			m_OfflineEarningPrice.text = "MAX";
		}
		else
		{
			m_OfflineEarningLevel.text = "Lv " + _Level.ToString();
			m_OfflineEarningPrice.text = _Price + "m";
		}
	}

	/* BUTTONS */

	public void Play()
	{
        // Only the FIRST_HIT phase moves to HITS, so extra taps after starting do nothing.
        if(m_GameManager.currentPhase == GamePhase.FIRST_HIT)
        {
		    m_GameManager.ChangePhase(GamePhase.HITS);
        }
	}

	public void UpgradeBulletCount()
	{
		m_StatsManager.UpgradeBulletCount();
	}

	public void UpgradeBulletPower()
	{
		m_StatsManager.UpgradeBulletPower();
	}

	public void UpgradeCanonPower()
	{
		// The first shot row's button calls the canon power upgrade here.
		m_StatsManager.UpgradeCanonPower();
	}

	public void UpgradeOfflineEarning()
	{
		m_StatsManager.UpgradeOfflineEarning();
	}
}
