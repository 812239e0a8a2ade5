// Stand-in for the Unity engine: Object (fake null, Instantiate, Destroy) and small shared types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool isDestroyed;
		string objName = "";

		public string name
		{
			get { Component c = this as Component; return (object)c != null && (object)c.go != null ? c.go.name : objName; }
			set { Component c = this as Component; if ((object)c != null && (object)c.go != null) c.go.name = value; else objName = value; }
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return o is Object other ? this == other : false; }

		static bool Dead(Object o) { return (object)o == null || o.isDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) EngineHost.pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.scaledTime + t)); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		/// <summary>
		/// The body is empty, so nothing is marked to survive a scene load; in Unity the target's
		/// root object is kept across loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> r = new List<T>();
			foreach (Object o in FindAll(typeof(T))) r.Add((T)o);
			return r.ToArray();
		}
		static List<Object> FindAll(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r;
		}

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++nextId;
			return o;
		}
	}

	// Instantiate: copies a GameObject hierarchy; references inside the copy point at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, bool placed, Vector3 pos, Quaternion rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
			if ((object)srcRoot == null)
			{
				// Objects that are neither GameObjects nor components get a memberwise copy here,
				// so their reference-typed fields stay shared with the original, while Unity
				// copies such an object through serialisation.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> srcComps = new List<Component>();
			GameObject root = CloneTree(srcRoot, null, map, srcComps);
			root.name = srcRoot.name + "(Clone)";
			root.transform.localPosition = placed ? pos : srcRoot.transform.position;
			root.transform.localRotation = placed ? rot : srcRoot.transform.rotation;
			foreach (Component s in srcComps) CopyFields(s, map[s], s.GetType(), map, 0);
			EngineHost.Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> srcComps)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.selfActive = src.selfActive;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
			if ((object)parent != null) { dt.parentT = parent; parent.children.Add(dt); }
			foreach (Component c in src.comps)
			{
				if (c is Transform) continue;
				Component n = EngineHost.Create(c.GetType(), dst);
				if (c is Behaviour) ((Behaviour)n).on = ((Behaviour)c).on;
				map[c] = n;
				srcComps.Add(c);
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, dt, map, srcComps);
			return dst;
		}

		static bool IsEngineBase(Type t) { return t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Object) || t == typeof(object); }

		// Stand-in types (this assembly) copy every field; game types copy what Unity serialises.
		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool all = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || (!all && !Serialised(f))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, all, depth));
				}
			}
		}

		static bool Serialised(FieldInfo f)
		{
			if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			// Non-public fields are never copied here, not even those marked SerializeField, which
			// Unity's Instantiate does copy.
			if (!f.IsPublic) return false;
			return SerialisableType(f.FieldType, true);
		}

		static bool IsSerialisable(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

		static bool SerialisableType(Type t, bool allowList)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowList && t.GetArrayRank() == 1 && SerialisableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowList && SerialisableType(t.GetGenericArguments()[0], false);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return IsSerialisable(t) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, all, depth), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, all, depth));
				return n;
			}
			if (!all && IsSerialisable(t) && depth < 7 && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, t, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	public class YieldInstruction { }
	public class AsyncOperation : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int frame;
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
