/*
 * Follows the gun to the right, and zooms out and rises as the gun climbs, writing the view height
 * to a FixedWidthCamera each physics step. It exposes the world x of the screen edges, recomputed
 * every frame, and a bottom y computed once. The background material alternates between two colour
 * pairs, blended through a curve. Two particle effects play on request.
 */
using UnityEngine;

public class MainCamera : SingletonMB<MainCamera>
{
    /// <summary>
    /// Left at 0. It is the low end of the target y range, which FixedUpdate maps to 0.
    /// </summary>
    private float m_SmallPlanY;
    private float m_SmallPlanHeight = 9;
    private float m_LargePlanHeight = 36;
    private float m_LargePlanY = 9;
    const float c_BgInterval = 300;

    public MeshRenderer m_Background;
    public AnimationCurve m_TransitionCurve;
    public AnimationCurve m_MovingCurve;
    public ParticleSystem m_BestScoreEffect;
	public ParticleSystem m_MoneyEffect;

    private float m_Percent;
    private float m_LerpedPercent;
    private Camera m_Camera;
    private Transform m_Transform;
    private Vector3 m_PosBuffer;
    private Transform m_Target;
    private FixedWidthCamera m_FixedWidthCamera;
    private int m_ColorIndex;
    private float m_BgScore;
    private bool m_IsBgGoingUp;
    private float m_LeftX;
    private float m_RightX;
    private float m_BottomY;

    public float leftX { get { return m_LeftX; } }
    public float rightX { get { return m_RightX; } }
    public float bottomY { get { return m_BottomY; } }

    // ==========================================================
    // ==========================================================

    void Awake()
    {
        m_Transform = transform;
        m_FixedWidthCamera = GetComponent<FixedWidthCamera>();
        m_Camera = GetComponent<Camera>();
        m_PosBuffer = Vector3.zero;
        m_PosBuffer.y = 0;
        m_BottomY = m_Camera.ViewportToWorldPoint(m_PosBuffer).y;

        // Wider screens get a taller zoom range. Aspect 1.33 uses height 18 and y 4, aspect 1.78
        // uses 36 and 9, and aspect 2.2 uses 75 and 17.
        if(m_Camera.aspect < 1.5f) {
            m_LargePlanHeight = 18;
            m_LargePlanY = 4;
        }
        else if(m_Camera.aspect < 2f) {
            m_LargePlanHeight = 36;
            m_LargePlanY = 9;
        }
        else {
            m_LargePlanHeight = 75;
            m_LargePlanY = 17;
        }

        // Edges are computed here once, so leftX and rightX hold values before the first Update.
        Refresh();
    }

    void Start()
    {
        // Starts on the Gun singleton. ChangeTarget swaps it when GameManager spawns another gun.
        m_Target = SingletonMB<Gun>.Instance.transform;
    }

    public void ChangeTarget(Transform _Transform)
    {
        m_Target = _Transform;
    }

    // ==========================================================
    // ==========================================================

    public void InitColors(Color _Top, Color _Bottom)
    {
        Material mat = m_Background.material;
        mat.SetColor("_FirstColor", _Top);
        mat.SetColor("_SecondColor", _Bottom);

        m_IsBgGoingUp = false;
    }

    /// <summary>
    /// Writes into the pair not currently in use and flips m_IsBgGoingUp. After InitColors, the
    /// first call fills the third and fourth colours, and the next call the first and second.
    /// </summary>
    public void ChangeColors(Color _Top, Color _Bottom)
    {
        Material mat = m_Background.material;
        if(m_IsBgGoingUp) {
            mat.SetColor("_FirstColor", _Top);
            mat.SetColor("_SecondColor", _Bottom);
        }
        else {
            mat.SetColor("_ThirdColor", _Top);
            mat.SetColor("_FourthColor", _Bottom);
        }
        m_IsBgGoingUp = !m_IsBgGoingUp;
    }

    public void SetColorPercent(float _Percent)
    {
        // When going up, the curve gets _Percent directly, otherwise 1 - _Percent, so the blend
        // value alternates direction with each ChangeColors.
        if(m_IsBgGoingUp)
            m_Background.material.SetFloat("_FirstOrSecond", m_TransitionCurve.Evaluate(_Percent));
        else
            m_Background.material.SetFloat("_FirstOrSecond", m_TransitionCurve.Evaluate(1 - _Percent));
    }

    // ==========================================================
    // ==========================================================

    void FixedUpdate()
    {
        m_PosBuffer = m_Transform.position;

        // The camera only moves right. It closes 30% of the gap each step, so a camera at 0 with
        // the target at 10 moves to 3. It stays put when the target is behind.
        if(m_Target.position.x > m_Transform.position.x) {
            m_PosBuffer.x = Mathf.Lerp(m_Transform.position.x, m_Target.position.x, 0.3f);
        }

        // Maps target y into 0..1. m_SmallPlanY defaults to 0, so with m_LargePlanY 9 a target at
        // y 4.5 gives 0.5 before the curve.
        m_Percent = Mathf.Clamp(m_Target.position.y, m_SmallPlanY, m_LargePlanY);
        m_Percent -= m_SmallPlanY;
        m_Percent /= (m_LargePlanY - m_SmallPlanY);
        m_Percent = m_MovingCurve.Evaluate(m_Percent);
        // Halves the remaining gap each step to smooth sudden jumps in target height.
        m_LerpedPercent = Mathf.Lerp(m_LerpedPercent, m_Percent, 0.5f);

        // Example: a lerped value of 0.5 between heights 9 and 36 gives 22.5.
        m_FixedWidthCamera.m_CameraHeight = Mathf.Lerp(m_SmallPlanHeight, m_LargePlanHeight, m_LerpedPercent);
        m_FixedWidthCamera.Refresh();

        m_PosBuffer.Set(m_PosBuffer.x, Mathf.Lerp(m_SmallPlanY, m_LargePlanY, m_LerpedPercent), m_PosBuffer.z);

        m_Transform.position = m_PosBuffer;
    }

    void Update()
    {
        Refresh();
    }

    void Refresh()
    {
        // Reuses m_PosBuffer, so only x is set, while y and z keep whatever FixedUpdate or Awake
        // left there.
        m_PosBuffer.x = 0;
        m_LeftX = m_Camera.ViewportToWorldPoint(m_PosBuffer).x;
        m_PosBuffer.x = 1;
        m_RightX = m_Camera.ViewportToWorldPoint(m_PosBuffer).x;
    }

    public void PlayBestEffect()
    {
        m_BestScoreEffect.Play();
    }

	public void PlayMoneyEffect()
	{
		m_MoneyEffect.Play();
	}
}
