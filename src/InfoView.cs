/*
 * A popup with one text line. Closing it raises onClosePopup before it deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoView : SingletonMB<InfoView>
{
	public Text m_Description;

    public delegate void OnClosePopup();
    public event OnClosePopup onClosePopup;

	public void SetDescription(string _Description)
	{
		m_Description.text = _Description;
	}

    public void CloseView()
    {
        // The event may have no subscribers; the null check keeps the close from throwing then.
        if(onClosePopup != null)
        {
            onClosePopup.Invoke();
        }

        gameObject.SetActive(false);
    }
}
