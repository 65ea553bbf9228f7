// Stand-in for the Unity engine, which can't run here: only the members that the cell scripts and
// their host call, with just enough behaviour for the scripts to run. It is not Unity: no scene
// loop, no rendering and no physics beyond AddForce changing a body's velocity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public enum ForceMode2D {Force}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) {this.x = x; this.y = y;}
		public static Vector2 zero {get{return new Vector2(0, 0);}}
		public static Vector2 operator +(Vector2 a, Vector2 b) {return new Vector2(a.x + b.x, a.y + b.y);}
		public static implicit operator Vector3(Vector2 v) {return new Vector3(v.x, v.y, 0);}
		public static implicit operator Vector2(Vector3 v) {return new Vector2(v.x, v.y);}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) {this.x = x; this.y = y; this.z = z;}
		public static Vector3 one {get{return new Vector3(1, 1, 1);}}
	}

	public struct Quaternion {
		public static Quaternion identity {get{return new Quaternion();}}
	}

	public static class Time {
		public static float fixedDeltaTime {get{return 0.02f;}}
	}

	public class Object {
		public string name;
		private bool _destroyed;

		/// <summary>
		/// Copies the prefab's whole hierarchy, every field that points inside it pointed at the copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			Collect((GameObject)original, copies);
			foreach (Object copy in copies.Values) {
				for (Type type = copy.GetType(); type != null; type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						field.SetValue(copy, CopyOf(field.GetValue(copy), copies));
					}
				}
			}
			GameObject root = (GameObject)copies[original];
			root.transform.position = position;
			return root;
		}
		private static void Collect(GameObject original, Dictionary<Object, Object> copies) {
			copies[original] = (Object)original.MemberwiseClone();
			foreach (Component component in original._components) {
				copies[component] = (Object)component.MemberwiseClone();
			}
			foreach (Transform child in original.transform._children) {
				Collect(child.gameObject, copies);
			}
		}
		private static object CopyOf(object value, Dictionary<Object, Object> copies) {
			Object inside = value as Object;
			if (inside != null && copies.ContainsKey(inside)) {
				return copies[inside];
			}
			IList list = value as IList;
			if (list == null || value is Array) {
				return value;
			}
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list) {
				copy.Add(CopyOf(item, copies));
			}
			return copy;
		}
		public static void Destroy(Object obj) {
			obj._destroyed = true;
		}
		/// <summary>False for null and for a destroyed object, as the engine tests objects.</summary>
		public static implicit operator bool(Object obj) {
			return !ReferenceEquals(obj, null) && !obj._destroyed;
		}
	}

	public class GameObject : Object {
		internal List<Component> _components = new List<Component>();
		private bool _active = true;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
		}
		public Transform transform {get{return (Transform)_components[0];}}
		public bool activeSelf {get{return _active;}}

		public void SetActive(bool value) {
			_active = value;
		}
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component._gameObject = this;
			_components.Add(component);
			return component;
		}
		/// <summary>The first T on this object, else on its descendants, else null.</summary>
		public T GetComponentInChildren<T>() where T : Component {
			foreach (Component component in _components) {
				if (component is T) {
					return (T)component;
				}
			}
			foreach (Transform child in transform._children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) {
					return found;
				}
			}
			return null;
		}
		/// <summary>
		/// For the host: calls the method, public or not, on each component that has it, as the
		/// engine calls Start, Update, FixedUpdate and the trigger messages.
		/// </summary>
		public void SendMessage(string methodName, params object[] args) {
			foreach (Component component in _components.ToArray()) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) {
					method.Invoke(component, args);
				}
			}
		}
	}

	public class Component : Object {
		internal GameObject _gameObject;

		public GameObject gameObject {get{return _gameObject;}}
		public Transform transform {get{return _gameObject.transform;}}
	}

	public class MonoBehaviour : Component {}

	/// <summary>Positions are world positions; a parent keeps its list of children.</summary>
	public class Transform : Component {
		internal List<Transform> _children = new List<Transform>();
		private Transform _parent;
		public Vector3 position;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get{return _parent;}
			set{
				if (_parent != null) {
					_parent._children.Remove(this);
				}
				_parent = value;
				if (value != null) {
					value._children.Add(this);
				}
			}
		}
		public void Translate(float x, float y, float z) {
			position = new Vector3(position.x + x, position.y + y, position.z + z);
		}
	}

	public class Rigidbody2D : Component {
		public bool isKinematic;
		public float gravityScale = 1;
		public float drag;
		public float mass = 1;
		public Vector2 velocity;

		public Vector2 position {get{return transform.position;}}

		public void MovePosition(Vector2 position) {
			transform.position = position;
		}
		public void AddForce(Vector2 force, ForceMode2D mode) {
			if (!isKinematic) {
				velocity = velocity + new Vector2(force.x * Time.fixedDeltaTime / mass, force.y * Time.fixedDeltaTime / mass);
			}
		}
	}

	public class Collider : Component {}

	public class Renderer : Component {
		public Material sharedMaterial;
	}

	public class Material : Object {}

	/// <summary>The engine's asset folder: the host stores each asset under its path.</summary>
	public static class Resources {
		public static Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		public static Object Load(string path) {
			Object asset;
			Assets.TryGetValue(path, out asset);
			return asset;
		}
	}
}
