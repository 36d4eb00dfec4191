// Stand-in for the engine's Instantiate (UnityEngine): a deep copy of a game object hierarchy whose serialized fields
// are copied, with references into the original hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) { CopyFields(pair.Key, pair.Value, map); }
			}
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			if (copy.activeInHierarchy) { Engine.ApplyActive(copy, true); }
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null)
			{
				Engine.RemoveRoot(t);
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform) { continue; }
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				go.m_Components.Add(n);
				Engine.Register(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.m_Children) { CopyTree(child.gameObject, t, map); }
			return go;
		}

		/// <summary>Gives empty serialized strings, arrays, lists and serializable classes a value, as the engine's serialization does.</summary>
		internal static void InitSerialized(object o)
		{
			for (Type t = o.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type type = f.FieldType;
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) { continue; }
					if (type == typeof(string)) { f.SetValue(o, string.Empty); }
					else if (type.IsArray) { f.SetValue(o, Array.CreateInstance(type.GetElementType(), 0)); }
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || IsSerializableClass(type))
					{
						object value = Activator.CreateInstance(type, true);
						InitSerialized(value);
						f.SetValue(o, value);
					}
				}
			}
		}

		/// <summary>Copies the fields the engine serializes: public or [SerializeField] ones, and public auto-properties.</summary>
		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					// Backing fields of auto-properties, whose names start with "<", are copied
					// here as well, unlike Unity, which does not serialize an auto-property unless
					// its backing field is marked with [field: SerializeField].
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.Name.StartsWith("<")) && TryCopy(f.GetValue(from), map, out value))
					{
						f.SetValue(to, value);
					}
				}
			}
		}

		/// <summary>The game's [Serializable] classes; the framework's collections other than List are not serialized.</summary>
		private static bool IsSerializableClass(Type type)
		{
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? string.Empty).StartsWith("System");
		}

		/// <summary>False for values the engine does not serialize, such as delegates and dictionaries.</summary>
		private static bool TryCopy(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v is Delegate) { return false; }
			if (v == null || v is string || v.GetType().IsValueType) { return true; }
			if (v is Object)
			{
				object mapped;
				if (map.TryGetValue(v, out mapped)) { result = mapped; }
				return true;
			}
			Type type = v.GetType();
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count; i++)
				{
					object item;
					TryCopy(list[i], map, out item);
					if (type.IsArray) { copy[i] = item; } else { copy.Add(item); }
				}
				result = copy;
				return true;
			}
			if (IsSerializableClass(type))
			{
				result = Activator.CreateInstance(type, true);
				CopyFields(v, result, map);
				return true;
			}
			return false;
		}
	}
}
