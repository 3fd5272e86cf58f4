/*
 * Shows the remaining bullet count as text prefixed with x, so 5 shows x5.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletView : SingletonMB<BulletView>
{
    public Text m_CountText;

    // ==========================================================

    public void SetBulletCount(int _BulletCount)
    {
        m_CountText.text = "x" + _BulletCount.ToString();
    }
}
