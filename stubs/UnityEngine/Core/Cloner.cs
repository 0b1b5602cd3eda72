// Stand-in for Unity's object cloning (Instantiate): copies a hierarchy with its components' serialized
// fields and remaps references that point inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation, bool place)
		{
			if (ReferenceEquals(original, null) || original.isDestroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (sourceObject == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				Serialization.CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone;
			Engine.constructing++;
			try
			{
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				clone = CloneObject(sourceObject, null, map, pairs);
				clone.name = sourceObject.name + "(Clone)";
				foreach (KeyValuePair<Component, Component> p in pairs) Serialization.CopyFields(p.Key, p.Value, map);
				if (parent != null) clone.transform.SetParent(parent, worldSpace && !place);
				if (place)
				{
					clone.transform.position = position;
					clone.transform.rotation = rotation;
				}
			}
			finally
			{
				Engine.constructing--;
			}
			Engine.Awaken(clone);
			return original is Component ? (Object)map[original] : clone;
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelfFlag = source.activeSelfFlag;
			copy.tag = source.tag;
			copy.layer = source.layer;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			map[source] = copy;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.isDestroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachInternal(nc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).enabled = b.enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in source.transform.children.ToArray())
				CloneObject(child.gameObject, t, map, pairs);
			return copy;
		}
	}

	// Unity's serialization rules: which fields an asset or a clone carries, and how values are copied.
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fieldCache.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			fieldCache[type] = found;
			return found;
		}

		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericTypeDefinition
				&& (t.GetCustomAttribute<SerializableAttribute>(false) != null || t.Namespace == "UnityEngine");
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsPointer || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			Type element = ElementType(t);
			if (element != null) return ElementType(element) == null && IsSerializable(element);
			if (t.IsGenericType) return t.GetCustomAttribute<SerializableAttribute>(false) != null;
			return IsSerializableClass(t);
		}

		internal static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			CopyFields(source, target, map, 0);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
		}

		// A value for a serialized field that was null: "" for strings, empty collections, a fresh
		// instance of a serializable class.
		internal static object DefaultFor(Type declared, int depth)
		{
			if (declared == typeof(string)) return "";
			if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
			if (ElementType(declared) != null) return Activator.CreateInstance(declared);
			if (!declared.IsValueType && !declared.IsAbstract && depth < 7 && IsSerializableClass(declared) && declared.Namespace != "UnityEngine")
				return NewInstance(declared);
			return null;
		}

		internal static object NewInstance(Type t)
		{
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
		{
			if (value == null) return DefaultFor(declared, depth);
			Type t = value.GetType();
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (t.IsPrimitive || t.IsEnum || value is string || t.Namespace == "UnityEngine" && t.IsValueType) return value;
			Type element = ElementType(t);
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(element, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), element, map, depth + 1), i);
				return dst;
			}
			if (element != null)
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object o in src) dst.Add(CopyValue(o, element, map, depth + 1));
				return dst;
			}
			if (depth >= 7) return null;
			object mappedObject;
			// In this stub, a plain serializable object reached from several fields or elements
			// maps to one shared copy. Unity's serializer, for fields without SerializeReference,
			// gives each reference its own separate copy.
			if (map.TryGetValue(value, out mappedObject)) return mappedObject;
			object copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : NewInstance(t);
			map[value] = copy;
			foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
			return copy;
		}
	}
}
