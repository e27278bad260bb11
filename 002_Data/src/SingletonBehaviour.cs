using UnityEngine;

/// <summary>
/// A component of which one instance lives at a time. Instance finds the one in the scene or creates it
/// on a new GameObject; SingleAwake runs once, from the Awake of the instance that is kept.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null && !typeof(T).IsAbstract)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	public static bool Exist
	{
		get { return instance != null || FindObjectOfType(typeof(T)) != null; }
	}

	private bool awoken;

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = this as T;
		}
		else if (instance != this)
		{
			Destroy(this);
			return;
		}
		if (!awoken)
		{
			awoken = true;
			SingleAwake();
		}
	}

	public virtual void SingleAwake()
	{
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
