using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				// AddComponent runs Awake at once, which sets instance before it is returned.
				new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		instance = (T)this;
		singletonCreated();
	}

	protected virtual void OnDestroy()
	{
		singletonDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	protected virtual void singletonCreated()
	{
	}

	protected virtual void singletonDestroy()
	{
	}
}
