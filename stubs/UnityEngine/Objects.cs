// Stand-in for the Unity engine: objects, the transform hierarchy and the components that the scripts call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static implicit operator bool(Object o)
		{
			// Only a null reference gives false here. Unity also gives false for a destroyed
			// object, but this stub never marks objects as destroyed.
			return !ReferenceEquals(o, null);
		}

		// copies the object, its children and its components under parent, keeping the original's local pose
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject copy = Copy(original as GameObject, parent);
			return copy as T;
		}

		static GameObject Copy(GameObject original, Transform parent)
		{
			// No Awake or OnEnable runs on the copy here, while Unity calls them during
			// Instantiate.
			GameObject go = new GameObject(original.name + "(Clone)");
			go.components.Clear();
			foreach (Component c in original.components)
			{
				Component cc = (Component)c.MemberwiseClone();
				cc.gameObject = go;
				go.components.Add(cc);
			}
			go.transform.children = new List<Transform>();
			go.transform.parent = null;
			go.transform.SetParent(parent);
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, go.transform);
			return go;
		}

		// takes the object out of its parent and out of the frame loop
		public static void DestroyImmediate(Object obj)
		{
			// A component passed here fails at this cast, while Unity destroys just that
			// component. The object also stays reachable and still tests true.
			GameObject go = (GameObject)obj;
			go.transform.SetParent(null);
			go.Leave();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> live = new List<GameObject>();
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			live.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return null;
		}

		// out of the frame loop, with its children
		internal void Leave()
		{
			live.Remove(this);
			foreach (Transform child in transform.children)
				child.gameObject.Leave();
		}

		// the way UnitySendMessage reaches a script
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A name that no script has is skipped silently here, while Unity's SendMessage
				// requires a receiver by default and logs an error when none is found.
				if (c is MonoBehaviour && m != null)
					m.Invoke(c, new[] { value });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	// world positions take in the parents' scale, as in Unity
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get; internal set; }

		// keeps the local pose
		public void SetParent(Transform p)
		{
			// Unity's one-argument SetParent keeps the world pose instead and adjusts the local
			// values to match.
			if (parent != null)
				parent.children.Remove(this);
			parent = p;
			if (p != null)
				p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 p = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get
			{
				if (parent == null)
					return localPosition;
				Vector3 s = parent.lossyScale;
				return parent.position + parent.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
			}
			set
			{
				if (parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 v = parent.rotation.Inverse() * (value - parent.position);
				Vector3 s = parent.lossyScale;
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : parent.rotation.Inverse() * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		// z of a screen point is its distance in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = transform.rotation.Inverse() * (p - transform.position);
			Vector2 half = HalfView(v.z);
			return new Vector3((1 + v.x / half.x) * Screen.width / 2, (1 + v.y / half.y) * Screen.height / 2, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 half = HalfView(p.z);
			Vector3 v = new Vector3((p.x * 2 / Screen.width - 1) * half.x, (p.y * 2 / Screen.height - 1) * half.y, p.z);
			return transform.position + transform.rotation * v;
		}

		// half the width and height of the view at distance z
		Vector2 HalfView(float z)
		{
			float h = z * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * Screen.width / Screen.height, h);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;

		// this renderer's own copy of its shared material
		public Material material
		{
			get
			{
				if (own == null)
					own = sharedMaterial = new Material(sharedMaterial);
				return own;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetFloat(string prop, float value) { floats[prop] = value; }
		public float GetFloat(string prop) { return floats.TryGetValue(prop, out float v) ? v : 0; }
		public void SetColor(string prop, Color value) { colors[prop] = value; }
		public Color GetColor(string prop) { return colors.TryGetValue(prop, out Color c) ? c : new Color(0, 0, 0, 0); }
	}

	public class AudioSource : Behaviour
	{
		// no sound device here
		public void Play()
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}
}
