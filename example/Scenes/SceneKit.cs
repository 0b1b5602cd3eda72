using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LordeNor.Example
{
	/// <summary>
	/// Builds scene objects the way a scene file holds them: named objects in a hierarchy, components
	/// whose serialized fields hold what the inspector shows. A field the scene leaves unset still
	/// comes out of a scene file as an empty string, an empty list or a fresh [Serializable] object,
	/// never null, so Add fills those in as the scene loader does.
	/// </summary>
	public static class SceneKit
	{
		public static GameObject Object(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			return go;
		}

		public static GameObject Object(string name, GameObject parent, Vector2 position)
		{
			GameObject go = Object(name, parent);
			go.transform.position = position;
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			T component = go.AddComponent<T>();
			FillSerializedDefaults(component, 0);
			return component;
		}

		/// <summary>A child object holding one component.</summary>
		public static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Add<T>(Object(name, parent));
		}

		public static Text Text(string name, GameObject parent, string value = "")
		{
			Text text = Add<Text>(name, parent);
			text.text = value;
			return text;
		}

		public static Image Image(string name, GameObject parent, string sprite = null)
		{
			Image image = Add<Image>(name, parent);
			if (sprite != null)
			{
				image.sprite = Sprite(sprite);
			}
			return image;
		}

		/// <summary>A button whose OnClick list calls `onClick`, as wired in the inspector.</summary>
		public static Button Button(string name, GameObject parent, UnityAction onClick)
		{
			Button button = Add<Button>(name, parent);
			Text(name + "Label", button.gameObject, name);
			if (onClick != null)
			{
				button.onClick.AddListener(onClick);
			}
			return button;
		}

		public static EasyTween Tween(string name, GameObject parent, GameObject target)
		{
			EasyTween tween = Add<EasyTween>(name, parent);
			tween.rectTransform = target.transform;
			return tween;
		}

		public static EventSystem EventSystem()
		{
			return Add<EventSystem>(Object("EventSystem"));
		}

		/// <summary>Art: a blank sprite with that name.</summary>
		public static Sprite Sprite(string name)
		{
			Sprite sprite = UnityEngine.Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		/// <summary>An asset the scene refers to (a prefab or a settings asset under Resources).</summary>
		public static T Asset<T>(string path) where T : UnityEngine.Object
		{
			T asset = Resources.Load<T>(path);
			if (asset == null)
			{
				throw new InvalidOperationException("Missing asset Resources/" + path + " (" + typeof(T).Name + ")");
			}
			return asset;
		}

		/// <summary>A box collider whose transform sits on the middle of its top edge.</summary>
		public static BoxCollider2D Block(string name, GameObject parent, string layer, Vector2 topCenter, Vector2 size)
		{
			GameObject go = Object(name, parent, topCenter);
			go.layer = LayerMask.NameToLayer(layer);
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = size;
			box.offset = new Vector2(0f, -size.y / 2f);
			return box;
		}

		static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(UnityEngine.Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType
				&& t.GetCustomAttribute<SerializableAttribute>(false) != null;
		}

		static Type ListElement(Type t)
		{
			if (t.IsArray)
			{
				// Unity serializes one-dimensional arrays only.
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		/// <summary>Empty strings, lists and [Serializable] objects for the unset serialized fields.</summary>
		static void FillSerializedDefaults(object target, int depth)
		{
			if (depth > 6)
			{
				return;
			}
			for (Type t = target.GetType(); !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					Type ft = f.FieldType;
					object value = f.GetValue(target);
					if (value == null)
					{
						if (ft == typeof(string))
						{
							f.SetValue(target, "");
						}
						else if (ft.IsArray && ft.GetArrayRank() == 1)
						{
							f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
						}
						else if (ListElement(ft) != null)
						{
							f.SetValue(target, Activator.CreateInstance(ft));
						}
						else if (IsSerializableClass(ft) && ft.Namespace != "UnityEngine" && ft.GetConstructor(Type.EmptyTypes) != null)
						{
							object nested = Activator.CreateInstance(ft);
							FillSerializedDefaults(nested, depth + 1);
							f.SetValue(target, nested);
						}
					}
					else if (IsSerializableClass(ft) && ft.Namespace != "UnityEngine")
					{
						FillSerializedDefaults(value, depth + 1);
					}
				}
			}
		}
	}
}
