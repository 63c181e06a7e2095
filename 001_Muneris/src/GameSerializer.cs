using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// XML reading and writing of tables and saves. A versioned save file holds a VersionedSave whose
/// data is the encrypted XML of the object; writing one bumps its version in ServerSyncController's
/// cache and queues its upload. A guest (neighbour visit) never writes.
/// </summary>
public static class GameSerializer {

	public static T DeserializeObject2<T>(string xml){
		if(string.IsNullOrEmpty(xml)) return default(T);
		try{
			using(StringReader reader = new StringReader(xml.TrimStart('\uFEFF'))){
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}catch(Exception e){
			Debug.Log("Error at deserializing " + typeof(T).Name + ": " + e.Message);
			return default(T);
		}
	}

	public static T DeserializeObject<T>(string path){
		return DeserializeObject<T>(path, true, true);
	}

	/// <summary>
	/// Reads the file as plain XML, or as encrypted XML if it is not plain; default(T) when it
	/// cannot be read.
	/// </summary>
	public static T DeserializeObject<T>(string path, bool giveErrorMessage, bool returnWhenPathDoesNotExist){
		if(returnWhenPathDoesNotExist && !File.Exists(path)){
			if(giveErrorMessage) Debug.Log("File does not exist: " + path);
			return default(T);
		}
		string text = File.ReadAllText(path, Encoding.UTF8).Trim();
		if(!text.StartsWith("<")) text = SecurityUtils.Decrypt(text);
		T obj = DeserializeObject2<T>(text);
		if(obj == null && giveErrorMessage) Debug.Log("Cannot deserialize file: " + path);
		return obj;
	}

	public static string SerializeToString<T>(T obj){
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
		ns.Add("", "");
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.OmitXmlDeclaration = true;
		StringBuilder sb = new StringBuilder();
		using(XmlWriter writer = XmlWriter.Create(sb, settings)){
			new XmlSerializer(obj != null ? obj.GetType() : typeof(T)).Serialize(writer, obj, ns);
		}
		return sb.ToString();
	}

	/// <summary>
	/// isVersioned: write the object as a versioned save (encrypted, versioned, uploaded);
	/// otherwise as plain XML.
	/// </summary>
	public static void SerializeObject<T>(T obj, string path, bool isVersioned){
		if(!isVersioned){
			File.WriteAllText(path, SerializeToString(obj), new UTF8Encoding(false));
			return;
		}
		string fileName = Path.GetFileName(path);
		VersionedSave save = ServerSyncController.UpdateVersionedSaveWithNewData(fileName, SecurityUtils.Encrypt(SerializeToString(obj)));
		if(save == null) return;
		File.WriteAllText(path, SerializeToString(save), new UTF8Encoding(false));
		if(UnityEngine.Object.FindObjectOfType(typeof(ServerSyncController)) != null){
			ServerSyncController.UploadSaveData(fileName);
		}
	}
}
