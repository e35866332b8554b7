// Stand-in for the Unity engine: the host that plays the scene, for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static float frameTime = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static bool inFrame;
		static double now;
		static double fixedNow;
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// Empties the scene and Resources; Time, Input, Screen, Physics, GUI and Random back to their start.
		public static void Reset()
		{
			foreach (GameObject g in objects)
				g.destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			objects.Clear();
			components.Clear();
			destroyQueue.Clear();
			Resources.Clear();
			now = fixedNow = 0;
			frameTime = 0.02f;
			Time.Reset();
			Input.Reset();
			Screen.SetResolution(1024, 768, false);
			Physics.Reset();
			GUI.color = Color.white;
			Application.isPlaying = false;
			Random.InitState(0);
		}

		// Awake for every active component present, in creation order.
		public static void Play()
		{
			Application.isPlaying = true;
			for (int i = 0; i < components.Count; i++)
			{
				if (!components[i].awoken && components[i].gameObject.activeInHierarchy)
					Awake(components[i]);
			}
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static void Run(float seconds)
		{
			Step((int)Math.Ceiling(seconds / frameTime - 1e-4));
		}

		// The asset leaves the scene: never found, woken or updated; Instantiate makes scene copies of it.
		public static void RegisterResource(string path, Object asset)
		{
			Resources.Add(path, asset);
			if (asset is GameObject go)
				MakeAsset(go);
		}

		static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			objects.Remove(go);
			foreach (Component c in go.components)
				components.Remove(c);
			foreach (Transform child in go.transform)
				MakeAsset(child.gameObject);
		}

		static void Frame()
		{
			inFrame = true;
			try
			{
				double end = now + frameTime * Time.timeScale;
				while (fixedNow + Time.fixedDeltaTime <= end + 1e-6)
				{
					fixedNow += Time.fixedDeltaTime;
					Time.time = Time.fixedTime = (float)fixedNow;
					Time.deltaTime = Time.fixedDeltaTime;
					Broadcast("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
				}
				now = end;
				Time.time = (float)now;
				Time.deltaTime = frameTime * Time.timeScale;
				Broadcast("Update");
				Broadcast("LateUpdate");
				Broadcast("OnGUI");
				foreach (var pair in destroyQueue.ToArray())
				{
					if (pair.Value <= Time.time + 1e-5f)
					{
						destroyQueue.Remove(pair);
						Object.DestroyNow(pair.Key);
					}
				}
				Input.EndFrame();
			}
			finally
			{
				inFrame = false;
			}
		}

		static bool Live(Component c)
		{
			return !c.destroyed && c is MonoBehaviour b && b.enabled && b.gameObject.activeInHierarchy;
		}

		// Start runs once for every live script before the message goes out.
		static void Broadcast(string message)
		{
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (Live(c) && !c.started)
				{
					if (!c.awoken)
						Awake(c);
					c.started = true;
					Send(c, "Start");
				}
			}
			foreach (Component c in components.ToArray())
			{
				if (Live(c) && c.started)
					Send(c, message);
			}
		}

		internal static void Awake(Component c)
		{
			c.awoken = true;
			Send(c, "Awake");
		}

		// Awake for the components of an object that became active, and of its active children.
		internal static void Wake(GameObject go)
		{
			if (!go.isActive)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (!c.awoken && !c.destroyed && go.activeInHierarchy)
					Awake(c);
			}
			foreach (Transform child in go.transform)
				Wake(child.gameObject);
		}

		// Calls a script's method of that name (any access, no parameter or one); exceptions go through.
		internal static void Send(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour))
				return;
			var key = (c.GetType(), name, arg != null);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1)
						.OrderBy(x => x.GetParameters().Length == (arg != null ? 1 : 0) ? 0 : 1)
						.FirstOrDefault();
				}
				methods[key] = m;
			}
			if (m != null)
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
		}
	}
}
