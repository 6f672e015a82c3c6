using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Writes each static data file from the readable source beside it: for every &lt;name&gt;.bytes.json under the data folder
/// (src/Resources/Data unless given), the object that loads &lt;name&gt;.bytes (named by "$type") is created, its fields are
/// set from the source by name, and its own Save writes the file, after the float header ("$header") that its loader checks.
/// (Not &lt;name&gt;.json: Resources.Load("Data/&lt;name&gt;") could take it for the data file.)
/// In a source: enums by name, lists and sets as arrays, dictionaries as objects, nested objects as objects ("$type"
/// where a field holds a subclass), unset fields keep the values that the class gives them. Scene objects (components)
/// also take "transform": { "position": ... }, "$components" (their other components, such as a collider, by type name)
/// and "$children" (components beneath them).
/// </summary>
static class DataBuilder
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Type[] gameTypes = typeof(ISerializable).Assembly.GetTypes().Concat(typeof(UnityEngine.Object).Assembly.GetTypes()).ToArray();

	static void Main(string[] args)
	{
		string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("src", "Resources", "Data"));
		// a Save that reads other data (a spawner reads its spawn zones) reads the files written before it
		UnityEngine.Hosting.Engine.ResourcesPath = Path.GetDirectoryName(folder);
		foreach (string source in Directory.GetFiles(folder, "*.bytes.json", SearchOption.AllDirectories).OrderBy(s => s, StringComparer.Ordinal))
		{
			string target = source.Substring(0, source.Length - ".json".Length);
			try
			{
				JsonNode root = JsonNode.Parse(File.ReadAllText(source));
				ISerializable data = (ISerializable)Convert(root, typeof(ISerializable), null);
				using (BinaryWriter writer = new BinaryWriter(File.Create(target)))
				{
					if (root["$header"] != null)
						writer.Write(root["$header"].GetValue<float>());
					data.Save(writer);
				}
				Console.WriteLine(Path.GetRelativePath(Environment.CurrentDirectory, target));
			}
			catch (Exception e)
			{
				throw new InvalidDataException("Can't build " + target + " from " + source, e);
			}
		}
	}

	static object Convert(JsonNode node, Type type, object current)
	{
		if (node == null)
			return null;
		if (type.IsEnum)
			return Enum.Parse(type, node.GetValue<string>());
		if (type.IsPrimitive || type == typeof(string))
			return node.Deserialize(type);
		if (type.IsArray)
		{
			JsonArray items = node.AsArray();
			Array array = Array.CreateInstance(type.GetElementType(), items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(Convert(items[i], type.GetElementType(), null), i);
			return array;
		}

		JsonNode subclass = node is JsonObject ? node["$type"] : null;
		object result = subclass != null ? Create(gameType(subclass.GetValue<string>())) : current ?? Create(type);
		if (result is IDictionary map)
		{
			Type[] kv = map.GetType().GetGenericArguments();
			map.Clear();
			foreach (var entry in node.AsObject())
				map.Add(kv[0].IsEnum ? Enum.Parse(kv[0], entry.Key) : System.Convert.ChangeType(entry.Key, kv[0], CultureInfo.InvariantCulture), Convert(entry.Value, kv[1], null));
		}
		else if (node is JsonArray items)
		{
			// a list, a set or NGUI's BetterList: whatever has Clear() and Add(item)
			MethodInfo add = result.GetType().GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == 1);
			result.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(result, null);
			foreach (JsonNode item in items)
				add.Invoke(result, new[] { Convert(item, add.GetParameters()[0].ParameterType, null) });
		}
		else
		{
			// a scene object's other components, as "$components": { "<type>": { fields } }
			if (node["$components"] is JsonObject components)
				foreach (var component in components)
					Convert(component.Value, typeof(UnityEngine.Component), ((UnityEngine.Component)result).gameObject.AddComponent(gameType(component.Key)));
			foreach (var member in node.AsObject().Where(m => !m.Key.StartsWith("$")))
				set(result, member.Key, member.Value);
			// its children, as "$children": [ components, each on an object beneath it ]; they count only in an active
			// object, so it is made active with them, as in a scene (their Awake runs then)
			if (node["$children"] is JsonArray children)
			{
				UnityEngine.Component parent = (UnityEngine.Component)result;
				foreach (JsonNode child in children)
				{
					UnityEngine.Component component = (UnityEngine.Component)Convert(child, typeof(UnityEngine.Component), null);
					component.transform.SetParent(parent.transform, false);
					component.gameObject.SetActive(true);
				}
				parent.gameObject.SetActive(true);
			}
		}
		return result;
	}

	// A field by name, in the class or its bases (an auto-property by its backing field), or else a property with a setter
	static void set(object target, string name, JsonNode value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, Fields) ?? type.GetField("<" + name + ">k__BackingField", Fields);
			PropertyInfo property = type.GetProperty(name, Fields);
			if (field != null)
				field.SetValue(target, Convert(value, field.FieldType, field.GetValue(target)));
			else if (property != null && property.CanWrite)
				property.SetValue(target, Convert(value, property.PropertyType, property.CanRead ? property.GetValue(target) : null));
			else if (property != null && value is JsonObject)
				Convert(value, property.PropertyType, property.GetValue(target)); // an object held by a getter (a component's transform) is filled
			else
				continue;
			return;
		}
		throw new MissingFieldException(target.GetType().FullName, name);
	}

	static Type gameType(string name)
	{
		return gameTypes.FirstOrDefault(t => t.FullName == name) ?? gameTypes.Single(t => t.Name == name);
	}

	// A component on a new inactive game object (its Awake doesn't run: this is no scene); otherwise the constructor
	// with the fewest parameters, given their defaults
	static object Create(Type type)
	{
		if (typeof(UnityEngine.Component).IsAssignableFrom(type))
		{
			UnityEngine.GameObject gameObject = new UnityEngine.GameObject(type.Name);
			gameObject.SetActive(false);
			return gameObject.AddComponent(type);
		}
		ConstructorInfo constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		                                  .OrderBy(c => c.GetParameters().Length).First();
		return constructor.Invoke(constructor.GetParameters().Select(p => p.HasDefaultValue && p.DefaultValue != null ? p.DefaultValue
			: (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray());
	}
}
