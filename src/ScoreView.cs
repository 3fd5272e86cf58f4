/*
 * Shows the run score with two decimals. At the end of a run it plays a half-second scale pulse,
 * showing the new-record label if asked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreView : SingletonMB<ScoreView> 
{
    public Text m_ScoreText;
    public Text m_NewRecordText;

    public AnimationCurve m_Curve;

    RectTransform m_Transform;

    GameManager m_GameManager;

    void Awake()
    {
        m_NewRecordText.enabled = false;
        m_Transform = GetComponent<RectTransform>();
    }

    public void PlayEndEffect(bool _NewRecord)
    {
        m_NewRecordText.enabled = _NewRecord;
        StartCoroutine(PlayEndEffect_Coroutine());
    }

    IEnumerator PlayEndEffect_Coroutine()
    {
        float _Time = 0f;
        while(_Time < 1f)
        {
            _Time += Time.deltaTime / 0.5f;

            // LerpUnclamped lets curve values above 1 push the scale past 1.5 for an overshoot.
            // The curve's final value sets where the scale ends.
            m_Transform.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.one * 1.5f, m_Curve.Evaluate(_Time));
            yield return(null);
        }
    }

    public void SetScore(float _Score)
    {
        // Format F2 rounds to two decimals: 12.345 shows "12.35m".
        m_ScoreText.text = _Score.ToString("F2") + "m";
    }
}
