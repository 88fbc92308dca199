using UnityEngine;

/// <summary>
/// One live instance of T for the whole run. Instance adopts the one placed in a scene, or makes a
/// GameObject carrying T when there is none; the instance is kept across scene loads, and a second
/// one that wakes up later is dropped.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	/// <summary>True while an instance lives; unlike Instance it never creates one.</summary>
	public static bool IsCreated => _instance != null;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					// Awake runs inside AddComponent and registers the new instance.
					var created = new GameObject(typeof(T).Name).AddComponent<T>();
					if (_instance == null)
						_instance = created;
				}
			}
			return _instance;
		}
	}

	public virtual void Awake()
	{
		if (_instance == null)
			_instance = this as T;
		else if (_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}
