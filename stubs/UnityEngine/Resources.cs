// Stand-in for the Unity engine: Resources, holding the assets that the host registers by path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		internal static void Add(string path, Object asset)
		{
			assets.Add(new KeyValuePair<string, Object>(path, asset));
		}

		internal static void Clear()
		{
			assets.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			var found = assets.Find(a => string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a.Value));
			return found.Value;
		}

		// Every asset of that type registered at the path or under folder/.
		public static Object[] LoadAll(string path, Type type)
		{
			string folder = path.TrimEnd('/') + "/";
			return assets.FindAll(a => (string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase) || folder == "/"
				|| a.Key.StartsWith(folder, StringComparison.OrdinalIgnoreCase)) && type.IsInstanceOfType(a.Value))
				.ConvertAll(a => a.Value).ToArray();
		}

		public static void UnloadUnusedAssets()
		{
		}
	}
}
