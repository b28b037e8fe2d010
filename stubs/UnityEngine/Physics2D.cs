// A plain stand-in for the Unity engine's 2D physics and camera, written from what the game's scripts call; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// A box the size of the object's scale, flat in z, at the object's place.
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Bounds bounds
        {
            get
            {
                var size = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x, size.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collider2D collider;
        public Transform transform => collider.transform;
    }

    public enum RigidbodyType2D
    {
        Dynamic, Kinematic, Static
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public bool useFullKinematicContacts;

        /// <summary>
        /// Moves the transform at once, while Unity's MovePosition moves the body during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public struct LayerMask
    {
        /// The project's layers, by number.
        private static readonly string[] _layers = { "Default", "Mask" };
        public int value;

        public static int NameToLayer(string layerName) => Array.IndexOf(_layers, layerName);

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> _contacts = new();

        /// A point query: the callers cast with a zero direction and distance.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new()
        {
            collider = Object.FindObjectsOfType<Collider2D>()
                .FirstOrDefault(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.OverlapPoint(origin))
        };

        /// Sends exit, then enter and stay messages to both objects of each pair of enabled colliders that overlap in x and y.
        internal static void Step()
        {
            // Every overlapping enabled pair gets messages here, while Unity sends collision and
            // trigger messages only when at least one of the two has a Rigidbody2D.
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Bounds a = colliders[i].bounds, b = colliders[j].bounds;
                    if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach (var pair in _contacts.Where(p => !now.Contains(p)))
            {
                Contact(pair, "Exit2D");
            }
            foreach (var pair in now)
            {
                Contact(pair, _contacts.Contains(pair) ? "Stay2D" : "Enter2D");
            }
            _contacts = now;
        }

        private static void Contact((Collider2D a, Collider2D b) pair, string phase)
        {
            var trigger = pair.a.isTrigger || pair.b.isTrigger;
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (self)
                {
                    Engine.SendToAll(self.gameObject, (trigger ? "OnTrigger" : "OnCollision") + phase,
                        trigger ? other : new Collision2D { collider = other });
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// Orthographic: the screen's height spans twice orthographicSize world units around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unit = 2f * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * unit, c.y + (position.y - Screen.height / 2f) * unit, c.z + position.z);
        }
    }
}
