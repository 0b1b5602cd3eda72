// Stand-in for Unity's asset deserializer: reads the project's assets (prefabs, ScriptableObjects) from plain
// JSON files under <output>/Resources, one file per asset. The shape:
//   prefab:  { "name", "active", "tag", "layer" (name or number), "position", "rotation" (euler), "scale",
//              "components": [ { "type": "ClassName", "enabled": true, "fields": { ... } } ],
//              "children": [ <same shape> ] }
//   asset:   { "type": "ScriptableObjectClass", "name", "fields": { ... } }
// Field values: numbers, booleans, strings, enums by name, vectors and colours as arrays ([x, y(, z, w)],
// [r, g, b(, a)]), lists as arrays, nested [Serializable] objects as objects (a "$type" key picks a subclass).
// References: "ref:Child/Grandchild" (a GameObject inside the same prefab; "ref:" alone is the root),
// "ref:Child:ComponentType" (a component there), "asset:Path" or "asset:Path:ComponentType" (another
// resource; "asset:Path#Child/Grandchild:ComponentType" reaches inside a prefab). Any other string given
// for an art type (Sprite, AudioClip, AnimationClip...) makes a blank placeholder of that type with that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
	internal static class AssetLoader
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		static AssetLoader()
		{
			Host.Resetting += () => cache.Clear();
		}

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static Object Load(string path, Type type)
		{
			Object asset;
			if (!cache.TryGetValue(path, out asset) || asset == null)
			{
				string file = Path.Combine(Root, path.Replace('\\', '/') + ".json");
				if (!File.Exists(file)) return null;
				asset = Read(path, JObject.Parse(File.ReadAllText(file)));
			}
			if (type == null || type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (typeCache.TryGetValue(name, out t)) return t;
			// The game's and the stand-ins' assemblies first, so "Task" is not System.Threading.Tasks.Task;
			// only this load context's copies (several devices may run in one process).
			AssemblyLoadContext own = AssemblyLoadContext.GetLoadContext(typeof(AssetLoader).Assembly);
			try { own.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp")); }
			catch (IOException) { }
			List<Assembly> assemblies = new List<Assembly>(own.Assemblies);
			if (own != AssemblyLoadContext.Default) assemblies.AddRange(AssemblyLoadContext.Default.Assemblies);
			assemblies.Sort((x, y) => Rank(x).CompareTo(Rank(y)));
			foreach (Assembly a in assemblies)
			{
				t = a.GetType(name, false);
				if (t == null)
					foreach (Type candidate in SafeTypes(a))
						if (candidate.Name == name || candidate.FullName == name) { t = candidate; break; }
				if (t != null) break;
			}
			if (t == null) throw new InvalidDataException("Unknown type in asset: " + name);
			typeCache[name] = t;
			return t;
		}

		static int Rank(Assembly a)
		{
			string n = a.GetName().Name;
			int rank = n == "Assembly-CSharp" ? 0 : n == "Stubs" ? 1 : 2;
			// this load context's copies before the default context's (Sort is not stable)
			return AssemblyLoadContext.GetLoadContext(a) == AssemblyLoadContext.GetLoadContext(typeof(AssetLoader).Assembly) ? rank : rank + 3;
		}

		static Type[] SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, x => x != null); }
		}

		sealed class Context
		{
			public GameObject root;
			public readonly List<Action> fills = new List<Action>();
		}

		static Object Read(string path, JObject json)
		{
			Context ctx = new Context();
			if (json["components"] == null && json["type"] != null)
			{
				Type type = FindType((string)json["type"]);
				Object so = (Object)Activator.CreateInstance(type, true);
				so.name = (string)json["name"] ?? Path.GetFileName(path);
				cache[path] = so;
				Fill(so, json["fields"] as JObject, ctx);
				foreach (Action a in ctx.fills) a();
				Messages.CallPlain(so, "Awake");
				Messages.CallPlain(so, "OnEnable");
				return so;
			}
			Engine.constructing++;
			try
			{
				ctx.root = BuildObject(json, null, ctx);
				Engine.RemoveFromScene(ctx.root);
				cache[path] = ctx.root;
				foreach (Action a in ctx.fills) a();
			}
			finally
			{
				Engine.constructing--;
			}
			return ctx.root;
		}

		static GameObject BuildObject(JObject json, Transform parent, Context ctx)
		{
			GameObject go = new GameObject((string)json["name"] ?? "GameObject");
			if (ctx.root == null) ctx.root = go;
			go.activeSelfFlag = json["active"] == null || (bool)json["active"];
			if (json["tag"] != null) go.tag = (string)json["tag"];
			JToken layer = json["layer"];
			if (layer != null) go.layer = layer.Type == JTokenType.Integer ? (int)layer : LayerMask.NameToLayer((string)layer);
			Transform t = go.transform;
			if (json["position"] != null) t.localPosition = (Vector3)ReadValue(json["position"], typeof(Vector3), ctx);
			if (json["rotation"] != null) t.localRotation = Quaternion.Euler((Vector3)ReadValue(json["rotation"], typeof(Vector3), ctx));
			if (json["scale"] != null) t.localScale = (Vector3)ReadValue(json["scale"], typeof(Vector3), ctx);
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			JArray comps = json["components"] as JArray;
			if (comps != null)
				foreach (JObject c in comps)
				{
					Component comp = (Component)Activator.CreateInstance(FindType((string)c["type"]), true);
					go.AttachInternal(comp);
					if (c["enabled"] != null && comp is Behaviour) ((Behaviour)comp).enabled = (bool)c["enabled"];
					JObject fields = c["fields"] as JObject;
					ctx.fills.Add(() => Fill(comp, fields, ctx));
				}
			JArray children = json["children"] as JArray;
			if (children != null)
				foreach (JObject child in children) BuildObject(child, t, ctx);
			return go;
		}

		static void Fill(object target, JObject fields, Context ctx)
		{
			foreach (FieldInfo f in Serialization.Fields(target.GetType()))
			{
				JToken value = fields == null ? null : fields[f.Name];
				if (value != null) f.SetValue(target, ReadValue(value, f.FieldType, ctx));
				else if (f.GetValue(target) == null) f.SetValue(target, Serialization.DefaultFor(f.FieldType, 0));
			}
			if (fields != null)
				foreach (JProperty p in fields.Properties())
					if (p.Name != "$type" && Array.Find(Serialization.Fields(target.GetType()), f => f.Name == p.Name) == null)
						throw new InvalidDataException("No serialized field " + target.GetType().Name + "." + p.Name);
		}

		static float F(JToken t) { return (float)t; }

		static object ReadValue(JToken v, Type type, Context ctx)
		{
			if (v.Type == JTokenType.Null) return Serialization.DefaultFor(type, 0);
			if (type == typeof(string)) return (string)v;
			if (type == typeof(bool)) return (bool)v;
			if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (long)v);
			if (type.IsPrimitive) return Convert.ChangeType(((JValue)v).Value, type, CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type)) return ReadReference((string)v, type, ctx);
			if (type == typeof(Vector2)) return new Vector2(F(v[0]), F(v[1]));
			if (type == typeof(Vector3)) return new Vector3(F(v[0]), F(v[1]), ((JArray)v).Count > 2 ? F(v[2]) : 0f);
			if (type == typeof(Vector4)) return new Vector4(F(v[0]), F(v[1]), F(v[2]), F(v[3]));
			// A Quaternion field is read from three Euler angles here, not from the four x, y, z
			// and w components that Unity stores.
			if (type == typeof(Quaternion)) return Quaternion.Euler(F(v[0]), F(v[1]), F(v[2]));
			if (type == typeof(Color)) return new Color(F(v[0]), F(v[1]), F(v[2]), ((JArray)v).Count > 3 ? F(v[3]) : 1f);
			if (type == typeof(Rect)) return new Rect(F(v[0]), F(v[1]), F(v[2]), F(v[3]));
			if (type == typeof(LayerMask)) return (LayerMask)ReadMask(v);
			Type element = Serialization.ElementType(type);
			if (element != null)
			{
				JArray arr = (JArray)v;
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, arr.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < arr.Count; i++)
				{
					object item = ReadValue(arr[i], element, ctx);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			JObject obj = (JObject)v;
			Type actual = obj["$type"] != null ? FindType((string)obj["$type"]) : type;
			object instance = actual.IsValueType ? Activator.CreateInstance(actual) : Serialization.NewInstance(actual);
			Fill(instance, obj, ctx);
			return instance;
		}

		// A layer mask: a number, or a list of layer names.
		static int ReadMask(JToken v)
		{
			if (v.Type == JTokenType.Integer) return (int)v;
			int mask = 0;
			foreach (JToken n in v) mask |= 1 << LayerMask.NameToLayer((string)n);
			return mask;
		}

		static object ReadReference(string s, Type type, Context ctx)
		{
			if (string.IsNullOrEmpty(s)) return null;
			if (s.StartsWith("ref:"))
			{
				string[] parts = s.Substring(4).Split(':');
				Transform t = parts[0].Length == 0 ? ctx.root.transform : ctx.root.transform.Find(parts[0]);
				if (t == null) throw new InvalidDataException("No object " + parts[0] + " in " + ctx.root.name);
				return Pick(t.gameObject, parts.Length > 1 ? FindType(parts[1]) : null, type);
			}
			if (s.StartsWith("asset:"))
			{
				string[] parts = s.Substring(6).Split(':');
				string[] path = parts[0].Split('#');
				Object asset = Load(path[0], null);
				if (asset == null) throw new InvalidDataException("No asset " + path[0]);
				GameObject go = asset as GameObject;
				if (go != null && path.Length > 1)
				{
					Transform child = go.transform.Find(path[1]);
					if (child == null) throw new InvalidDataException("No object " + path[1] + " in " + path[0]);
					go = child.gameObject;
				}
				return go != null ? Pick(go, parts.Length > 1 ? FindType(parts[1]) : null, type) : asset;
			}
			// Art (sprites, clips, materials...): a blank placeholder with that name.
			Object art = (Object)Activator.CreateInstance(type, true);
			art.name = s;
			return art;
		}

		static Object Pick(GameObject go, Type component, Type declared)
		{
			if (component != null) return go.GetComponent(component);
			if (declared == typeof(GameObject) || declared == typeof(Object)) return go;
			if (declared == typeof(Transform)) return go.transform;
			return go.GetComponent(declared);
		}
	}
}
