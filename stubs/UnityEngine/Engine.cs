// Stand-in for the Unity engine: the engine's global state, assets, attributes and the player loop that runs the frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
		}
	}

	public static class Input
	{
		// the device's accelerometer, set by the host
		public static Vector3 acceleration;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// the host registers a prefab asset; it leaves the frame loop
		public static void Add(string path, GameObject asset)
		{
			assets[path] = asset;
			asset.Leave();
		}

		public static Object Load(string path)
		{
			return assets.TryGetValue(path, out Object o) ? o : null;
		}

		// nothing is held outside the scene
		public static void UnloadUnusedAssets()
		{
		}

		internal static void Clear()
		{
			assets.Clear();
		}
	}

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	// Not a Unity API: the host's entry to what the engine does around the scripts
	public static class Host
	{
		// an empty scene and the engine's state as it starts
		public static void NewScene()
		{
			GameObject.live.Clear();
			Resources.Clear();
			Time.deltaTime = 0;
			Time.timeScale = 1;
			Screen.SetResolution(0, 0, true);
			Input.acceleration = Vector3.zero;
			Application.targetFrameRate = -1;
			RenderSettings.skybox = null;
			AudioListener.pause = false;
			Rendering.OnDemandRendering.renderFrameInterval = 1;
		}

		// one frame: Start once on each script before its first Update, then Update on each enabled one
		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.live.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb)
						scripts.Add(mb);
			foreach (MonoBehaviour mb in scripts)
			{
				if (!mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in scripts)
				if (mb.enabled && GameObject.live.Contains(mb.gameObject))
					Call(mb, "Update");
		}

		static void Call(MonoBehaviour mb, string method)
		{
			MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke(mb, null);
		}
	}
}

namespace UnityEngine.Rendering
{
	public static class OnDemandRendering
	{
		public static int renderFrameInterval = 1;
	}
}
