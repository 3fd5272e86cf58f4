/*
 * Shows a progress bar with a gun icon, a fill amount and a percent label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressionView : SingletonMB<ProgressionView>
{
	public GameObject m_ProgressionBar;
	public Image m_GunImage;
	public Image m_FillBar;
	public Text m_PercentText;

	public void EnableProgressionBar(bool _Enable, Sprite _Sprite)
	{
		m_GunImage.sprite = _Sprite;
		m_ProgressionBar.SetActive(_Enable);
	}

	public void SetProgressionPercent(float _Percent)
	{
		m_FillBar.fillAmount = _Percent;
		// The value is a 0–1 fraction: 0.456 fills the bar to 0.456 and shows "46%".
		m_PercentText.text = Mathf.RoundToInt(_Percent * 100f).ToString() + "%";
	}
}
