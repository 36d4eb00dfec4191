// Stand-in for the engine's object model (UnityEngine): objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of everything the engine owns; a destroyed object compares equal to null.</summary>
	public class Object
	{
		internal string m_Name = string.Empty;
		internal bool m_Destroyed;

		/// <summary>A component's name is its game object's.</summary>
		public string name
		{
			get { return Owner.m_Name; }
			set { Owner.m_Name = value; }
		}

		private Object Owner { get { Component c = this as Component; return c != null ? c.gameObject : this; } }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_Destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// This stub only calls the parameterless constructor, so no Awake or OnEnable is sent,
		/// unlike Unity's CreateInstance, which sends both to the new object.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public class PropertyAttribute : Attribute
	{
	}

	public class GameObject : Object
	{
		internal bool m_ActiveSelf = true;
		internal readonly List<Component> m_Components = new List<Component>();
		private readonly Transform m_Transform;

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.AddRoot(m_Transform);
		}

		public Transform transform { get { return m_Transform; } }
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) { return; }
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) { Engine.ApplyActive(this, !was); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			Cloner.InitSerialized(c);
			m_Components.Add(c);
			Engine.Register(c);
			if (activeInHierarchy) { Engine.Activate(c); }
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_Components)
			{
				T t = c as T;
				if (t != null) { return t; }
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			Collect(m_Transform, list);
			return list.ToArray();
		}

		private static void Collect<T>(Transform t, List<T> list) where T : Component
		{
			foreach (Component c in t.gameObject.m_Components)
			{
				if (c is T) { list.Add((T)c); }
			}
			foreach (Transform child in t.m_Children)
			{
				if (child.gameObject.m_ActiveSelf) { Collect(child, list); }
			}
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }

		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }

		/// <summary>Finds an active object by name, or by an "A/B" path that ends at it.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.AllObjects())
			{
				if (go.activeInHierarchy && Engine.PathEndsWith(go.transform, name)) { return go; }
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
		public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_EnableCalled;
		internal bool m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled) { return; }
				m_Enabled = value;
				if (!m_GameObject.activeInHierarchy) { return; }
				if (value) { Engine.Activate(this); } else { Engine.Deactivate(this, false); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object[] args = value == null ? new object[0] : new object[] { value };
			// A name with no matching method makes FindMethod give null, so this line throws a
			// NullReferenceException, while Unity logs an error that the coroutine couldn't be
			// started and goes on.
			return StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName, args.Length).Invoke(this, args));
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	/// <summary>Position, rotation and scale relative to the parent; world values go through the parent chain.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (value == m_Parent) { return; }
				bool was = gameObject.activeInHierarchy;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (m_Parent == null) { Engine.RemoveRoot(this); } else { m_Parent.m_Children.Remove(this); }
				m_Parent = value;
				if (value == null) { Engine.AddRoot(this); } else { value.m_Children.Add(this); }
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				if (was != gameObject.activeInHierarchy) { Engine.ApplyActive(gameObject, !was); }
			}
		}

		/// <summary>Finds a descendant by an "A/B" path of direct children, inactive ones included.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.m_Children.Find(c => c.name == part);
				if (t == null) { return null; }
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void RotateAroundLocal(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.Axis(axis, angle / Mathf.Deg2Rad); }

		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }
	}
}
