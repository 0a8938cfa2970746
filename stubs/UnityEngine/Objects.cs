// Stand-in for the Unity engine: objects, their components, and the few components that only hold values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool Destroyed;

		static bool IsNull(Object obj)
		{
			return (object)obj == null || obj.Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return (object)a == (object)b || IsNull(a) && IsNull(b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == other as Object;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject Original = (GameObject)original;
			// The copy always starts active, unlike Unity, where a clone of an inactive object
			// stays inactive. Components are shallow copies, so their reference fields still point
			// where the original's did.
			GameObject Copy = new GameObject(Original.name + "(Clone)");
			Copy.tag = Original.tag;
			Copy.transform.position = position;
			Copy.transform.rotation = rotation;
			Copy.transform.localScale = Original.transform.localScale;

			foreach (Component Comp in Original.Components)
			{
				Component CompCopy = (Component)Comp.MemberwiseClone();
				CompCopy.gameObject = Copy;
				Copy.Components.Add(CompCopy);
			}
			return Copy;
		}

		public static void Destroy(Object obj)
		{
			// A component passed here fails the cast and throws, whereas Unity destroys that
			// component alone.
			Application.Doomed.Add((GameObject)obj);
		}
	}

	public class Transform
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		// No parenting here: the local position is the position.
		public Vector3 localPosition
		{
			get { return position; }
			set { position = value; }
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform = new Transform();
		public bool activeSelf = true;
		internal List<Component> Components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			Application.Objects.Add(this);
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody2D rigidbody2D
		{
			get { return GetComponent<Rigidbody2D>(); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return Components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			return AddComponent(Type.GetType("UnityEngine." + className) ?? AppDomain.CurrentDomain.GetAssemblies().Select(A => A.GetType(className)).First(T => T != null));
		}

		Component AddComponent(Type componentType)
		{
			Component Comp = (Component)Activator.CreateInstance(componentType);
			Comp.gameObject = this;
			Components.Add(Comp);
			return Comp;
		}

		public static GameObject Find(string name)
		{
			return Application.Objects.FirstOrDefault(O => O.activeSelf && O.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Application.Objects.Where(O => O.activeSelf && O.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public Renderer renderer
		{
			get { return gameObject.renderer; }
		}

		public Rigidbody2D rigidbody2D
		{
			get { return gameObject.rigidbody2D; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool Started;
	}

	public class Renderer : Component
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	// Nothing is drawn here: a texture and a sprite are blank.
	public class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite();
		}
	}

	public class Animator : Component
	{
		Dictionary<string, object> Values = new Dictionary<string, object>();

		public void SetBool(string name, bool value)
		{
			Values[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			Values[name] = value;
		}

		public float GetFloat(string name)
		{
			// A name never set throws KeyNotFoundException here, while Unity returns 0 for a
			// missing parameter.
			return (float)Values[name];
		}
	}
}
