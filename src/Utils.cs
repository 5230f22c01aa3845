/*
 * JSON and copy helpers. FileToObject loads a text resource and parses it with Newtonsoft through
 * ToObject. DeepCopy clones an object by serializing it to binary and reading it back.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class Utils
{
	static JsonSerializerSettings serializerSettings = new JsonSerializerSettings ();

	public static T DeepCopy<T>(T other)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			BinaryFormatter formatter = new BinaryFormatter();
			// Every type in the object graph must be serializable, or Serialize throws.
			formatter.Serialize(ms, other);
			ms.Position = 0;
			return (T)formatter.Deserialize(ms);
		}
	}

	public static T FileToObject<T>(string path)
	{
		TextAsset file = Resources.Load(path) as TextAsset;
		// as yields null when the resource is missing or is not text, and then file.text throws.
		return ToObject<T>(file.text);
	}

	public static string ToJson(object ob){
		return JsonConvert.SerializeObject (ob);
	}

	public static T ToObject<T>(string json){
		// Replace makes the deserializer build new objects rather than fill existing ones; this
		// setting lives on a shared static.
		serializerSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;
		return JsonConvert.DeserializeObject<T>(json, serializerSettings);
	}
}
