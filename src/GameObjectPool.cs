using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 游戏物体对象增加删除操作相当费时间因此使用对象池可以大幅度提升性能
/// </summary>
public class GameObjectPool<T> where T : MonoBehaviour
{
	//创建物体的匿名函数
	public delegate T CreateDelegate();
	
	//释放游戏物体使用的匿名函数
	public delegate void ReleaseDelegate(T t);
	
	/// <summary>
	/// 构造函数中执行游戏物体的创建
	/// </summary>
	/// <param name='creator'>
	/// 创建物体函数对象
	/// </param>
	/// <param name='releaser'>
	/// 回收物体函数对象
	/// </param>
	/// <param name='capacity'>
	/// 默认构造容量大小
	/// </param>
	/// <param name='increaseCount'>
	/// 容量不够时增加的容量大小
	/// </param>
	public GameObjectPool(CreateDelegate creator, ReleaseDelegate releaser, int capacity, int increaseCount)
	{
		// At least 1, so Get always has something to pop after it refills.
		this.increaseCount = Mathf.Max(1, increaseCount);
		
		this.creator = creator;
		this.releaser = releaser;
		
		// A negative capacity makes the Stack constructor throw.
		objects = new Stack<T>(capacity);
		
		// Every pool shares one holder object, found by name.
		GameObject parent = GameObject.Find("Game Object Pool");
		if(parent == null)
		{
			parent = new GameObject("Game Object Pool");	
		}
		this.parent = parent;
		
		
		Allocate(capacity);
	}	
	
	/// GameObject pool count
	public int Count
	{
		get
		{
			return objects.Count;
		}
	}
	

	
	/// <summary>
	/// 预分配游戏物体数量
	/// </summary>
	/// <param name='count'>
	/// number of object to allocate
	/// </param>
	void Allocate(int count = 1)
	{
		for(int i = 0; i < count; i++)
		{
			T t = creator();
			t.gameObject.SetActive(false);
			t.transform.parent = parent.transform;
			
			objects.Push(t);
		}
	}
	
	/// <summary>
	/// 从对象池中取得一个游戏物体
	/// </summary>
	public T Get()
	{
		if(objects.Count <= 0)
		{
			Allocate(increaseCount);	
		}
		
		T t = objects.Pop();
		// Handed-out objects are moved to the scene root and activated.
		t.transform.parent = null;
		t.gameObject.SetActive(true);
		
		return t;
	}
	
	/// <summary>
	/// 把游戏物体放回对象池中
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public void Release(T obj)
	{
		// The releaser runs while the object is still active.
		if(releaser != null)
		{
			releaser(obj);	
		}
		
		obj.gameObject.SetActive(false);
		// If the holder has been destroyed, the object stays inactive and is dropped from the
		// pool.
		if(parent != null)
		{
			obj.transform.parent = parent.transform;
			// Releasing the same object twice puts it in the stack twice, so Get can hand it out
			// twice.
			objects.Push(obj);
		}
	}
	
	
	private CreateDelegate 	creator;
	private ReleaseDelegate releaser;
	
	private Stack<T> objects;
	private GameObject parent;
	private int increaseCount = 10;
	
}
