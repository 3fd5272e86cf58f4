/*
 * Shows the money total. On each change it plays a short fade-in, hold and fade-out of the amount
 * added.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MoneyView : SingletonMB<MoneyView> 
{
    public Text m_MoneyText;
    public Text m_AddedMoneyText;

    /// <summary>
    /// A white colour whose alpha is changed and reassigned, because Text.color has to be set as a
    /// whole value.
    /// </summary>
    Color m_ColorBuffer;

    Coroutine m_AnimationCoroutine;

    void Awake() 
    {
        m_ColorBuffer = Color.white;
        m_ColorBuffer.a = 0f;
        m_AddedMoneyText.color = m_ColorBuffer;
        m_AddedMoneyText.enabled = false;
    }

    public void SetMoney(int _Money, int _Added)
    {
        m_MoneyText.text = _Money.ToString() + "m";

        // An amount of zero only updates the total. Any other amount restarts the animation,
        // stopping one still running so two never fight over the alpha.
        if(_Added != 0)
        {
            if(m_AnimationCoroutine != null) StopCoroutine(m_AnimationCoroutine);
            m_AnimationCoroutine = StartCoroutine(PlayAnimation(_Added));
        }
    }

    IEnumerator PlayAnimation(int _Added)
    {
        // Negative values carry their own minus sign: 15 shows "+15m" and -20 shows "-20m".
        m_AddedMoneyText.text = (_Added > 0 ? "+" : string.Empty) + _Added.ToString() + "m";
        m_ColorBuffer.a = 0f;

        m_AddedMoneyText.color = m_ColorBuffer;
        m_AddedMoneyText.enabled = true;

        float _Time = 0f;
        while(_Time < 1f)
        {
            // Dividing by 0.5 makes _Time go from 0 to 1 in half a second, so each fade lasts
            // about 0.5s.
            _Time += Time.deltaTime / 0.5f;
            m_ColorBuffer.a = _Time;

            m_AddedMoneyText.color = m_ColorBuffer;
            yield return(null);
        }

        yield return(new WaitForSeconds(0.5f));

        _Time = 0f;
        while(_Time < 1f)
        {
            _Time += Time.deltaTime / 0.5f;
            m_ColorBuffer.a = 1f - _Time;

            m_AddedMoneyText.color = m_ColorBuffer;
            yield return(null);
        }

        // Alpha is set to exactly 0 because the last step can leave _Time a little past 1.
        m_ColorBuffer.a = 0f;
        m_AddedMoneyText.color = m_ColorBuffer;

        m_AddedMoneyText.enabled = false;
    }
}
