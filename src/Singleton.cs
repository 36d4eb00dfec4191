using UnityEngine;

/// <summary>
/// One instance per type: set in Awake, which then calls Init.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;

	public static T GetInstance()
	{
		return m_Instance;
	}

	private void Awake()
	{
		m_Instance = this as T;
		Init();
	}

	protected virtual void Init()
	{
	}
}
