// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement). Unity is not rebuilt:
// this holds the members that the game calls, and Engine runs the frames that the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// Clones the component's GameObject with all its components into the current scene.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Component
		{
			var source = original.gameObject;
			var copy = new GameObject(source.name);
			copy.SetActive(source.activeSelf);
			copy.transform.position = source.transform.position;
			foreach (var component in source.components)
			{
				// Only this object's components are copied, not its children, and each copy is
				// shallow, so reference fields are shared with the original. Awake also waits for
				// the next frame, unlike Unity, which copies the whole hierarchy and runs Awake
				// inside Instantiate for an active object.
				var clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour)
				{
					behaviour.awoken = behaviour.started = false;
				}
				copy.components.Add(clone);
			}
			return copy.GetComponent<T>();
		}

		public static void Destroy(Object obj)
		{
			// Destruction happens at once and leaves child objects in place, unlike Unity, which
			// waits for the end of the frame and destroys the children too.
			obj.destroyed = true;
			if (obj is GameObject gameObject)
			{
				gameObject.components.ForEach(c => c.destroyed = true);
				Engine.Objects.Remove(gameObject);
			}
			else
			{
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		// As in Unity, a destroyed object equals null.
		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object obj ? this == obj : other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool _active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.Objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy
		{
			get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			_active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			// GetComponent<Transform>() gives null here, because transform is not in this list;
			// Unity returns the Transform.
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Calls the method of that name, public or private, on every component that has it.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var component in components.ToList())
			{
				// A method that no component has is skipped silently, whereas Unity by default
				// logs an error when a message finds no receiver.
				Engine.Call(component, methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion localRotation;
		public Transform parent;
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	public class AudioClip : Object
	{
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>
	/// Keeps the Euler angles it was made from: nothing here renders a rotation.
	/// </summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3(x, y, z) };
		}
	}

	public static class Time
	{
		/// <summary>
		/// Always exactly 1/30 s here, where Unity reports the time the last frame actually took.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime; } }
	}

	public static class Random
	{
		private static readonly System.Random Generator = new System.Random();

		/// <summary>
		/// The max is never returned; a min above the max counts down from the min, as Range(3, -3).
		/// </summary>
		public static int Range(int min, int max)
		{
			return min <= max ? Generator.Next(min, max) : min - Generator.Next(min - max);
		}

		public static float Range(float min, float max)
		{
			// NextDouble is below 1, so max itself is never returned, unlike Unity's float Range,
			// which includes max.
			return min + (float)Generator.NextDouble() * (max - min);
		}
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max)
		{
			return Math.Min(Math.Max(value, min), max);
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static bool GetKeyUp(KeyCode key)
		{
			return Engine.KeysUp.Contains(key);
		}
	}

	/// <summary>
	/// Saved on every change to playerprefs.txt in the working directory, one key=value a line.
	/// </summary>
	public static class PlayerPrefs
	{
		private const string FileName = "playerprefs.txt";
		private static Dictionary<string, string> _values;

		private static Dictionary<string, string> Values
		{
			get
			{
				return _values ?? (_values = File.Exists(FileName)
					? File.ReadAllLines(FileName).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
					: new Dictionary<string, string>());
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value;
			return Values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		private static void Save()
		{
			File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));
		}
	}

	/// <summary>
	/// The player's loop: scenes, frames of 1/30 s, coroutines and the keys let go this frame.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 30;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
		private static readonly List<Routine> Routines = new List<Routine>();
		private static long _frame;
		private static string _nextScene;

		public static string Scene { get; private set; }

		private class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator Body;
			public double Due;
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void LoadScene(string name)
		{
			_nextScene = name;
		}

		public static void KeyUp(KeyCode key)
		{
			KeysUp.Add(key);
		}

		public static void Run(float seconds)
		{
			for (var i = 0; i < Math.Round(seconds / FrameTime); i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			_frame++;
			Awake();
			foreach (var behaviour in Behaviours().Where(b => !b.started))
			{
				if (Runs(behaviour))
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (var behaviour in Behaviours().Where(b => b.started))
			{
				if (Runs(behaviour))
				{
					Call(behaviour, "Update");
				}
			}
			foreach (var routine in Routines.Where(r => r.Due <= _frame && Runs(r.Owner)).ToList())
			{
				if (Routines.Contains(routine))
				{
					Step(routine);
				}
			}
			KeysUp.Clear();
			if (_nextScene != null)
			{
				foreach (var gameObject in Objects.ToList())
				{
					Object.Destroy(gameObject);
				}
				Routines.Clear();
				Scene = _nextScene;
				_nextScene = null;
				Scenes[Scene]();
				Awake();
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Step(new Routine { Owner = owner, Body = body });
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			Routines.RemoveAll(routine => routine.Owner == owner);
		}

		private static void Step(Routine routine)
		{
			Routines.Remove(routine);
			if (!routine.Body.MoveNext())
			{
				return;
			}
			var wait = routine.Body.Current as WaitForSeconds;
			routine.Due = _frame + (wait != null ? wait.seconds / FrameTime : 1) - 0.001;
			Routines.Add(routine);
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		private static bool Runs(MonoBehaviour behaviour)
		{
			return behaviour != null && behaviour.gameObject.activeInHierarchy;
		}

		private static void Awake()
		{
			foreach (var behaviour in Behaviours().Where(b => !b.awoken))
			{
				behaviour.awoken = true;
				Call(behaviour, "Awake");
			}
		}

		/// <summary>
		/// Calls a public or private method by name, as Unity calls Awake, Start, Update and messages.
		/// </summary>
		internal static void Call(Component component, string methodName, object value = null)
		{
			var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null || component == null)
			{
				return;
			}
			try
			{
				method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}
	}
}
