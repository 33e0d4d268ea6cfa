/*
 * Creates one shared T on the first read of Instance and runs its Init once, without needing a
 * MonoBehaviour.
 */
using UnityEngine;

public abstract class SingletonBase<T> where T : SingletonBase<T>, new() {
	
	/// <summary>
	/// 不需要继承自MonoBehaviour的单实例对象
	/// </summary>
	private static T _instance;
	
	public static T Instance{
		get {
			if (_instance == null)
			{
				_instance = new T(); 
				_instance.Init();
			}
			return _instance;
		}
	}
	
	protected SingletonBase() {
	}
	
	/// <summary>
	/// 初始化对象
	/// </summary>
	public virtual void Init(){
	}
}
