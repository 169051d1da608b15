// Stand-in for Unity's 2D physics: Rigidbody2D moved by velocity, gravity and forces in each fixed step, and
// Collider2D overlaps (boxes turned with their object against circles, axis-aligned against boxes; circles) sending OnTriggerEnter2D/Stay2D/Exit2D to both sides.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1;
		internal Vector2 force;
		float angle;

		public Vector2 position {
			get { return new Vector2(transform.position.x, transform.position.y); }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		// Degrees, not wrapped, as Unity keeps it; the transform turns with it.
		public float rotation {
			get { return angle; }
			set {
				angle = value;
				transform.rotation = Quaternion.Euler(0, 0, value);
			}
		}

		public void AddForce(Vector2 f) {
			force = new Vector2(force.x + f.x, force.y + f.y);
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;

		internal Vector2 Scale() {
			Vector3 s = transform.lossyScale;
			return new Vector2(Math.Abs(s.x), Math.Abs(s.y));
		}

		internal Vector2 Center() {
			Vector2 s = Scale();
			return new Vector2(transform.position.x + offset.x * s.x, transform.position.y + offset.y * s.y);
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	public static class Physics2D {
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Step(float dt) {
			foreach (Rigidbody2D body in EngineHost.LiveComponents<Rigidbody2D>()) {
				// Velocity changes by force times dt with no mass involved, as Unity's AddForce
				// would for a body of its default mass, 1.
				body.velocity = new Vector2(body.velocity.x + body.force.x * dt, body.velocity.y + (body.force.y - 9.81f * body.gravityScale) * dt);
				body.force = new Vector2(0, 0);
				body.position = new Vector2(body.position.x + body.velocity.x * dt, body.position.y + body.velocity.y * dt);
				if (body.angularVelocity != 0) {
					body.rotation += body.angularVelocity * dt;
				}
			}

			List<Collider2D> colliders = EngineHost.LiveComponents<Collider2D>().FindAll(c => c.enabled);
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.GetComponentInParent<Rigidbody2D>(), rb = b.GetComponentInParent<Rigidbody2D>();
					// Only trigger pairs are handled, unlike Unity, which makes non-trigger
					// colliders block each other and sends OnCollisionEnter2D.
					if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(a, b)) {
						bool stay = touching.Remove((a, b)) || touching.Remove((b, a));
						now.Add((a, b));
						Send(a, b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
						Send(b, a, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
					}
				}
			}
			foreach ((Collider2D a, Collider2D b) in touching) {
				if (colliders.Contains(a)) Send(a, b, "OnTriggerExit2D");
				if (colliders.Contains(b)) Send(b, a, "OnTriggerExit2D");
			}
			touching = now;
		}

		// To the collider's object and, if another, to its rigidbody's object.
		static void Send(Collider2D to, Collider2D other, string message) {
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D body = to.GetComponentInParent<Rigidbody2D>();
			if (body != null && body.gameObject != to.gameObject) {
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Overlap(Collider2D a, Collider2D b) {
			if (a is BoxCollider2D && b is CircleCollider2D) {
				return Overlap(b, a);
			}
			Vector2 ca = a.Center(), cb = b.Center(), sa = a.Scale(), sb = b.Scale();
			BoxCollider2D boxB = b as BoxCollider2D;
			if (a is CircleCollider2D) {
				float r = ((CircleCollider2D)a).radius * Math.Max(sa.x, sa.y);
				float dx, dy;
				if (boxB != null) {
					// the circle's centre in the box's own frame, turned with the box
					double turn = -b.transform.rotation.eulerAngles.z * Math.PI / 180;
					float lx = (float)((ca.x - cb.x) * Math.Cos(turn) - (ca.y - cb.y) * Math.Sin(turn));
					float ly = (float)((ca.x - cb.x) * Math.Sin(turn) + (ca.y - cb.y) * Math.Cos(turn));
					dx = lx - Math.Clamp(lx, -boxB.size.x * sb.x / 2, boxB.size.x * sb.x / 2);
					dy = ly - Math.Clamp(ly, -boxB.size.y * sb.y / 2, boxB.size.y * sb.y / 2);
				} else {
					r += ((CircleCollider2D)b).radius * Math.Max(sb.x, sb.y);
					dx = ca.x - cb.x;
					dy = ca.y - cb.y;
				}
				return dx * dx + dy * dy < r * r;
			}
			BoxCollider2D boxA = (BoxCollider2D)a;
			return Math.Abs(ca.x - cb.x) < (boxA.size.x * sa.x + boxB.size.x * sb.x) / 2
				&& Math.Abs(ca.y - cb.y) < (boxA.size.y * sa.y + boxB.size.y * sb.y) / 2;
		}
	}
}
