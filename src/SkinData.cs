using UnityEngine;

/// <summary>
/// A gun asset under the Resources "Guns" folder. m_Order numbers the guns across the selection
/// screen's slots, free guns first and then the buyable ones.
/// </summary>
public class SkinData : ScriptableObject
{
    public string m_SkinName;
    public int m_Order;
    public bool m_Buyable;
    public int m_Price;
    public GameObject m_SkinPrefab;
    public GameObject m_SkinPreview;
    public Sprite m_WhitePreview;
}
