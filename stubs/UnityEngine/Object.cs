// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): only what src/ and the example call, with the engine's lifecycle behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed, pendingDestroy;

		// A destroyed object compares equal to null and tests false, as in the engine.
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { if (obj) { obj.pendingDestroy = true; EngineHost.toDestroy.Add(obj); } }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			go = go.transform.root.gameObject;
			// For a child object this moves its root, unlike Unity, which keeps only root objects
			// this way and warns when given a child.
			if (go.ownScene != EngineHost.dontDestroyScene) { go.ownScene?.roots.Remove(go); go.ownScene = EngineHost.dontDestroyScene; go.ownScene.roots.Add(go); }
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject go = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = go.Copy(null, SceneManager.GetActiveScene());
			copy.AwakeAll();
			return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			GameObject go = copy as GameObject ?? (copy as Component).gameObject;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return copy;
		}

		public override string ToString() { return name; }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal Scene ownScene;
		bool active = true;

		// A new object goes into the scene being built, else into the active scene.
		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			ownScene = EngineHost.building ?? SceneManager.GetActiveScene();
			ownScene?.roots.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			// The component keeps a copy of the name as it is now, so renaming the object later
			// leaves it behind; in Unity a component's name is always its object's name.
			c.name = name;
			components.Add(c);
			// Awake runs at once on an active object, except while a scene is built: then after the build.
			if (c is MonoBehaviour b && EngineHost.building == null && activeInHierarchy) b.CallAwake();
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed); }

		// Copies this object with its children and components; references stay as they are.
		internal GameObject Copy(Transform parent, Scene scene)
		{
			GameObject copy = new GameObject(parent ? name : name + "(Clone)") { tag = tag, active = active };
			copy.ownScene.roots.Remove(copy);
			if (parent) copy.transform.SetParent(parent, false); else { copy.ownScene = scene; scene?.roots.Add(copy); }
			copy.transform.position = transform.position;
			foreach (Component c in components)
			{
				if (c is Transform) continue;
				// MemberwiseClone shares reference fields, so a script field that points at a
				// child of the original still points there, unlike Unity's Instantiate, which
				// points such references at the matching copies.
				Component cc = c.Clone();
				cc.gameObject = copy;
				if (cc is MonoBehaviour b) b.awoken = b.started = false;
				copy.components.Add(cc);
			}
			foreach (Transform child in transform) child.gameObject.Copy(copy.transform, scene);
			return copy;
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform) foreach (GameObject go in child.gameObject.Tree()) yield return go;
		}

		internal void AwakeAll()
		{
			foreach (GameObject go in Tree())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) (c as MonoBehaviour)?.CallAwake();
		}

		internal void DestroyNow()
		{
			foreach (GameObject go in Tree())
			{
				foreach (Component c in go.components) { c.destroyed = true; (c as MonoBehaviour)?.CallOnDestroy(); }
				go.destroyed = true;
			}
			if (transform.parent) transform.parent.children.Remove(transform); else ownScene?.roots.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		internal Component Clone() { Component c = (Component)MemberwiseClone(); c.destroyed = c.pendingDestroy = false; return c; }
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		public Quaternion rotation;
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform root { get { return parent ? parent.root : this; } }

		/// <summary>
		/// worldPositionStays is ignored and position is left as it is, and a null parent throws
		/// here, unlike Unity, which keeps the world or local position as asked and treats null as
		/// a move to the scene root.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parent) parent.children.Remove(this); else gameObject.ownScene?.roots.Remove(gameObject);
			parent = newParent;
			newParent.children.Add(this);
		}

		/// <summary>
		/// Only direct children match, by exact name, unlike Unity's Find, which also takes a path
		/// such as a/b.
		/// </summary>
		public Transform Find(string childName) { return children.Find(t => t.gameObject.name == childName); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this, routine = routine };
			EngineHost.coroutines.Add(co);
			co.Step();
			return co;
		}

		// The method is called after that many seconds of scaled time, on an inactive object too.
		public void Invoke(string methodName, float time) { EngineHost.invokes.Add((this, methodName, Time.time + time)); }

		internal void CallAwake() { if (!awoken) { awoken = true; Call("Awake"); } }
		internal void CallOnDestroy() { if (awoken) Call("OnDestroy"); }

		// Calls a message method (Awake, Start, Update, ...) if the script has one; an exception is logged.
		internal void Call(string method, params object[] args)
		{
			var m = GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (m == null) return;
			try { m.Invoke(this, args); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		Func<bool> ready;

		// Runs the routine up to its next yield and notes what it waits for.
		internal void Step()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e) { Debug.LogException(e); done = true; return; }
			object current = routine.Current;
			int frame = Time.frameCount;
			if (current is WaitForSeconds w) { float until = Time.time + w.seconds; ready = () => Time.time >= until; }
			else if (current is Coroutine c) ready = () => c.done;
			else if (current is AsyncOperation op) ready = () => op.isDone;
			else ready = () => Time.frameCount > frame;
		}

		// A routine stops with its object, and while that object is inactive.
		internal void Resume()
		{
			if (!owner || !owner.gameObject.activeInHierarchy) done = true;
			else if (ready()) Step();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
