using UnityEngine;

/// <summary>
/// On each gun prefab's root, beside a kinematic Rigidbody2D. Once a run starts the first shot
/// launches it; each tap fires a bullet whose recoil pushes it further; falling out of view ends
/// the run.
/// </summary>
public class Gun : SingletonMB<Gun>
{
    public Vector2 m_RecoilDirection;

    private Rigidbody2D m_Body;
    private GameManager m_GameManager;
    private StatsManager m_StatsManager;
    private MainCamera m_MainCamera;
    private bool m_Launched;

    void Start()
    {
        m_Body = GetComponent<Rigidbody2D>();
        m_GameManager = GameManager.Instance;
        m_StatsManager = StatsManager.Instance;
        m_MainCamera = MainCamera.Instance;
    }

    void Update()
    {
        if(m_GameManager.currentPhase != GamePhase.HITS) return;

        if(!m_Launched)
        {
            m_Launched = true;
            m_Body.isKinematic = false;
            Shoot(m_StatsManager.canonPower);
        }
        else if(Input.GetMouseButtonDown(0) && m_GameManager.HasBullet())
        {
            m_GameManager.UseBullet();
            Shoot(m_StatsManager.bulletPower);
        }

        if(transform.position.y < m_MainCamera.bottomY)
        {
            m_GameManager.ChangePhase(GamePhase.END);
        }
    }

    void Shoot(float _Power)
    {
        m_Body.AddForce(m_RecoilDirection * _Power);
        if(m_StatsManager.vibrationEnabled)
        {
            Handheld.Vibrate();
        }
    }
}
