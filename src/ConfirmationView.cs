/*
 * Holds one pending confirm and cancel pair set by Define, with its description. Either button
 * runs its own callback if set, clears both callbacks and hides the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationView : SingletonMB<ConfirmationView>
{
	public Text m_Description;
	private System.Action m_ConfirmCallback;
	private System.Action m_CancelCallback;


	public void Define(string _Description, System.Action _ConfirmCallback, System.Action _CancelCallback)
    {
        m_Description.text = _Description;
        m_ConfirmCallback = _ConfirmCallback;
        m_CancelCallback = _CancelCallback;
    }

    /// <summary>
    /// Both callbacks are cleared after either button, so each Define answers one choice only.
    /// </summary>
    public void OnConfirm()
    {
        if(m_ConfirmCallback != null) m_ConfirmCallback();
		m_ConfirmCallback = null;
		m_CancelCallback = null;
		gameObject.SetActive(false);
    }

    public void OnCancel()
    {
        if(m_CancelCallback != null) m_CancelCallback();
		m_ConfirmCallback = null;
		m_CancelCallback = null;
		gameObject.SetActive(false);
    }
}
