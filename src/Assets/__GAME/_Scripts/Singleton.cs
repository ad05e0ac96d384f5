/*
 * Lazily found singleton: Instance returns the cached object, else the first scene object of type
 * T, else a new GameObject carrying T. Awake claims the slot only when it is empty or already
 * holds this object, then calls InstanceAwake.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }

            if (m_Instance == null)
            {
                m_Instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
            }

            return m_Instance;
        }
		set
		{
			m_Instance = value;
		}
    }

    void Awake() 
	{
        if ((m_Instance != null) && (m_Instance != this))
        {
			return;
        }

        m_Instance = this as T;

        InstanceAwake();
    }

    public virtual void InstanceAwake() {}
}
