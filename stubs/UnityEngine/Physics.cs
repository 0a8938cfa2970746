// Stand-in for the Unity engine: a plain 2D physics step with its contact messages.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public float mass = 1f;
		public float gravityScale = 1f;
		public float drag;
		public Vector2 velocity;
		Vector2 Force;
		bool Sleeping;

		public void AddForce(Vector2 force)
		{
			Force += force;
		}

		public void Sleep()
		{
			// A sleeping body stays fixed until WakeUp is called, unlike Unity, where a contact
			// wakes it.
			Sleeping = true;
		}

		public void WakeUp()
		{
			Sleeping = false;
		}

		// A missing or sleeping body stays put.
		internal static float InverseMass(Rigidbody2D Body)
		{
			return Body == null || Body.Sleeping ? 0f : 1f / Body.mass;
		}

		internal static void Shift(Rigidbody2D Body, Vector2 Move, Vector2 Speed)
		{
			if (Body != null)
			{
				Body.transform.position += (Vector3)Move;
				Body.velocity += Speed;
			}
		}

		internal static void Simulate()
		{
			float Delta = Time.fixedDeltaTime;
			foreach (Rigidbody2D Body in Application.Live<Rigidbody2D>())
			{
				if (!Body.Sleeping)
				{
					Body.velocity += (Body.Force / Body.mass + new Vector2(0, -9.81f * Body.gravityScale)) * Delta;
					Body.velocity = Body.velocity / (1f + Body.drag * Delta);
					Body.transform.position += (Vector3)(Body.velocity * Delta);
				}
				Body.Force = new Vector2(0, 0);
			}

			for (int i = 0; i < 4; ++i)
			{
				Application.Live<DistanceJoint2D>().ForEach(J => J.Solve());
			}

			Collider2D[] Colliders = Application.Live<Collider2D>().Where(C => C.enabled).ToArray();
			for (int i = 0; i < Colliders.Length; ++i)
			{
				for (int j = i + 1; j < Colliders.Length; ++j)
				{
					Collider2D.Touch(Colliders[i], Colliders[j]);
				}
			}
		}
	}

	public class DistanceJoint2D : Component
	{
		public float distance = 1f;
		public Rigidbody2D connectedBody;

		// Moves both bodies back to the distance, each in inverse proportion to its mass, and their velocities with them.
		internal void Solve()
		{
			Rigidbody2D Body = rigidbody2D;
			float WeightA = Rigidbody2D.InverseMass(Body);
			float WeightB = Rigidbody2D.InverseMass(connectedBody);
			Vector2 Offset = connectedBody.transform.position - transform.position;
			float Length = Offset.magnitude;
			if (WeightA + WeightB == 0 || Length == 0)
			{
				return;
			}

			Vector2 Move = Offset * ((Length - distance) / Length / (WeightA + WeightB));
			Rigidbody2D.Shift(Body, Move * WeightA, Move * (WeightA / Time.fixedDeltaTime));
			Rigidbody2D.Shift(connectedBody, -Move * WeightB, -Move * (WeightB / Time.fixedDeltaTime));
		}
	}

	public class Collision2D
	{
		public GameObject gameObject;
	}

	// Any collider but a circle is taken as the box of its object's scale.
	public class Collider2D : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal virtual float Radius
		{
			get { return 0f; }
		}

		Vector2 Extents
		{
			get { return Radius > 0 ? new Vector2(Radius, Radius) : (Vector2)transform.localScale * 0.5f; }
		}

		internal static void Touch(Collider2D A, Collider2D B)
		{
			Rigidbody2D BodyA = A.rigidbody2D;
			Rigidbody2D BodyB = B.rigidbody2D;
			if (BodyA == null && BodyB == null)
			{
				return;
			}

			Vector2 Offset = B.transform.position - A.transform.position;
			Vector2 Normal = new Vector2(0, 1);
			float Depth;
			if (A.Radius > 0 && B.Radius > 0)
			{
				float Length = Offset.magnitude;
				Depth = A.Radius + B.Radius - Length;
				Normal = Length > 0 ? Offset / Length : Normal;
			}
			else
			{
				Vector2 Overlap = A.Extents + B.Extents - new Vector2(Math.Abs(Offset.x), Math.Abs(Offset.y));
				Depth = Math.Min(Overlap.x, Overlap.y);
				Normal = Overlap.x < Overlap.y ? new Vector2(Offset.x < 0 ? -1 : 1, 0) : new Vector2(0, Offset.y < 0 ? -1 : 1);
			}
			if (Depth <= 0)
			{
				return;
			}

			// Only the Stay messages are sent, once per step for each overlapping pair, while
			// Unity also sends the Enter and Exit messages.
			if (A.isTrigger || B.isTrigger)
			{
				Application.Send(A.gameObject.Components, "OnTriggerStay2D", B);
				Application.Send(B.gameObject.Components, "OnTriggerStay2D", A);
				return;
			}

			float WeightA = Rigidbody2D.InverseMass(BodyA);
			float WeightB = Rigidbody2D.InverseMass(BodyB);
			if (WeightA + WeightB > 0)
			{
				Vector2 VelocityA = BodyA == null ? new Vector2(0, 0) : BodyA.velocity;
				Vector2 VelocityB = BodyB == null ? new Vector2(0, 0) : BodyB.velocity;
				Vector2 Apart = Normal * (Depth / (WeightA + WeightB));
				Vector2 Closing = Normal * (Math.Min(0f, Vector2.Dot(VelocityB - VelocityA, Normal)) / (WeightA + WeightB));
				Rigidbody2D.Shift(BodyA, -Apart * WeightA, Closing * WeightA);
				Rigidbody2D.Shift(BodyB, Apart * WeightB, -Closing * WeightB);
			}
			Application.Send(A.gameObject.Components, "OnCollisionStay2D", new Collision2D { gameObject = B.gameObject });
			Application.Send(B.gameObject.Components, "OnCollisionStay2D", new Collision2D { gameObject = A.gameObject });
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override float Radius
		{
			get { return radius * Math.Abs(transform.localScale.x); }
		}
	}

	public class PolygonCollider2D : Collider2D
	{
	}

	// Not used by the scripts: the host's ground.
	public class BoxCollider2D : Collider2D
	{
	}
}
