/*
 * Tracks one scene instance per T: Awake registers the component, and Instance and Get search the
 * scene when none is registered. Destroy removes the object and clears the reference.
 */
using UnityEngine;

/// <summary>
/// 泛型单例类 - 可绑定在GameObject上使用
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : UnityEngine.MonoBehaviour
{
    // Private static variable for singleton instance
    private static T m_Instance;
    // Public static variable to reference singleton instance
    public static T Instance
    {
        get
        {
            // If instance is null, try to find an existing object in the scene
            if (m_Instance == null)
                m_Instance = FindObjectOfType<T>();
            // Return the instance
            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call base; if two exist, the last one to wake wins.
        m_Instance = this as T;
    }

    /// <summary>
    /// 获取单例
    /// </summary>
    public static T Get()
    {
        return Instance;
    }

    /// <summary>
    /// 销毁对象
    /// </summary>
    public static void Destroy()
    {
        if (m_Instance != null)
        {
            Destroy(m_Instance.gameObject);
            m_Instance = null;
        }
    }
}
