/*
 * A popup for a newly unlocked skin. Define puts a preview in the container; equipping or
 * returning hides the popup and opens the reward view.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinUnlockedView : SingletonMB<SkinUnlockedView> 
{
    public RectTransform m_SkinContainer;

    GameManager m_GameManager;

    SkinData m_UnlockedSkin;

    GameObject m_SkinPreview;

	void Awake() 
	{
		m_GameManager = GameManager.Instance;
	}
    
    public void Define(SkinData _Data)
    {
        // Only one preview exists at a time; the old one is destroyed before the new one is made.
        if(m_SkinPreview != null) GameObject.Destroy(m_SkinPreview);
        GameObject _Instance = GameObject.Instantiate<GameObject>(_Data.m_SkinPreview, m_SkinContainer);
        m_SkinPreview = _Instance;
        RectTransform _Transform = _Instance.GetComponent<RectTransform>();

        // With zero offsets and anchorMax at the top right, the preview's edges sit on its anchors
        // and stretch inside the container.
        _Transform.anchorMax = Vector2.one;
        _Transform.offsetMin = Vector2.zero;
        _Transform.offsetMax = Vector2.zero;

        m_UnlockedSkin = _Data;
    }

    /* BUTTONS */

    public void OnEquipButton()
    {
        // The gun is chosen before the reward view opens. Returning skips only this step.
        m_GameManager.ChooseGun(m_UnlockedSkin);
        gameObject.SetActive(false);
        m_GameManager.ShowRewardView();
    }

    public void OnReturnButton()
    {
        gameObject.SetActive(false);
        m_GameManager.ShowRewardView();
    }
}
