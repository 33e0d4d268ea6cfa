/*
 * A lazily created shared world that holds a bounding rectangle and a list of collision
 * primitives. Step advances each registered primitive by calling Integrate on its body once, in
 * registration order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lannovia
{
	[System.Serializable]
	public class World
	{
		[SerializeField] protected Rect rect;
		[SerializeField] protected List<CollisionPrimitive> collisionPrimitiveList = new List<CollisionPrimitive>();
		
		//--------------------------------------------------------//
		//	SINGLETON MODEL
		//--------------------------------------------------------//
		private static World instance;
		public static World Instance
		{
			get
			{
				// Created on first access, with an empty primitive list and a default Rect until
				// SetWorldRect is called.
				if (instance == null)
				{
					instance = new World();
				}
				return instance;
			}
		}
		
		public Rect GetWorldRect()
		{
			return rect;
		}
		
		public void SetWorldRect(Rect rect)
		{
			this.rect = rect;
		}
		
		public void AddCollisionPrimitive(CollisionPrimitive collisionPrimitive)
		{
			collisionPrimitiveList.Add(collisionPrimitive);
		}
		
		public void RemoveCollisionPrimitive(CollisionPrimitive collisionPrimitive)
		{
			// List.Remove drops only the first matching entry, so a primitive added twice must be
			// removed twice.
			collisionPrimitiveList.Remove(collisionPrimitive);
		}
		
		public void Step()
		{
			for (int i = 0; i < collisionPrimitiveList.Count; i++)
			{
				CollisionPrimitive collisionPrimitive = collisionPrimitiveList[i];
				collisionPrimitive.body.Integrate();
			}
		}
	}
}
