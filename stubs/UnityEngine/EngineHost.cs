// Stand-in for the Unity engine: the player loop, messages by name and play-mode resets, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static int frameCount;
		public static bool quitRequested;
		public static string PlayerPrefsFile = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static GameObject pendingOwner;
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// ---- runs ----

		public static void NewRun(params Assembly[] gameAssemblies)
		{
			foreach (GameObject go in objects) Kill(go);
			string prefsFile = PlayerPrefsFile;
			List<Assembly> asms = new List<Assembly> { typeof(EngineHost).Assembly };
			foreach (Assembly a in gameAssemblies) if (!asms.Contains(a)) asms.Add(a);
			ResetStatics(asms);
			PlayerPrefsFile = prefsFile;
			PlayerPrefs.Load();
		}

		static void ResetStatics(List<Assembly> asms)
		{
			List<Type> types = new List<Type>();
			foreach (Assembly a in asms)
				foreach (Type t in a.GetTypes())
					if (!t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false) && !t.Name.StartsWith("<")) types.Add(t);
			foreach (Type t in types)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsInitOnly) continue;
					try { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); } catch (Exception) { }
				}
			// Reflection will not run a static constructor twice, so a small method calls it again.
			foreach (Type t in types)
			{
				ConstructorInfo init = t.TypeInitializer;
				if (init == null) continue;
				try
				{
					DynamicMethod dm = new DynamicMethod("reinit", null, Type.EmptyTypes, t.Module, true);
					ILGenerator il = dm.GetILGenerator();
					il.Emit(OpCodes.Call, init);
					il.Emit(OpCodes.Ret);
					((Action)dm.CreateDelegate(typeof(Action)))();
				}
				catch (Exception e) { Debug.LogWarning("Reset of " + t.FullName + ": " + e.Message); }
			}
		}

		public static void RunFrame()
		{
			frameCount++;
			Input.Step();
			Time.frameDelta = Time.FrameSeconds * Time.timeScale;
			Time.scaledTime += Time.frameDelta;
			RunStarts();
			double step = Math.Round(Time.fixedDeltaTime, 6);
			// Fixed steps are not capped here, so one long frame runs every FixedUpdate pass that
			// fits; Unity limits how much time a frame may advance with Time.maximumDeltaTime.
			while (step > 0 && Time.fixedTimeD + step <= Time.scaledTime + 1e-5)
			{
				Time.fixedTimeD += step;
				Time.inFixed = true;
				try { RunStarts(); Broadcast("FixedUpdate"); }
				finally { Time.inFixed = false; }
			}
			RunStarts();
			Broadcast("Update");
			RunCoroutines();
			RunStarts();
			Broadcast("LateUpdate");
			RunDestroys();
		}

		public static IEnumerable<GameObject> AllGameObjects()
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in objects) if (go.InScene) r.Add(go);
			return r;
		}

		public static void RegisterResource(string name, Object asset)
		{
			resources[name] = asset;
			GameObject go = asset as GameObject;
			if ((object)go != null) go.transform.root.gameObject.isAsset = true;
		}

		// ---- input and screen ----

		public static void SetKey(KeyCode key, bool held) { Input.keys.Set(key, held); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetAcceleration(Vector3 a) { Input.accel = a; }
		public static void SetScreenSize(int w, int h) { Screen.w = w; Screen.h = h; }

		// ---- events from the host ----

		public static void Trigger(GameObject target, Collider other, string phase) { SendEvent(target, "OnTrigger" + phase, other); }
		public static void Collide(GameObject target, Collision collision, string phase) { SendEvent(target, "OnCollision" + phase, collision); }
		static void SendEvent(GameObject target, string message, object arg)
		{
			if (!target || !target.activeInHierarchy || !target.InScene) return;
			foreach (Component c in target.comps.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken && !mb.isDestroyed) Call(mb, message, arg, true, true);
			}
		}

		// ---- objects ----

		internal static Component Create(Type type, GameObject go)
		{
			GameObject prev = pendingOwner;
			pendingOwner = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { pendingOwner = prev; }
			c.go = go;
			go.comps.Add(c);
			return c;
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake", null, false, true);
		}

		// Runs Awake on scripts that have just become active in the scene.
		internal static void Activate(GameObject root)
		{
			if ((object)root == null || !root.activeInHierarchy || !root.InScene) return;
			foreach (GameObject go in GameObject.Subtree(root))
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.comps.ToArray())
					if (c is MonoBehaviour && !c.isDestroyed && go.activeInHierarchy) Awake((MonoBehaviour)c);
			}
		}

		/// <summary>
		/// Scripts destroyed here get no OnDisable or OnDestroy message, and the stub sends neither
		/// anywhere else; Unity sends both to the scripts of a destroyed object.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				if ((object)go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
				Kill(go);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component)
			{
				Component c = (Component)obj;
				c.go.comps.Remove(c);
				c.isDestroyed = true;
			}
			else obj.isDestroyed = true;
		}
		static void Kill(GameObject go)
		{
			foreach (GameObject g in GameObject.Subtree(go))
			{
				g.isDestroyed = true;
				foreach (Component c in g.comps) c.isDestroyed = true;
			}
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(p => p.Value <= Time.scaledTime + 1e-5);
			pendingDestroys.RemoveAll(p => p.Value <= Time.scaledTime + 1e-5);
			foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
			objects.RemoveAll(g => g.isDestroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- messages ----

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			int n = objects.Count;
			for (int i = 0; i < n; i++)
			{
				GameObject go = objects[i];
				if (go.isDestroyed || !go.activeInHierarchy || !go.InScene) continue;
				foreach (Component c in go.comps) if (c is MonoBehaviour) r.Add((MonoBehaviour)c);
			}
			return r;
		}

		static void RunStarts()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (go.isDestroyed || !go.activeInHierarchy || !go.InScene) continue;
				foreach (Component c in go.comps.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || !mb.awoken || mb.started || !mb.on || mb.isDestroyed || !go.activeInHierarchy) continue;
					mb.started = true;
					Call(mb, "Start", null, false, true);
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.started && mb.on && !mb.isDestroyed && mb.go.activeInHierarchy && Methods(mb.GetType(), message).Length > 0)
					Call(mb, message, null, false, true);
		}

		// Sends to every script on an active object; true if one had the method.
		internal static bool SendTo(GameObject go, string message, object value, SendMessageOptions options)
		{
			bool found = false;
			if (go.activeInHierarchy && !go.isDestroyed)
				foreach (Component c in go.comps.ToArray())
					if (c is MonoBehaviour && !c.isDestroyed && Methods(c.GetType(), message).Length > 0)
					{
						found = true;
						Call((MonoBehaviour)c, message, value, value != null, true);
					}
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + message + " has no receiver!");
			return found;
		}

		// The method by that name, public or private, declared by the script's class or one below MonoBehaviour.
		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] ms;
			if (byName.TryGetValue(name, out ms)) return ms;
			ms = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				List<MethodInfo> found = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1) found.Add(m);
				if (found.Count > 0) { ms = found.ToArray(); break; }
			}
			return byName[name] = ms;
		}

		// Calls a script method by name; a returned IEnumerator becomes a coroutine when asCoroutine is set.
		internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg, bool asCoroutine)
		{
			MethodInfo exact = null, zero = null, one = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; continue; }
				if (one == null) one = m;
				if (hasArg && exact == null && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) exact = m;
			}
			MethodInfo pick = exact ?? zero ?? one;
			if (pick == null) return null;
			if (pick != exact && pick == one) { Type pt = one.GetParameters()[0].ParameterType; arg = pt.IsValueType ? Activator.CreateInstance(pt) : null; }
			object r;
			try { r = pick.Invoke(mb, pick.GetParameters().Length == 1 ? new object[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if (asCoroutine && r is IEnumerator) StartCoroutine(mb, (IEnumerator)r);
			return r;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.frame = frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.done = true; return; }
			c.wait = c.routine.Current;
		}

		static void RunCoroutines()
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done) continue;
				if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.frame == frameCount) continue;
				// Only an unfinished Coroutine holds a routine back, and a WWW is waited on in
				// place, blocking the frame; every other yielded value resumes on the next frame.
				// Unity never blocks on a download, and its WaitForSeconds, WaitForFixedUpdate and
				// WaitForEndOfFrame each wait for their own time or point in the frame.
				object w = c.wait;
				if (w is Coroutine && !((Coroutine)w).done) continue;
				if (w is WWW) ((WWW)w).Wait();
				Step(c);
			}
		}

		internal static void StopInactiveCoroutines()
		{
			foreach (Coroutine c in coroutines) if (!c.owner || !c.owner.go.activeInHierarchy) c.done = true;
		}
	}
}
