using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using File = PortableIO.File;

/// <summary>
/// The store cache file: the XmlSerializer XML of the object, encrypted with EncryptionUtils and
/// kept as Base64 text.
/// </summary>
public static class XMLSerializationUtils
{
	private const string PASSWORD = "st0reC4che-unl0ck";
	private const string SALT = "v1llaS4lt";

	/// <summary>
	/// The cached store state; a missing or unreadable file gives a not-purchased one.
	/// </summary>
	public static WP8StoreUnlock DeserializeStoreCacheFromXML(string path)
	{
		try
		{
			string text;
			using (StreamReader reader = new StreamReader(File.GetReadStream(path), Encoding.UTF8))
			{
				text = reader.ReadToEnd();
			}
			string xml = EncryptionUtils.Decrypt(text.Trim(), PASSWORD, SALT);
			XmlSerializer serializer = new XmlSerializer(typeof(WP8StoreUnlock));
			using (StringReader xmlReader = new StringReader(xml))
			{
				WP8StoreUnlock result = serializer.Deserialize(xmlReader) as WP8StoreUnlock;
				if (result != null)
					return result;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Could not read the store cache " + path + ": " + e.Message);
		}
		return new WP8StoreUnlock();
	}

	public static void SerializeEncryptedToXML<T>(string path, T obj)
	{
		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			string xml;
			using (StringWriter writer = new StringWriter())
			{
				serializer.Serialize(writer, obj);
				xml = writer.ToString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(EncryptionUtils.Encrypt(xml, PASSWORD, SALT));
			using (Stream file = File.GetWriteStream(path))
			{
				file.Write(bytes, 0, bytes.Length);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not write the store cache " + path + ": " + e.Message);
		}
	}
}
