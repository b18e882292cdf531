// Stand-in for the Unity engine (Object.Instantiate's copy of serialized state): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
// Components are created fresh and their fields copied: all fields for types in this assembly, Unity's serialized
// fields (public or [SerializeField], not readonly/[NonSerialized], of serializable types) for others; references to
// objects inside the copied hierarchy are remapped to the copies; lists/arrays are copied element-wise; UnityEvents keep
// their persistent listeners (targets remapped) but not runtime listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
#pragma warning disable SYSLIB0050 // FieldAttributes.NotSerialized is how [NonSerialized] shows

namespace UnityEngine
{
    internal static partial class Cloner
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.IsNull(parent)) parent = null;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = asset;
                // Objects that are neither GameObjects nor components get every field copied here,
                // private and [NonSerialized] ones included. Unity's Instantiate copies only their
                // serialized fields and leaves the others at their initial values.
                CopyMembers(original, asset, original.GetType(), true, map);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy;
            EngineLoop.s_Suspend++;
            try
            {
                copy = CloneTree(src, map);
                foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component c && !(c is Transform)) CopyMembers(c, kv.Value, c.GetType(), false, map);
                copy.name = src.name + "(Clone)";
                Transform t = copy.m_Transform, st = src.m_Transform;
                Vector3 wp = st.position, ls = st.lossyScale; Quaternion wr = st.rotation;
                t.m_Parent = parent;
                if (parent != null) parent.m_Children.Add(t); else EngineLoop.s_Roots.Add(copy);
                if (setPose) { t.rotation = rot; t.position = pos; }
                else if (parent == null || worldStays)
                {
                    t.rotation = wr;
                    if (parent != null) { Vector3 ps = parent.lossyScale; t.m_LocalScale = new Vector3(ps.x == 0 ? 0 : ls.x / ps.x, ps.y == 0 ? 0 : ls.y / ps.y, ps.z == 0 ? 0 : ls.z / ps.z); }
                    t.position = wp;
                }
            }
            finally { EngineLoop.s_Suspend--; }
            EngineLoop.Refresh(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            Transform st = go.m_Transform;
            var c = new GameObject(go.name, st is RectTransform) { tag = go.tag, layer = go.layer };
            c.m_ActiveSelf = go.m_ActiveSelf;
            Transform t = c.m_Transform;
            map[go] = c; map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_AnchorMin = sr.m_AnchorMin; r.m_AnchorMax = sr.m_AnchorMax; r.m_Pivot = sr.m_Pivot;
                r.m_AnchoredPosition = sr.m_AnchoredPosition; r.m_SizeDelta = sr.m_SizeDelta; r.m_Z = sr.m_Z;
            }
            foreach (Component comp in go.m_Components)
            {
                if (comp is Transform) continue;
                var n = (Component)Activator.CreateInstance(comp.GetType(), true);
                if (comp is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                c.Attach(n);
                map[comp] = n;
            }
            foreach (Transform ch in st.m_Children)
            {
                GameObject cc = CloneTree(ch.m_GameObject, map);
                cc.m_Transform.m_Parent = t; t.m_Children.Add(cc.m_Transform);
            }
            return c;
        }

        static bool EngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ValueType);

        static void CopyMembers(object src, object dst, Type type, bool all, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !EngineBase(t); t = t.BaseType)
            {
                bool own = all || t.Assembly == s_Stubs;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!own && (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object x = Copy(f.GetValue(src), own, map);
                    if (x != Skip) f.SetValue(dst, x);
                }
            }
        }

        internal static object Remap(object v, Dictionary<object, object> map) => v is Object o && map.TryGetValue(o, out object r) ? r : v;

        static object Copy(object v, bool own, Dictionary<object, object> map)
        {
            // A null is copied as null here. Unity's serialization instead gives a serialized
            // field whose type is a [Serializable] custom class a new instance in place of null.
            if (v is null) return null;
            if (v is Object) return Remap(v, map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is UnityEventBase e) return map[v] = e.CloneRemapped(x => Remap(x, map));
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object x = Copy(a.GetValue(i), own, map); if (x == Skip) return Skip; na.SetValue(x, i); }
                return map[v] = na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) { object x = Copy(item, own, map); if (x == Skip) return Skip; nl.Add(x); }
                return map[v] = nl;
            }
            bool stub = t.Assembly == s_Stubs;
            bool user = !stub && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
            if (t.IsValueType)
            {
                if (stub || (own && !user)) return v;
                if (!user) return Skip;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                CopyMembers(v, box, t, false, map);
                return box;
            }
            if (!stub && !user) return Skip;
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            // The copy is registered before its fields are filled, so within one Instantiate call
            // every field that shared this object, and any cycle back to it, ends up pointing at
            // one copy. Unity serializes [Serializable] class instances inline, so each such field
            // gets a separate copy there.
            map[v] = n;
            CopyMembers(v, n, t, stub, map);
            return n;
        }
    }
}
