// Stand-in for the Unity engine: what Unity's serializer does to component fields (defaults for null fields, copies for Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		const int MaxDepth = 7;

		// The serialized fields: all fields of engine types, public or [SerializeField] ones of game types.
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerialized(f.FieldType)
						&& (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
				}
			}
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// A plain class that Unity serializes by value: [Serializable] game classes and engine classes that are no Object.
		static bool IsPlainClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && !t.IsArray && t != typeof(string)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
				&& (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly);
		}

		static bool IsSerialized(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerialized(t.GetElementType());
			if (IsList(t))
				return IsSerialized(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t);
		}

		// Null strings, arrays, Lists and serializable class instances get an empty value; Object references stay null.
		public static void FillDefaults(object target)
		{
			Fill(target, 0, new List<Type> { target.GetType() });
		}

		static void Fill(object target, int depth, List<Type> path)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string))
						value = "";
					else if (t.IsArray)
						value = Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t))
						value = Activator.CreateInstance(t);
					else if (IsPlainClass(t) && depth < MaxDepth && !path.Contains(t))
						value = Activator.CreateInstance(t, true);
					f.SetValue(target, value);
				}
				if (value != null && IsPlainClass(t) && depth < MaxDepth && !path.Contains(t))
				{
					path.Add(t);
					Fill(value, depth + 1, path);
					path.RemoveAt(path.Count - 1);
				}
			}
		}

		public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map, 0));
		}

		// References into the copied hierarchy point at the copies; arrays, Lists and serializable classes are copied deeply.
		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > MaxDepth)
				return null;
			Type t = value.GetType();
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (t.IsArray)
			{
				var a = (Array)value;
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (IsList(t))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					r.Add(Copy(item, map, depth + 1));
				return r;
			}
			if (IsPlainClass(t))
			{
				object r = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in Fields(t))
					f.SetValue(r, Copy(f.GetValue(value), map, depth + 1));
				return r;
			}
			return value;
		}
	}
}
