// Stand-in for the Unity engine: the frame loop, level loading, input and time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName;

		// For the host, not Unity's: builds each level by name, as Unity loads a scene.
		public static Dictionary<string, Action> Levels = new Dictionary<string, Action>();

		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<GameObject> Doomed = new List<GameObject>();
		static string PendingLevel;

		public static void LoadLevel(string name)
		{
			PendingLevel = name;
		}

		// For the host, not Unity's: runs one fixed step of the frame.
		public static void Step()
		{
			List<MonoBehaviour> Fresh;
			while ((Fresh = Live<MonoBehaviour>().Where(B => !B.Started).ToList()).Count > 0)
			{
				Fresh.ForEach(B => B.Started = true);
				Send(Fresh, "Start", null);
			}

			Send(Live<MonoBehaviour>(), "FixedUpdate", null);
			Rigidbody2D.Simulate();
			Send(Live<MonoBehaviour>(), "Update", null);

			if (PendingLevel != null)
			{
				Doomed.AddRange(Objects);
			}
			foreach (GameObject Obj in Doomed)
			{
				Obj.Destroyed = true;
				Obj.Components.ForEach(C => C.Destroyed = true);
				Objects.Remove(Obj);
			}
			Doomed.Clear();
			Time.timeSinceLevelLoad += Time.fixedDeltaTime;

			if (PendingLevel != null)
			{
				loadedLevelName = PendingLevel;
				PendingLevel = null;
				Time.timeSinceLevelLoad = 0;
				Levels[loadedLevelName]();
			}
		}

		internal static List<T> Live<T>()
		{
			return Objects.Where(O => O.activeSelf).SelectMany(O => O.Components).OfType<T>().ToList();
		}

		// Calls the message on each started script, private methods included, as Unity finds them.
		internal static void Send(IEnumerable<Component> Targets, string Message, object Argument)
		{
			foreach (MonoBehaviour Target in Targets.OfType<MonoBehaviour>().Where(B => B.Started).ToList())
			{
				MethodInfo Method = Target.GetType().GetMethod(Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (Method != null)
				{
					Method.Invoke(Target, Argument == null ? null : new[] { Argument });
				}
			}
		}
	}

	public enum KeyCode
	{
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		Space,
		Return
	}

	public static class Input
	{
		// For the host, not Unity's: the keys held down.
		public static HashSet<KeyCode> Held = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return Held.Contains(key);
		}
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
		public static float timeSinceLevelLoad;
	}
}
