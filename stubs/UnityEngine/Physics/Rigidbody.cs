// Stand-in for UnityEngine.Rigidbody and ForceMode: simple bodies that fall, move, stop at colliders and pass triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		const float MaxAngularVelocity = 7f;

		Vector3 m_Velocity, m_AngularVelocity, m_Acceleration, m_AngularAcceleration;
		bool m_Sleeping;
		List<Collider> m_Touching = new List<Collider>(), m_Inside = new List<Collider>();

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
		// Radians per second, as in Unity.
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_Sleeping = false; } }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		// Force and Acceleration wait for the next step; Impulse and VelocityChange act at once. Mass stands in for inertia.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref m_Velocity, ref m_Acceleration, force, mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(ref m_AngularVelocity, ref m_AngularAcceleration, torque, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

		void Add(ref Vector3 speed, ref Vector3 pending, Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			m_Sleeping = false;
			if (mode == ForceMode.Force) pending += f / mass;
			else if (mode == ForceMode.Acceleration) pending += f;
			else if (mode == ForceMode.Impulse) speed += f / mass;
			else speed += f;
		}

		public void Sleep() { m_Sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; }
		public void WakeUp() { m_Sleeping = false; }

		// Colliders on this body's object or its children; the first enabled one (non-trigger when asked) speaks for it.
		Collider OwnCollider(bool solid)
		{
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.enabled && !(solid && c.isTrigger)) return c;
			return null;
		}

		internal void Integrate(float dt)
		{
			Vector3 acceleration = m_Acceleration, angular = m_AngularAcceleration;
			m_Acceleration = m_AngularAcceleration = Vector3.zero;
			if (isKinematic || m_Sleeping) { m_Touching.Clear(); return; }
			Collider own = OwnCollider(true);
			if (useGravity) acceleration += Physics.gravity;
			m_Velocity = m_Velocity + acceleration * dt;
			m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity + angular * dt, MaxAngularVelocity);
			if (!freezeRotation && m_AngularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity) * transform.rotation;

			// The body's position sweeps along its motion; a hit stops it at the contact and takes away the velocity
			// into the surface, and what is left of the move slides along the surface once (so bodies can walk on ground).
			var touching = new List<Collider>();
			Vector3 pos = transform.position, move = m_Velocity * dt;
			bool moving = move.sqrMagnitude > 1e-12f;
			for (int i = 0; i < 2 && move.sqrMagnitude > 1e-12f; i++)
			{
				float length = move.magnitude;
				RaycastHit hit;
				if (own == null || !Physics.Cast(new Ray(pos, move), length, ~0, false, transform, out hit)) { pos += move; break; }
				pos = hit.point;
				float into = Vector3.Dot(m_Velocity, hit.normal);
				if (into < 0f) m_Velocity -= hit.normal * into;
				move = move * (1f - hit.distance / length);
				move -= hit.normal * Vector3.Dot(move, hit.normal);
				if (!touching.Contains(hit.collider)) touching.Add(hit.collider);
				if (!m_Touching.Contains(hit.collider)) Collide(own, hit);
			}
			if (moving) transform.position = pos;
			m_Touching = touching;
		}

		// OnCollisionEnter to both objects, each told about the other's collider.
		void Collide(Collider own, RaycastHit hit)
		{
			Collider other = hit.collider;
			var contact = new ContactPoint { m_Point = hit.point, m_Normal = hit.normal };
			Physics.Send(own, "OnCollisionEnter", new Collision { m_Collider = other, m_Contacts = new[] { contact } });
			Physics.Send(other, "OnCollisionEnter", new Collision { m_Collider = own, m_Contacts = new[] { contact } });
		}

		// OnTriggerEnter / OnTriggerExit when the body's position comes into or leaves a trigger volume.
		internal void CheckTriggers()
		{
			Collider own = OwnCollider(false);
			if (own == null) { m_Inside.Clear(); return; }
			var inside = new List<Collider>();
			Vector3 p = transform.position;
			foreach (Collider c in Engine.Live<Collider>())
				if (c.enabled && c.isTrigger && !Collider.IsUnder(c.transform, transform) && c.Contains(p)) inside.Add(c);
			foreach (Collider c in m_Inside)
				if (!inside.Contains(c) && c && c.enabled && c.gameObject.activeInHierarchy)
				{
					Physics.Send(own, "OnTriggerExit", c);
					Physics.Send(c, "OnTriggerExit", own);
				}
			foreach (Collider c in inside)
				if (!m_Inside.Contains(c))
				{
					Physics.Send(own, "OnTriggerEnter", c);
					Physics.Send(c, "OnTriggerEnter", own);
				}
			m_Inside = inside;
		}
	}
}
