/*
 * Sets the orthographic size from the current aspect so the visible width stays fixed; it also
 * runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedWidthCamera : MonoBehaviour 
{
    const float c_DesiredAspectRatio = 0.5625f;

    Camera m_Camera;
    public float m_CameraHeight = 5.33f;

    void Awake()
    {
        Refresh();
    }

    public void Refresh()
    {
        // The camera is fetched lazily because Refresh is public and can be called before Awake.
        if(m_Camera == null)
        {
            m_Camera = GetComponent<Camera>();    
        }

        float _Aspect = m_Camera.aspect;
        // At aspect 0.5625 the factor is 1 and the size is 5.33. At a taller aspect of 0.45 the
        // factor is 1.25 and the size is 6.6625, which keeps the width at about 6 units.
        float _Factor = c_DesiredAspectRatio / _Aspect;
        m_Camera.orthographicSize = m_CameraHeight * _Factor;
    }
}
