// Stand-in for Unity's physics (Physics, Rigidbody, colliders, Collision): nothing is simulated; bodies hold their values and casts hit nothing.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse = 1
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
        /// <summary>
        /// CheckCapsule always reports no overlap here and ignores layerMask; Unity's CheckCapsule
        /// tests the capsule against the scene's colliders in the masked layers.
        /// </summary>
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = -1) { return false; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        bool sleeping;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // Forces move nothing here; they only wake the body.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { sleeping = false; }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { sleeping = false; }
        public void AddTorque(Vector3 torque) { sleeping = false; }

        public void Sleep()
        {
            sleeping = true;
            velocity = Vector3.zero;
        }

        public bool IsSleeping() { return sleeping; }
    }

    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial material;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // Physics is not simulated: a plain collider is a unit box at its object.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    // The host builds one and sends it, e.g. SendMessage("OnCollisionEnter", collision).
    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            // With no contacts passed, one is made up at the collider's position, with the
            // normalized relativeVelocity as its normal; Unity's Collision gets its contacts from
            // the simulation.
            this.contacts = contacts.Length > 0 ? contacts : new[] { new ContactPoint { point = collider.transform.position, normal = relativeVelocity.normalized } };
        }

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }
}
