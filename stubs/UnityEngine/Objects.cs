// Stand-in for the Unity engine: objects, components and messages, only as far as the Heli_Sim scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object o) => o is not null && !o.destroyed;

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation)
		{
			var copies = new Dictionary<Object, Object> ();
			var copy = clone (original, copies);
			foreach (var o in copies.Values)
				for (var type = o.GetType (); type != typeof(Object); type = type.BaseType)
					foreach (var field in type.GetFields (members | BindingFlags.DeclaredOnly))
						if (field.GetValue (o) is Object value && copies.TryGetValue (value, out var counterpart))
							field.SetValue (o, counterpart);
			copy.name = original.name + "(Clone)";
			// The copy is always made active, unlike Unity, where a clone keeps the original's
			// active state; the scene's prefabs are inactive.
			copy.active = true;
			copy.transform.p = null;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var c in copies.Values.OfType<Component> ().ToList ())
				c.call ("Awake");
			return copy;
		}

		static GameObject clone (GameObject original, Dictionary<Object, Object> copies)
		{
			var copy = (GameObject)original.MemberwiseClone ();
			copies [original] = copy;
			copy.parts = original.parts.Select (p => {
				var c = (Component)p.MemberwiseClone ();
				c.started = false;
				return (Component)(copies [p] = c);
			}).ToList ();
			GameObject.all.Add (copy);
			foreach (var child in original.children ())
				clone (child, copies);
			return copy;
		}

		public static void Destroy (GameObject obj, float t = 0)
		{
			if (t > 0)
				Engine.start (obj, null, Engine.after (t, () => Destroy (obj)));
			else
				Engine.dying.Add (obj);
		}

		public static Object[] FindObjectsOfType (Type type)
		{
			var found = GameObject.all.Where (g => g.live).SelectMany (g => g.parts).Where (type.IsInstanceOfType).ToArray ();
			var typed = Array.CreateInstance (type, found.Length);
			Array.Copy (found, typed, found.Length);
			return (Object[])typed;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal List<Component> parts = new List<Component> ();
		internal bool active = true;
		public string tag;

		public GameObject (string name)
		{
			this.name = name;
			all.Add (this);
			AddComponent<Transform> ();
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)parts [0];
		internal bool live => active && !destroyed && (transform.p == null || transform.p.gameObject.live);
		internal List<GameObject> children () => all.Where (g => g.transform.p == transform).ToList ();

		public void SetActive (bool value) => active = value;

		public T AddComponent<T> () where T : Component, new()
		{
			var c = new T { gameObject = this };
			parts.Add (c);
			if (live)
				c.call ("Awake");
			return c;
		}

		public T GetComponent<T> () => parts.OfType<T> ().FirstOrDefault ();

		public void SendMessage (string methodName, object value = null)
		{
			var received = false;
			foreach (var c in parts.ToList ()) {
				var method = c.GetType ().GetMethod (methodName, members);
				if (method != null) {
					method.Invoke (c, method.GetParameters ().Length == 0 ? null : new [] { value });
					received = true;
				}
			}
			if (!received)
				Debug.Log ("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find (string name) => all.FirstOrDefault (g => g.live && g.name == name);
		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from
		/// FindGameObjectWithTag, unlike Unity, which throws for tags missing from the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) => all.Where (g => g.live && g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool started;

		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public bool CompareTag (string tag) => gameObject.tag == tag;
		internal void call (string method) => GetType ().GetMethod (method, members)?.Invoke (this, null);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
	}

	public class Animation : Behaviour
	{
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools;

		/// <summary>
		/// Any parameter name is stored, unlike Unity's Animator, which only sets parameters its
		/// controller defines.
		/// </summary>
		public void SetBool (string name, bool value) => (bools ??= new Dictionary<string, bool> ()) [name] = value;
		public bool GetBool (string name) => bools != null && bools.GetValueOrDefault (name);
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string methodName, float time) => Engine.start (this, methodName, Engine.after (time, () => call (methodName)));
		public void CancelInvoke (string methodName) => Engine.jobs.RemoveAll (j => j.owner == this && j.name == methodName);
		public void StartCoroutine (IEnumerator routine) => Engine.start (this, null, routine);
		public static void print (object message) => Debug.Log (message);
	}

	public class Transform : Component
	{
		internal Transform p;
		Vector3 local_position;
		Quaternion local_rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Transform parent {
			get => p;
			set {
				var (world_position, world_rotation) = (position, rotation);
				p = value;
				position = world_position;
				rotation = world_rotation;
			}
		}

		public Transform root => p == null ? this : p.root;

		public Vector3 position {
			// World position leaves out the parents' localScale, unlike Unity, where a parent's
			// scale also scales its children's offsets.
			get => p == null ? local_position : p.position + p.rotation * local_position;
			set => local_position = p == null ? value : Quaternion.Inverse (p.rotation) * (value - p.position);
		}

		public Quaternion rotation {
			get => p == null ? local_rotation : p.rotation * local_rotation;
			set => local_rotation = p == null ? value : Quaternion.Inverse (p.rotation) * value;
		}

		public Vector3 localEulerAngles {
			get => local_rotation.eulerAngles;
			set => local_rotation = Quaternion.Euler (value.x, value.y, value.z);
		}

		public Vector3 forward => rotation * Vector3.forward;
		public void Translate (Vector3 translation) => position = position + rotation * translation;
		public void LookAt (Vector3 worldPosition) => rotation = Quaternion.LookRotation (worldPosition - position);
	}

	public class HideInInspector : Attribute
	{
	}
}
