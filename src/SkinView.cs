/*
 * A gun selection screen, rebuilt each time it is enabled. It makes one slot per free gun, then
 * one per buyable gun, and moves the selector marker onto the current gun. Free guns open by index
 * against freeGunCount. Locked buyable guns show a price pill and, when clicked, ask through
 * ConfirmationView before StatsManager spends currency and unlocks them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinView : SingletonMB<SkinView>
{
	public RectTransform m_SkinSelector;
    public RectTransform m_Group;

    /// <summary>
    /// Slots are stored in build order, free guns first and buyable guns after, and SelectSkin
    /// indexes them by SkinData.m_Order.
    /// </summary>
    List<GameObject> m_Slots;

    GameManager m_GameManager;
	StatsManager m_StatsManager;

	ConfirmationView m_ConfirmationView;
    GameObject m_ConfirmationViewGo;

	/// <summary>
	/// The skin waiting for confirmation. It is kept because the confirm callback takes no
	/// arguments.
	/// </summary>
	SkinData m_ToBuySkin;

	void Awake()
	{
		m_GameManager = GameManager.Instance;
		m_StatsManager = StatsManager.Instance;

		m_ConfirmationView = ConfirmationView.Instance;
		m_ConfirmationViewGo = m_ConfirmationView.gameObject;

		m_Slots = new List<GameObject>();
	}

    void OnEnable()
    {
        ReloadView();
    }

    void ReloadView()
    {
        // The selector is moved out first, because it may be a child of a slot about to be
        // destroyed, and would be destroyed with it.
        m_SkinSelector.SetParent(m_Group);

        for(int i = 0; i < m_Slots.Count; ++i)
        {
            GameObject.Destroy(m_Slots[i].gameObject);
        }

        m_Slots.Clear();

        string _SelectedGun = m_StatsManager.selectedGun;

        LoadFreeGuns(_SelectedGun);
        LoadBuyableGuns(_SelectedGun);
    }

    void LoadFreeGuns(string _SelectedGun)
    {
        List<SkinData> _Guns = m_GameManager.freeGuns;
        for(int i = 0; i < _Guns.Count; ++i)
        {
            SkinData _Data = _Guns[i];

            GameObject _Slot = GameObject.Instantiate<GameObject>(_Data.m_SkinPreview, m_Group);
            Button _SkinButton = _Slot.GetComponent<Button>();

            // Indices up to and including freeGunCount are clickable: with freeGunCount 2, slots
            // 0, 1 and 2 open and later ones are disabled.
            if(i <= m_StatsManager.freeGunCount)
            {
                // _Data is declared inside the loop, so each listener keeps its own gun.
                _SkinButton.onClick.AddListener(() => { SelectSkin(_Data); });
            }
            else
            {
                _SkinButton.interactable = false;
            }
            
            if(_Data.m_SkinName.Equals(_SelectedGun))
            {
                m_SkinSelector.SetParent(_Slot.transform);
                m_SkinSelector.localPosition = Vector3.zero;
            }

            m_Slots.Add(_Slot);
        }
    }

    void LoadBuyableGuns(string _SelectedGun)
    {
        List<SkinData> _Guns = m_GameManager.buyableGuns;
        for(int i = 0; i < _Guns.Count; ++i)
        {
            SkinData _Data = _Guns[i];

            GameObject _Slot = GameObject.Instantiate<GameObject>(_Data.m_SkinPreview, m_Group);
            RectTransform _SlotTransform = _Slot.GetComponent<RectTransform>();
            // The slot prefab must have the price pill as its first child.
            RectTransform _Pill = _SlotTransform.GetChild(0) as RectTransform;

            // Set Pill if gun is not unlocked
            bool _IsUnlocked = m_StatsManager.IsPayableGunUnlocked(_Data.m_SkinName);
            if(!_IsUnlocked)
            {
                Text _PriceText = _Pill.GetComponentInChildren<Text>();
                _PriceText.text = _Data.m_Price.ToString();

                _Pill.gameObject.SetActive(true);
            }
            else
            {
                _Pill.gameObject.SetActive(false);
            }

            Button _SkinButton = _Slot.GetComponent<Button>();
            // A locked gun stays clickable if the player can afford it; example: price 300 with
            // currency 250 disables it.
            if(_IsUnlocked || m_StatsManager.currency >= _Data.m_Price)
            {
                _SkinButton.onClick.AddListener(() => { SelectSkin(_Data); });
            }
            else
            {
                _SkinButton.interactable = false;
            }

            if(_Data.m_SkinName.Equals(_SelectedGun))
            {
                m_SkinSelector.SetParent(_Slot.transform);
                m_SkinSelector.localPosition = Vector3.zero;
            }

            m_Slots.Add(_Slot);
        }
    }

    public void SelectSkin(SkinData _Data)
    {
        // Clicking the gun already in use does nothing.
        if(m_StatsManager.selectedGun.Equals(_Data.m_SkinName))
        {
            return;
        }

        if(_Data.m_Buyable && !m_StatsManager.IsPayableGunUnlocked(_Data.m_SkinName))
        {
            m_ToBuySkin = _Data;
            m_ConfirmationView.Define("Are you sure you want to buy this skin ?", OnConfirmPayableGun, OnCancelPayableSkin);
            m_ConfirmationViewGo.SetActive(true);
        }
        else
        {
            // Moving the selector here needs m_Order to equal the slot's place in m_Slots.
            m_SkinSelector.SetParent(m_Slots[_Data.m_Order].transform);
            m_SkinSelector.localPosition = Vector3.zero;

            m_GameManager.ChooseGun(_Data);
        }
    }

    void OnConfirmPayableGun()
    {
        // The currency is removed and the gun unlocked before SelectSkin, so the second SelectSkin
        // takes the equip branch and doesn't ask again.
        m_StatsManager.AddCurrency(-m_ToBuySkin.m_Price);
        m_StatsManager.UnlockPayableGun(m_ToBuySkin.m_SkinName);
        SelectSkin(m_ToBuySkin);
        // The rebuild hides the bought gun's pill and updates which guns are still affordable.
        ReloadView();

        m_ToBuySkin = null;
    }

    void OnCancelPayableSkin()
    {
        m_ToBuySkin = null;
    }

    public void OnReturnButton()
    {
        gameObject.SetActive(false);
    }
}
