// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform m_Transform;
		bool m_ActiveSelf = true;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
		/// Tag Manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			this.components.Add(m_Transform);
			Engine.objects.Add(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (activeInHierarchy != was) Engine.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
			{
				var rt = new RectTransform();
				rt.m_GameObject = this;
				m_Transform.ReplaceWith(rt);
				components[components.IndexOf(m_Transform)] = rt;
				m_Transform = rt;
				return rt;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			if (activeInHierarchy && !Engine.loading) Engine.Activate(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.m_Destroyed) list.Add(t);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(m_Transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
				if (c is T x && !c.m_Destroyed) list.Add(x);
			foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = path.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == path[i];
				}
				if (ok) return go;
			}
			return null;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !c.m_Destroyed)
					received |= Engine.Invoke(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (activeInHierarchy) Engine.ActivationChanged(this, false);
			foreach (Transform child in m_Transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray()) c.DestroyComponent(false);
			if (m_Transform.parent != null) m_Transform.parent.children.Remove(m_Transform);
			m_Destroyed = true;
			Engine.objects.Remove(this);
		}
	}
}
