// Stand-in for the Unity engine (UnityEngine): plain physics. Colliders are boxes or spheres in world space;
// raycasts test them; a moving rigidbody that overlaps another collider sends OnCollisionEnter/Stay/Exit and is
// stopped at it; a rigidbody on WheelColliders moves by a plain model from their motor, brake and steer values;
// a CharacterJoint carries its connected body along. There is no solver beyond that. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class PhysicMaterial : Object { }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool detectCollisions = true;
		public RigidbodyInterpolation interpolation;
		public Vector3 centerOfMass;
		[NonSerialized] public Vector3 velocity;
		[NonSerialized] public Vector3 angularVelocity;
		[NonSerialized] internal Vector3 force, acceleration;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: acceleration += f; break;
				case ForceMode.Impulse: velocity += f / Mass; break;
				default: velocity += f; break;
			}
		}
		public void AddForceAtPosition(Vector3 f, Vector3 at) { AddForceAtPosition(f, at, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 at, ForceMode mode)
		{
			AddForce(f, mode);
			Vector3 torque = Vector3.Cross(at - transform.TransformPoint(centerOfMass), f);
			// Torque is divided by mass and damped by 0.1 rather than by an inertia tensor as in
			// Unity, so spin from off-centre forces only roughly matches the engine.
			angularVelocity += torque / Mass * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f) * 0.1f;
		}
		/// <summary>
		/// Torque here is divided by mass alone; Unity uses the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += torque / Mass * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f); }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }

		internal float Mass { get { return Mathf.Max(mass, 0.0001f); } }
	}

	public class Collider : Component
	{
		public bool isTrigger;
		/// <summary>
		/// This material is never read: landing keeps 90% of horizontal speed and drops vertical
		/// speed to zero whatever the friction or bounciness, unlike Unity.
		/// </summary>
		public PhysicMaterial sharedMaterial;
		bool colliderEnabled = true;

		public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		/// <summary>World-space box: centre, half sizes along the object's axes, rotation.</summary>
		internal virtual void Box(out Vector3 center, out Vector3 half, out Quaternion rot)
		{
			// Colliders without their own shape, MeshCollider included, are tested as the box of
			// the mesh bounds (or a unit cube with no mesh), while Unity's MeshCollider tests the
			// mesh's triangles.
			Bounds b = GetComponent<MeshFilter>() != null && GetComponent<MeshFilter>().sharedMesh != null ? GetComponent<MeshFilter>().sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			center = transform.TransformPoint(b.center);
			half = Vector3.Scale(b.extents, Abs(transform.lossyScale));
			rot = transform.rotation;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		public Bounds bounds
		{
			get
			{
				Vector3 c, h; Quaternion r;
				Box(out c, out h, out r);
				Bounds b = new Bounds(c, Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(c + r * new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Box(out Vector3 c, out Vector3 half, out Quaternion rot)
		{
			c = transform.TransformPoint(center);
			half = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
			rot = transform.rotation;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal float WorldRadius { get { Vector3 s = Abs(transform.lossyScale); return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)); } }

		internal override void Box(out Vector3 c, out Vector3 half, out Quaternion rot)
		{
			c = transform.TransformPoint(center);
			half = Vector3.one * WorldRadius;
			rot = Quaternion.identity;
		}
	}

	public class MeshCollider : Collider { }

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float force;
		public float forwardSlip;
		public float sidewaysSlip;
	}

	/// <summary>A wheel: a ray down from its centre, and the motor, brake and steer values the body model reads.</summary>
	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		[NonSerialized] public float motorTorque;
		[NonSerialized] public float brakeTorque;
		[NonSerialized] public float steerAngle;
		[NonSerialized] internal float wheelRpm;
		[NonSerialized] internal float slip;

		public float rpm { get { return wheelRpm; } }

		public bool isGrounded { get { WheelHit hit; return GetGroundHit(out hit); } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			RaycastHit ray;
			Rigidbody own = attachedRigidbody;
			Vector3 origin = transform.TransformPoint(center);
			if (!Physics.Cast(origin, -transform.up, out ray, radius + suspensionDistance + 0.05f, Physics.DefaultRaycastLayers, c => c.attachedRigidbody != own || own == null))
				return false;
			hit.collider = ray.collider;
			hit.point = ray.point;
			hit.normal = ray.normal;
			// Unlike Unity, forwardSlip comes only from braking, sidewaysSlip stays 0, and force
			// is the body's weight shared equally among its wheels, not a suspension force.
			hit.forwardSlip = slip;
			hit.force = own != null ? own.Mass * -Physics.gravity.y / Mathf.Max(own.GetComponentsInChildren<WheelCollider>().Length, 1) : 0f;
			return true;
		}

		internal override void Box(out Vector3 c, out Vector3 half, out Quaternion rot)
		{
			c = transform.TransformPoint(center);
			half = Vector3.zero;
			rot = transform.rotation;
		}
	}

	public struct SoftJointLimit
	{
		public float limit;
		public float bounciness;
		public float spring;
		public float damper;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
		public bool autoConfigureConnectedAnchor = true;
		public Vector3 connectedAnchor;
		/// <summary>
		/// Neither break value is read anywhere, so joints never break in this version; in Unity a
		/// joint whose force or torque exceeds these limits breaks.
		/// </summary>
		public float breakForce = Mathf.Infinity;
		public float breakTorque = Mathf.Infinity;
		public bool enableCollision;
	}

	public class CharacterJoint : Joint
	{
		public Vector3 swingAxis = Vector3.up;
		public SoftJointLimit lowTwistLimit;
		public SoftJointLimit highTwistLimit;
		public SoftJointLimit swing1Limit;
		public SoftJointLimit swing2Limit;
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly HashSet<int> ignoredLayers = new HashSet<int>();

		/// <summary>The project's layer collision matrix: colliders on these two layers pass through each other.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			foreach (int pair in new[] { layer1 * 32 + layer2, layer2 * 32 + layer1 })
				if (ignore) ignoredLayers.Add(pair); else ignoredLayers.Remove(pair);
		}

		static IEnumerable<Collider> Active()
		{
			return Engine.FindObjects(typeof(Collider)).Cast<Collider>().Where(c => c.enabled);
		}

		internal static void Forget(Component c)
		{
			touching.RemoveWhere(p => p.Key == (object)c || p.Value == (object)c);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			return Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, out hit, maxDistance, layerMask, c => true);
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, Func<Collider, bool> filter)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Active())
			{
				// Triggers are always skipped here, while Unity raycasts hit trigger colliders by
				// default (Physics.queriesHitTriggers is true unless changed).
				if (c is WheelCollider || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0 || !filter(c))
					continue;
				float t;
				Vector3 normal;
				if (Intersect(c, origin, dir, out t, out normal) && t <= best)
				{
					best = t;
					found = true;
					hit = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
				}
			}
			return found;
		}

		static bool Intersect(Collider c, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.up;
			Vector3 center, half; Quaternion rot;
			c.Box(out center, out half, out rot);
			if (c is SphereCollider)
			{
				float r = ((SphereCollider)c).WorldRadius;
				Vector3 oc = origin - center;
				float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r;
				float disc = b * b - q;
				if (q <= 0f || disc < 0f)
					return false;
				t = -b - Mathf.Sqrt(disc);
				if (t < 0f)
					return false;
				normal = (origin + dir * t - center).normalized;
				return true;
			}
			Quaternion inv = Quaternion.Inverse(rot);
			Vector3 o = inv * (origin - center), d = inv * dir;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1E-9f)
				{
					if (o[i] < -half[i] || o[i] > half[i])
						return false;
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			if (tMin < 0f || axis < 0)
				return false;
			t = tMin;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = rot * n;
			return true;
		}

		// ---- the step ----

		internal static void Simulate(float dt)
		{
			List<Rigidbody> bodies = Engine.FindObjects(typeof(Rigidbody)).Cast<Rigidbody>().ToList();
			List<Collider> colliders = Active().Where(c => !(c is WheelCollider)).ToList();
			foreach (Rigidbody rb in bodies)
			{
				if (rb.isKinematic)
				{
					rb.force = rb.acceleration = Vector3.zero;
					continue;
				}
				WheelCollider[] wheels = rb.GetComponentsInChildren<WheelCollider>().Where(w => w.enabled).ToArray();
				if (wheels.Length > 0)
					Drive(rb, wheels, dt);
				else
					Fall(rb, colliders, dt);
				rb.force = rb.acceleration = Vector3.zero;
				if (rb.detectCollisions)
					Collide(rb, colliders);
			}
			foreach (Joint joint in Engine.FindObjects(typeof(Joint)).Cast<Joint>())
				Carry(joint);
			SendExits(colliders);
		}

		/// <summary>A car: speed along its heading from the wheels' motor and brake torque, turning by the steered wheels.</summary>
		static void Drive(Rigidbody rb, WheelCollider[] wheels, float dt)
		{
			Transform t = rb.transform;
			Vector3 forward = t.forward;
			float speed = Vector3.Dot(rb.velocity, forward);
			float drive = 0f, brake = 0f, steer = 0f, steered = 0f;
			float front = float.NegativeInfinity, rear = float.PositiveInfinity;
			foreach (WheelCollider w in wheels)
			{
				float r = Mathf.Max(w.radius, 0.05f);
				drive += w.motorTorque / r;
				brake += Mathf.Abs(w.brakeTorque) / r;
				if (Mathf.Abs(w.steerAngle) > 0.01f) { steer += w.steerAngle; steered++; }
				float z = t.InverseTransformPoint(w.transform.TransformPoint(w.center)).z;
				front = Mathf.Max(front, z);
				rear = Mathf.Min(rear, z);
			}
			float mass = rb.Mass;
			speed += (drive / mass + Vector3.Dot(rb.force / mass + rb.acceleration, forward)) * dt;
			float stop = (brake / mass + 0.3f + rb.drag * Mathf.Abs(speed)) * dt;
			speed = Mathf.Abs(speed) <= stop ? 0f : speed - Mathf.Sign(speed) * stop;
			if (steered > 0f && Mathf.Abs(speed) > 0.001f)
			{
				float wheelbase = Mathf.Max(front - rear, 0.5f);
				float yaw = speed / wheelbase * Mathf.Tan(steer / steered * Mathf.Deg2Rad) * Mathf.Rad2Deg * dt;
				t.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * t.rotation;
			}
			float fall = rb.velocity.y - Vector3.Dot(rb.velocity, forward) * forward.y;
			rb.velocity = t.forward * speed;
			rb.angularVelocity = Vector3.zero;
			t.position += rb.velocity * dt;
			// the wheels rest on what is below them: the body falls while none touches and is lifted out when sunk
			float gap = float.PositiveInfinity;
			foreach (WheelCollider w in wheels)
			{
				RaycastHit hit;
				if (Cast(w.transform.TransformPoint(w.center), Vector3.down, out hit, 50f, DefaultRaycastLayers, c => c.attachedRigidbody != rb))
					gap = Mathf.Min(gap, hit.distance - w.radius);
			}
			if (gap > 0.01f)
			{
				fall += (rb.useGravity ? gravity.y : 0f) * dt;
				t.position += Vector3.up * Mathf.Max(fall * dt, -gap);
				rb.velocity += Vector3.up * (fall * dt < -gap ? 0f : fall);
			}
			else if (gap < -0.01f)
				t.position += Vector3.up * -gap;
			foreach (WheelCollider w in wheels)
			{
				w.wheelRpm = speed / (2f * Mathf.PI * Mathf.Max(w.radius, 0.05f)) * 60f;
				w.slip = brake > 0f && Mathf.Abs(speed) > 1f ? Mathf.Clamp01(brake / mass / 10f) : 0f;
			}
		}

		/// <summary>A loose body: forces, gravity and drag move it, and it comes to rest on what is below it.</summary>
		static void Fall(Rigidbody rb, List<Collider> colliders, float dt)
		{
			Transform t = rb.transform;
			rb.velocity += (rb.force / rb.Mass + rb.acceleration + (rb.useGravity ? gravity : Vector3.zero)) * dt;
			rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
			rb.angularVelocity *= Mathf.Clamp01(1f - rb.angularDrag * dt);
			Vector3 step = rb.velocity * dt;
			if (step.y < 0f)
			{
				Collider own = rb.GetComponentInChildren<Collider>();
				float bottom = own != null ? t.position.y - own.bounds.min.y : 0f;
				RaycastHit hit;
				if (Cast(t.position, Vector3.down, out hit, bottom - step.y, DefaultRaycastLayers, c => c.attachedRigidbody != rb))
				{
					step.y = -(hit.distance - bottom);
					rb.velocity = new Vector3(rb.velocity.x * 0.9f, 0f, rb.velocity.z * 0.9f);
				}
			}
			t.position += step;
			if (rb.angularVelocity.sqrMagnitude > 1E-8f)
				t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity) * t.rotation;
		}

		static void Collide(Rigidbody rb, List<Collider> colliders)
		{
			Collider[] own = colliders.Where(c => c.attachedRigidbody == rb).ToArray();
			foreach (Collider mine in own)
				foreach (Collider other in colliders)
				{
					// Trigger pairs are skipped and no OnTriggerEnter, OnTriggerStay or
					// OnTriggerExit is ever sent, whereas Unity sends those messages for
					// overlapping triggers.
					if (other.attachedRigidbody == rb || mine.isTrigger || other.isTrigger || ignoredLayers.Contains(mine.gameObject.layer * 32 + other.gameObject.layer))
						continue;
					var pair = new KeyValuePair<Collider, Collider>(mine, other);
					Vector3 normal;
					float depth;
					if (!Overlap(mine, other, out normal, out depth, 0f))
						continue;
					Rigidbody otherBody = other.attachedRigidbody;
					Vector3 relative = rb.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);
					bool first = touching.Add(pair);
					touching.Add(new KeyValuePair<Collider, Collider>(other, mine));
					Vector3 point = (mine.bounds.center + other.bounds.center) * 0.5f;
					Report(mine, other, normal, point, relative, first ? "OnCollisionEnter" : "OnCollisionStay");
					// Mostly vertical contacts are reported but not resolved here; resting on the
					// ground comes only from the downward casts in Fall and Drive, while Unity's
					// solver resolves every contact.
					if (Mathf.Abs(normal.y) > 0.7f)
						continue;
					float into = Vector3.Dot(rb.velocity, normal);
					if (into >= 0f)
						continue;
					if (otherBody != null && !otherBody.isKinematic)
					{
						float share = rb.Mass / (rb.Mass + otherBody.Mass);
						otherBody.velocity += normal * into * share;
						rb.velocity -= normal * into * (1f - share);
					}
					else
					{
						rb.velocity -= normal * into;
						rb.transform.position += normal * depth;
					}
				}
		}

		static void Report(Collider mine, Collider other, Vector3 normal, Vector3 point, Vector3 relative, string message)
		{
			Collision toMine = new Collision { collider = other, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = mine, otherCollider = other } } };
			Collision toOther = new Collision { collider = mine, relativeVelocity = -relative, contacts = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = other, otherCollider = mine } } };
			Engine.SendToObject(Receiver(mine), message, toMine);
			Engine.SendToObject(Receiver(other), message, toOther);
		}

		static GameObject Receiver(Collider c)
		{
			Rigidbody rb = c.attachedRigidbody;
			return rb != null ? rb.gameObject : c.gameObject;
		}

		static void SendExits(List<Collider> colliders)
		{
			foreach (var pair in touching.ToList())
			{
				if (pair.Key.destroyed || pair.Value.destroyed || !colliders.Contains(pair.Key) || !colliders.Contains(pair.Value) || !Overlap(pair.Key, pair.Value, out _, out _, 0.05f))
				{
					touching.Remove(pair);
					if (!pair.Key.destroyed && !pair.Value.destroyed && pair.Key.attachedRigidbody != null)
						Engine.SendToObject(Receiver(pair.Key), "OnCollisionExit", new Collision { collider = pair.Value, contacts = new ContactPoint[0] });
				}
			}
		}

		/// <summary>Oriented boxes (spheres by their closest point), separating axis test; normal points from other to mine.</summary>
		static bool Overlap(Collider mine, Collider other, out Vector3 normal, out float least, float margin)
		{
			Vector3 ca, ha, cb, hb; Quaternion ra, rb;
			mine.Box(out ca, out ha, out ra);
			other.Box(out cb, out hb, out rb);
			normal = Vector3.up;
			least = 0f;
			if (mine is SphereCollider || other is SphereCollider)
			{
				bool mineSphere = mine is SphereCollider;
				Vector3 sc = mineSphere ? ca : cb, bc = mineSphere ? cb : ca, bh = mineSphere ? hb : ha;
				Quaternion br = mineSphere ? rb : ra;
				float r = mineSphere ? ((SphereCollider)mine).WorldRadius : ((SphereCollider)other).WorldRadius;
				float rOther = (mine is SphereCollider && other is SphereCollider) ? ((SphereCollider)other).WorldRadius : 0f;
				if (rOther > 0f) bh = Vector3.zero;
				Vector3 local = Quaternion.Inverse(br) * (sc - bc);
				Vector3 closest = bc + br * new Vector3(Mathf.Clamp(local.x, -bh.x, bh.x), Mathf.Clamp(local.y, -bh.y, bh.y), Mathf.Clamp(local.z, -bh.z, bh.z));
				Vector3 d = sc - closest;
				if (d.magnitude > r + rOther + margin)
					return false;
				least = r + rOther - d.magnitude;
				Vector3 n = d.sqrMagnitude > 1E-8f ? d.normalized : (sc - bc).normalized;
				normal = mineSphere ? n : -n;
				return true;
			}
			Vector3[] axesA = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward };
			Vector3[] axesB = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
			List<Vector3> axes = new List<Vector3>(axesA.Concat(axesB));
			foreach (Vector3 a in axesA)
				foreach (Vector3 b in axesB)
				{
					Vector3 c = Vector3.Cross(a, b);
					if (c.sqrMagnitude > 1E-6f)
						axes.Add(c.normalized);
				}
			Vector3 between = ca - cb;
			least = float.PositiveInfinity;
			foreach (Vector3 axis in axes)
			{
				float pa = Mathf.Abs(Vector3.Dot(axesA[0], axis)) * ha.x + Mathf.Abs(Vector3.Dot(axesA[1], axis)) * ha.y + Mathf.Abs(Vector3.Dot(axesA[2], axis)) * ha.z;
				float pb = Mathf.Abs(Vector3.Dot(axesB[0], axis)) * hb.x + Mathf.Abs(Vector3.Dot(axesB[1], axis)) * hb.y + Mathf.Abs(Vector3.Dot(axesB[2], axis)) * hb.z;
				float dist = Vector3.Dot(between, axis);
				float depth = pa + pb + margin - Mathf.Abs(dist);
				if (depth <= 0f)
					return false;
				if (depth - margin < least)
				{
					least = depth - margin;
					normal = dist >= 0f ? axis : -axis;
				}
			}
			return true;
		}

		/// <summary>The connected body follows: its connected anchor is put on this body's anchor, heading towards it.</summary>
		static void Carry(Joint joint)
		{
			// Twist and swing limits, axis and spring values are ignored: the connected body is
			// moved straight onto the anchor and given this body's velocity, whereas Unity
			// simulates the joint within its limits.
			Rigidbody other = joint.connectedBody;
			if (other == null)
				return;
			Transform t = other.transform;
			Vector3 hitch = joint.transform.TransformPoint(joint.anchor);
			Vector3 toHitch = hitch - t.position;
			toHitch.y = 0f;
			if (toHitch.sqrMagnitude > 1E-6f && Vector3.Dot(toHitch, t.forward) > 0f)
				t.rotation = Quaternion.LookRotation(toHitch.normalized, Vector3.up);
			t.position += hitch - t.TransformPoint(joint.connectedAnchor);
			other.velocity = joint.GetComponent<Rigidbody>() != null ? joint.GetComponent<Rigidbody>().velocity : Vector3.zero;
		}
	}
}
