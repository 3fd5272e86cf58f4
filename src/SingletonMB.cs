using UnityEngine;

/// <summary>
/// The base of every manager and view: Instance is the scene's one T, found on first use and found
/// again once the one it holds has been destroyed by a scene reload.
/// </summary>
public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if(s_Instance == null) s_Instance = FindObjectOfType<T>();
            return s_Instance;
        }
    }
}
