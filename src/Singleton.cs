using UnityEngine;

/// <summary>
/// Befriender class for <see cref="Singleton"/> GameObject&apos;s. Auto-uses Awake and OnApplicationQuit.
/// </summary>
/// <code>class YourClass : Singleton&lt;YourClass&gt; {}</code>
/// Typing your class declaration like that you can access the singleton via YourClass.Instance.
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	/// <summary>
	/// Static fields are separate for each T, so each singleton type has its own lock, instance and
	/// quitting flag.
	/// </summary>
	private static object _lock = new object();
	private static T _instance;
	
	protected static bool applicationIsQuitting = false;
	
	protected	Singleton()
	{
		
	}
	/// <summary>
	/// 应用结束之后不再获取对象
	/// </summary>
	/// <value>
	/// <c>true</c> if application is quitting; otherwise, <c>false</c>.
	/// </value>
	public static bool IsApplicationQuitting
	{
		get
		{
			return applicationIsQuitting;
		}
	}

	/// <summary>
	///初始化对象 不需要调用
	/// </summary>
	void Awake ()
	{
		lock (_lock)
		{
			// The first instance survives scene loads; any later one destroys its whole
			// GameObject.
			if (_instance == null)
			{
				_instance = this as T;
				DontDestroyOnLoad(gameObject);
			}else if (_instance != GetComponent<T>())
			{
				Destroy(gameObject);
			}
		}
	}
	

	
	/// <summary>
	/// 建议使用Instance初始化类
	/// </summary>
	public virtual void Init (){
	}
				
	/// <summary>
	/// 获取单实例对象
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static T Instance
	{
		get
		{
			// After quit starts, Instance returns null, so callers must check for it.
			if (applicationIsQuitting)
			{
				return null;
			}
			
			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));
					// With more than one in the scene, the first one found is returned as is.
					if (FindObjectsOfType(typeof(T)).Length > 1)
					{
						return _instance;
					}
					
					if (_instance == null)
					{
						GameObject dialog_object = new GameObject();
						// AddComponent runs Awake at once, inside this lock; the lock is
						// re-entrant, so this does not deadlock. Awake stores the instance.
						_instance = dialog_object.AddComponent<T>();
						dialog_object.name = typeof(T).ToString();
						// Init is called only for instances created here, not for ones found in
						// the scene.
						_instance.Init();
						DontDestroyOnLoad(dialog_object);
					}
				}
				return _instance;
			}
		}
	}

	/// <summary>
	/// When Unity quits, it destroys objects in a random order.
	/// In principle, a Singleton is only destroyed when application quits.
	/// If any script calls Instance after it have been destroyed, 
	///   it will create a buggy ghost object that will stay on the Editor scene
	///   even after stopping playing the Application. Really bad!
	/// So, this was made to be sure we're not creating that buggy ghost object.
	/// </summary>
	public virtual void OnApplicationQuit()
	{
		applicationIsQuitting = true;
	}
}
