// Stand-in for Unity's Object: names, Unity's null semantics, Instantiate (deep copy of an object tree), Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsNull(this));

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        /// <summary>Destroys the object (a GameObject with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Host.QueueDestroy(obj);
            }
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Host.SceneObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    list.Add(go);
                }
                list.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            }
            return list.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }
    }

    /// <summary>Copies an object tree the way Instantiate does, pointing references inside the tree at the copies.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceGo = original is Component sc ? sc.gameObject : original as GameObject;
            if (sourceGo == null)
            {
                // An Object that is neither a GameObject nor a Component is handed back as is,
                // while Unity's Instantiate makes a new copy of such an object too.
                return original;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Host.suspended++;
            try
            {
                root = CopyTree(sourceGo, map);
                root.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, from.GetType(), map, 0);
                    }
                }
                if (parent != null)
                {
                    root.transform.SetParent(parent, false);
                }
            }
            finally
            {
                Host.suspended--;
            }
            Host.Refresh(root);
            return map[original] as Object;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelf = src.activeSelf;
            go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                if (c is Transform t)
                {
                    var nt = go.transform;
                    nt.localPosition = t.localPosition;
                    nt.localScale = t.localScale;
                    nt.localEulerAngles = t.localEulerAngles;
                    ((RectTransform)nt).sizeDelta = ((RectTransform)t).sizeDelta;
                    map[c] = nt;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Fields Unity serializes: public or [SerializeField], not static, const or readonly.</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized
                        && IsSerializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                // Nested collections such as arrays of arrays or List<List<int>> pass this check,
                // though Unity serializes neither, so only this stub copies their contents on
                // Instantiate.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            // Any struct counts as serializable here, while Unity requires a custom struct to
            // carry [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(type))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map, depth));
                }
                return copy;
            }
            // Nested plain class values deeper than eight levels become null here, while Unity's
            // own serialization depth limit is ten levels.
            if (depth > 8)
            {
                return null;
            }
            var type = value.GetType();
            var obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, obj, type, map, depth + 1);
            return obj;
        }
    }
}
