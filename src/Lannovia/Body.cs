using System;
using UnityEngine;

namespace Lannovia
{
	[Serializable]
	public class Body 
	{
		[SerializeField]
		protected float mass;
		/**
		 * Holds the inverse of the mass of the rigid body. It
		 * is more useful to hold the inverse mass because
		 * integration is simpler, and because in real-time
		 * simulation it is more useful to have bodies with
		 * infinite mass (immovable) than zero mass
		 * (completely unstable in numerical simulation).
		 */
		[SerializeField]
		protected float inverseMass;

		/**
		 * Holds the linear position of the rigid body in
		 * world space.
		 */
		[SerializeField]
		protected Vector3 position;

		/*
		 * Holds the linear velocity of the rigid body in
		 * world space.
		 */
		[SerializeField]
		protected Vector3 velocity;

		/**
		 * Flag for allowing a body to be part of a sleep
		 * computation.
		 */
		[SerializeField]
		protected bool awake;

		/**
		 * Holds the accumulated force to be applied at the next
		 * integration step.
		 */
		[SerializeField]
		protected Vector3 forceAccum;

		/**
		 * A hybrid record of the current acceleration. This is updated as the sum of
		 * applied forces at the start of an integration step, and also includes the
		 * acceleration due to constant forces over the frame being applied. Then
		 * when integrating, the body moves based on this acceleration.
		 *
		 * This value should be set through addForce() and related methods.
		 */
		[SerializeField]
		protected Vector3 acceleration;

		[SerializeField]
		protected Vector3 lastFrameAcceleration;

		public float Mass
		{
			get
			{
				return mass;
			}
			set
			{
				mass = value;
				// float.MaxValue marks an immovable body with inverse mass 0; a mass of 0 gives
				// infinite inverse mass.
				this.inverseMass = (value == float.MaxValue) ? 0.0f : (1.0f/ mass);
			}
		}

		public float InverseMass
		{
			get
			{
				return inverseMass;
			}
			set
			{
				inverseMass = value;
				// Inverse mass 0 maps back to float.MaxValue so Mass and InverseMass stay
				// consistent.
				this.mass = (value == 0.0f) ? float.MaxValue : (1.0f/inverseMass);
			}
		}

		/*
		 * Integrates the rigid body forward in time by the given amount.
		 * This function uses a Newton-Euler integration method, which is a
		 * linear approximation to the correct integral. For this reason it
		 * may be inaccurate in some cases.
		 *
		 * Semi-Implicit Euler.
		 */
		public void Integrate()
		{
			float deltaTime = Time.deltaTime;
			this.lastFrameAcceleration = this.acceleration;
			// Forces are not cleared here; ClearAccumulators must run between steps or the force
			// keeps applying.
			this.lastFrameAcceleration += this.forceAccum * this.inverseMass;
			this.velocity += this.lastFrameAcceleration * deltaTime;
			this.position += this.velocity * deltaTime;
		}

		public Vector3 GetPosition()
		{
			return this.position;
		}
		public void SetPosition(Vector3 position)
		{
			this.position = position;
		}

		public Vector3 GetVelocity()
		{
			return this.velocity;
		}
		public void SetVelocity(Vector3 velocity)
		{
			this.velocity = velocity;
		}

		public void ClearAccumulators()
		{
			this.forceAccum.Set(0.0f, 0.0f, 0.0f);
		}
	
		public void AddForce(Vector3 force) 
		{
			this.forceAccum += force;
		}

		public Vector3 GetAcceleration()
		{
			return this.acceleration;
		}
		public void SetAcceleration(Vector3 acceleration)
		{
			this.acceleration = acceleration;
		}
	

		/// <summary>
		/// Does nothing with its argument.
		/// </summary>
		public void Impulse(Vector3 impulse)
		{
		}

		public void Stop()
		{
			velocity.Set(0.0f, 0.0f, 0.0f);
		}
	}



}
