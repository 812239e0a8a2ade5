// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public Component() { go = EngineHost.pendingOwner; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go != null ? go.tr : null; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled { get { return on; } set { on = value; } }
		public bool isActiveAndEnabled { get { return on && (object)go != null && go.activeInHierarchy; } }
	}

	/// <summary>
	/// Only the string forms of StartCoroutine exist here, while Unity's MonoBehaviour also starts
	/// one from an IEnumerator and has StopCoroutine and Invoke.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = EngineHost.Call(this, methodName, value, true, false);
			if (r is IEnumerator) return EngineHost.StartCoroutine(this, (IEnumerator)r);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
	}
}
