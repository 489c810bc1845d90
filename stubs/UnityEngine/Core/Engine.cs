// Stand-in for Unity's player loop: activation, messages, coroutines, destroys and the frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		internal static bool loading;

		// Live components of type T on active objects, in creation order.
		internal static List<T> Live<T>() where T : class
		{
			var list = new List<T>();
			foreach (GameObject go in objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T t && !c.m_Destroyed) list.Add(t);
			}
			return list;
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
			s_Methods[key] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg) { return Run(mb, Find(mb.GetType(), name), arg); }

		static object Run(MonoBehaviour mb, MethodInfo m, object arg)
		{
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				// The message's exception propagates out of the frame here, whereas Unity logs it
				// and carries on with the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
		}

		internal static bool Invoke(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			Run(mb, m, arg);
			return m != null;
		}

		// Awake (once) and OnEnable for a component that has just become live.
		internal static void Activate(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Invoke(mb, "Awake", null);
			}
			if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (loading) return;
			var order = new List<GameObject> { go };
			foreach (Transform c in go.transform.children.ToArray()) Walk(c, order);
			foreach (GameObject o in order)
			{
				foreach (Component c in o.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (nowActive) Activate(mb);
					else
					{
						StopCoroutines(mb, null);
						if (mb.m_Awoken && mb.enabled) Invoke(mb, "OnDisable", null);
					}
				}
			}
		}

		static void Walk(Transform t, List<GameObject> order)
		{
			if (!t.gameObject.activeSelf) return;
			order.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray()) Walk(c, order);
		}

		// Runs a scene builder with Awake/OnEnable held back until every object is built and wired.
		internal static void BuildScene(Action builder)
		{
			loading = true;
			int first = objects.Count;
			try { builder(); }
			finally { loading = false; }
			foreach (GameObject go in objects.GetRange(first, objects.Count - first))
				if (go.transform.parent == null && go.activeSelf && !go.m_Destroyed) ActivationChanged(go, true);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			// On an inactive object this returns null silently, whereas Unity logs an error.
			if (routine == null || !owner.gameObject.activeInHierarchy) return null;
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.stopped = true;
		}

		static void Step(Coroutine co)
		{
			if (co.stopped || co.done) return;
			co.wait = null;
			bool more = co.routine.MoveNext();
			if (!more || co.stopped) { Finish(co); return; }
			co.wait = co.routine.Current;
			co.yieldFrame = Time.frameCount;
			co.yieldTime = Time.time;
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			foreach (Coroutine other in coroutines.ToArray())
				if (other.wait == co && !other.stopped) Step(other);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (co.yieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds ws) return Time.time - co.yieldTime >= ws.m_Seconds;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine nested) return nested.done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.stopped) { coroutines.Remove(co); continue; }
				if (co.done || !Ready(co, endOfFrame)) continue;
				Step(co);
			}
		}

		// ---- the frame ----
		static void CallAll(string message, bool started)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.m_Awoken && mb.isActiveAndEnabled && mb.m_Started == started)
				{
					if (!started) mb.m_Started = true;
					Invoke(mb, message, null);
				}
		}

		internal static void Frame(float dt)
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			CallAll("Start", false);
			float frameDelta = Time.deltaTime;
			// Frame time is not capped here, so a large dt runs every fixed step it spans, whereas
			// Unity limits deltaTime by Time.maximumDeltaTime.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.timeScale > 0f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate", true);
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			CallAll("Start", false);
			CallAll("Update", true);
			RunCoroutines(false);
			foreach (Component c in Live<Component>()) c.EngineUpdate();
			CallAll("LateUpdate", true);
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in s_PendingDestroys.ToArray())
				if (d.Value <= Time.time) { s_PendingDestroys.Remove(d); Object.DestroyImmediate(d.Key); }
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) go.DestroyNow();
			objects.Clear();
			coroutines.Clear();
			s_PendingDestroys.Clear();
		}
	}
}
