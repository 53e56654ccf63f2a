// Stand-in for Unity's engine: what Object.Instantiate does (clones a hierarchy with its components' serialized
// fields; references into the cloned hierarchy point into the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Engine.CallOn(copy, "Awake", null); Engine.CallOn(copy, "OnEnable", null); }
                return copy;
            }
            int scene = parent != null ? parent.gameObject.sceneHandle : Engine.buildingScene ?? Engine.activeScene;
            var root = Engine.Build(scene, () =>
            {
                var go = CloneTree(source, null, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                var t = go.transform;
                go.name = source.name + "(Clone)";
                if (source.transform.parentTransform != null && (parent == null || worldStays))
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                    t.localScale = source.transform.lossyScale;
                }
                if (parent != null) t.SetParent(parent, worldStays);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                return go;
            });
            Engine.SyncHierarchy(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            foreach (var c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var copy = Engine.CreateComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToArray()) CloneTree(child.gameObject, t, map);
            return go;
        }

        /// <summary>Copies the fields declared below the engine's base classes: for the game's types the ones
        /// Unity serializes (public or [SerializeField]), for the stand-ins' own components all but delegates.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType);
                    if (!engineType && !serialized) continue;
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
        }

        static bool Serializable(Type type)
        {
            // Every struct counts as serializable here, so a public field of a struct type without
            // [Serializable] is copied to the clone as it stands, whereas Unity does not serialize
            // such a field and leaves it at its default.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string) return value;
            var type = value.GetType();
            if (type.IsValueType)
            {
                // A serialized struct is copied field by field, so that its references into the hierarchy point
                // into the clone too.
                if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            // The map keeps shared references shared: a [Serializable] class object reached from
            // two fields becomes one copy in the clone, whereas Unity serializes such objects by
            // value and gives each field its own copy.
            if (map.TryGetValue(value, out var mapped)) return mapped;
            // A UnityEvent listener on a component of the cloned hierarchy calls the clone's component.
            if (value is Delegate d && d.Target != null && map.TryGetValue(d.Target, out var target)) return Delegate.CreateDelegate(d.GetType(), target, d.Method);
            if (value is Object) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = clone;
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
