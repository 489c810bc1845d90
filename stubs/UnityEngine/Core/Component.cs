// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (with coroutines).
using System.Collections;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		/// <summary>
		/// An undefined tag just compares unequal here, whereas Unity reports an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		// Per-frame work of engine components (animation, particles, cameras) after the scripts' Update.
		internal virtual void EngineUpdate() { }

		internal override void DestroyNow()
		{
			// Destroying a Transform here destroys its whole object, whereas Unity refuses and
			// logs an error.
			if (this is Transform) { m_GameObject.DestroyNow(); return; }
			DestroyComponent(true);
		}

		internal void DestroyComponent(bool single)
		{
			if (m_Destroyed) return;
			var mb = this as MonoBehaviour;
			if (mb != null)
			{
				if (single && mb.isActiveAndEnabled) Engine.Invoke(mb, "OnDisable", null);
				if (mb.m_Awoken) Engine.Invoke(mb, "OnDestroy", null);
				mb.StopAllCoroutines();
			}
			m_Destroyed = true;
			if (single) m_GameObject.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.m_Awoken && gameObject.activeInHierarchy)
					Engine.Invoke(mb, value ? "OnEnable" : "OnDisable", null);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Call(this, methodName, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
	}
}
