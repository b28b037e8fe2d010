// A plain stand-in for the Unity engine, written from what the game's scripts call; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o) => Engine.destroyQueue.Add(o);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        /// Clones the object with its children and components; references inside the copy point into the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = original is Component c ? c.gameObject : original as GameObject;
            var copy = root.CloneTree(map);
            copy.name = root.name + "(Clone)";
            foreach (var o in map.Values)
            {
                o.Remap(map);
            }
            copy.transform.SetParent(parent, false);
            Engine.Awake(copy);
            return (T)map[original];
        }

        internal Object Clone()
        {
            var o = (Object)MemberwiseClone();
            o._id = ++_nextId;
            return o;
        }

        private void Remap(Dictionary<Object, Object> map)
        {
            for (var t = GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(this);
                    if (v is Object o && map.TryGetValue(o, out var mapped))
                    {
                        f.SetValue(this, mapped);
                    }
                    else if (v is UnityEventBase)
                    {
                        // A UnityEvent in the copy starts with no listeners here, while Unity's
                        // Instantiate keeps the original's persistent listeners.
                        f.SetValue(this, Activator.CreateInstance(v.GetType()));
                    }
                    else if (v is IList list && !v.GetType().IsArray)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var x in list)
                        {
                            copy.Add(x is Object xo && map.TryGetValue(xo, out var xm) ? xm : x);
                        }
                        f.SetValue(this, copy);
                    }
                }
            }
        }
    }

    public class GameObject : Object
    {
        private List<Component> _components = new();
        private bool _active = true;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag not defined in the project is
        /// set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)_components[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            _active = value;
            Engine.Awake(this);
        }

        public bool CompareTag(string value) => tag == value;

        /// A RectTransform added to a new object replaces its Transform.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform && _components.Count > 0)
            {
                _components[0] = c;
            }
            else
            {
                _components.Add(c);
            }
            Engine.Awake(this);
            return c;
        }

        internal void RemoveComponent(Component c) => _components.Remove(c);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            return new[] { GetComponent<T>() }.Concat(transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()))
                .FirstOrDefault(c => c != null);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var g = (GameObject)Clone();
            map[this] = g;
            Engine.objects.Add(g);
            g._components = _components.Select(c =>
            {
                var k = (Component)c.Clone();
                k.awoken = k.started = false;
                map[c] = k;
                return k;
            }).ToList();
            foreach (var child in transform.children)
            {
                child.gameObject.CloneTree(map);
            }
            return g;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it calls no OnEnable or OnDisable, as Unity would.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<(IEnumerator routine, int frame)> coroutines = new();

        /// Runs the routine up to its first yield now, then a step each frame after Update.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((routine, Time.frameCount));
            }
        }
    }

    public class ExecuteInEditMode : Attribute { }

    public class HideInInspector : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The range is discarded here, while Unity's RangeAttribute keeps it in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }
}
