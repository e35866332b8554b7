// Stand-in for the Unity engine: the base of engine objects (null when destroyed, Destroy, Instantiate, FindObjectsOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return id;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		// A destroyed object equals null; otherwise identity (consistent with GetHashCode).
		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && destroyed);
		}

		public override int GetHashCode()
		{
			return id;
		}

		// Inside a stepped frame (or with a delay) the object goes at the end of the frame; outside, at once.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!obj)
				return;
			if (Host.inFrame || t > 0f)
				Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else
				DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				go.transform.SetParentRaw(null);
				// No OnDestroy or OnDisable message reaches the components here, unlike Unity,
				// which calls OnDestroy, and OnDisable on enabled scripts, when an object is
				// destroyed.
				foreach (Component k in go.components)
				{
					k.destroyed = true;
					Host.components.Remove(k);
				}
				Host.objects.Remove(go);
			}
			else if (c != null)
			{
				// A Transform is silently kept here; Unity also refuses to destroy a Transform,
				// but it logs an error.
				if (c is Transform)
					return;
				c.gameObject.components.Remove(c);
				Host.components.Remove(c);
			}
			obj.destroyed = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					Serializer.CopyFields(pair.Key, pair.Value, map);
					Serializer.FillDefaults(pair.Value);
				}
			}
			if (Application.isPlaying)
				Host.Wake(copy);
			return comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.isActive = source.isActive;
			Transform t = go.transform;
			t.SetParentRaw(parent);
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
					map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			}
			foreach (Transform child in source.transform)
				CopyTree(child.gameObject, t, map);
			return go;
		}

		// Scene objects only: active GameObjects that are not assets.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type))
				found.AddRange(Host.objects.FindAll(g => g.activeInHierarchy));
			else
				found.AddRange(Host.components.FindAll(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy));
			var result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
	}
}
