// Stand-in for the Unity engine: GameObject (transform, components, name, tag, layer, active flag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true;
		internal bool isAsset;
		string tagName = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			EngineHost.objects.Add(this);
			tr = (Transform)EngineHost.Create(typeof(Transform), this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer; Unity rejects values outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws a UnityException for a tag that is
		/// not defined in the project.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; (object)t != null; t = t.parentT) if (!t.go.selfActive) return false;
				return true;
			}
		}
		internal bool InScene
		{
			get
			{
				if (isDestroyed) return false;
				Transform t = tr;
				while ((object)t.parentT != null) t = t.parentT;
				return !t.go.isAsset;
			}
		}

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			// No OnEnable or OnDisable message goes out when the active state changes, while Unity
			// sends them to the enabled scripts below this object.
			if (value) EngineHost.Activate(this);
			else EngineHost.StopInactiveCoroutines();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = EngineHost.Create(type, this);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && activeInHierarchy && InScene) EngineHost.Awake(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in comps) if (c is T) r.Add((T)(object)c);
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			Collect(this, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> r)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.comps) if (c is T) r.Add((T)(object)c);
			foreach (Transform child in go.tr.children) Collect(child.go, includeInactive, r);
		}

		public void SendMessage(string methodName) { EngineHost.SendTo(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineHost.SendTo(this, methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			for (Transform t = tr; (object)t != null; t = t.parentT)
				found |= EngineHost.SendTo(t.go, methodName, value, SendMessageOptions.DontRequireReceiver);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> r = new List<GameObject>();
			r.Add(root);
			for (int i = 0; i < r.Count; i++) foreach (Transform c in r[i].tr.children) r.Add(c.go);
			return r;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.tr;
				int i = path.Length - 1;
				while (i >= 0 && (object)t != null && t.go.name == path[i]) { t = t.parentT; i--; }
				if (i < 0 || (i == 0 && path[0] == "" && (object)t == null)) return go;
			}
			return null;
		}
	}
}
