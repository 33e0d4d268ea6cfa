/*
 * A component that pairs a circle or box shape type and a radius with a Body. Awake creates the
 * Body, replacing any serialized one.
 */
using System;
using Lannovia;
using UnityEngine;


namespace Lannovia
{
	[Serializable]
	public class CollisionPrimitive : MonoBehaviour {
        public enum Type { Circle, Box };
        [SerializeField]
		/*
		 * The rigid body that is represented by this
		 * shape.
		 */
		public Body body;

		[SerializeField]
		public Type type;

		[SerializeField]
		protected float radius;

		public float Radius {
			get {
				return radius;
			}
			set {
				this.radius = value;
			}
		}

		void Awake()
		{
			body = new Body();
		}
	}
}
