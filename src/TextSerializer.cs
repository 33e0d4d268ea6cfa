/*
 * Reads and writes XML-serialized objects from plain files, encrypted files and Resources text
 * assets, plus small path and time-format helpers. Loaders return the XML text, or an empty string
 * on failure, and each Deserialize method treats empty text as failure before handing the text to
 * DeserializeObjectFromString. Deserialize errors are not thrown. They are kept in one static
 * string shared by every call: the Deserialize entry points clear it first, and
 * GetDeserializedErrorString reads it. A later call replaces an earlier call's message. Exceptions
 * from the Serialize methods reach the caller.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;

public class TextSerializer : MonoBehaviour
{
	/// <summary>
	/// Holds the last load or deserialize error. Empty means the last deserialize call succeeded.
	/// </summary>
	private static string	_deserializeErrorString = string.Empty;

	/// <summary>
	/// 텍스트 XML을 메모리로 로드합니다.
	/// </summary>
	public static string LoadXmlFromFile(string _filePath)
    {
        // A missing file gives an empty string and a message, not an exception.
        if (File.Exists(_filePath) == false)
        {
            _deserializeErrorString = string.Format("File({0}) does not exists", _filePath);
            return string.Empty;
        }

		using (StreamReader _streamReader = new StreamReader(_filePath, Encoding.UTF8))
        {
            try
            {
                // If reading throws, the exception text is kept and the empty string after the
                // block is returned.
                return _streamReader.ReadToEnd();
            }
            catch (Exception _exception)
            {
                _deserializeErrorString = _exception.ToString();
            }
            finally
            {
                _streamReader.Close();
            }
        }
        return string.Empty;
    }

	/// <summary>
	/// The whole file goes through a CryptoStream with the key's decryptor. A wrong key or damaged
	/// data usually throws a CryptographicException while reading, which is caught, so empty text
	/// is returned. Exceptions from File.Open itself are not caught.
	/// </summary>
	public static string LoadXmlFromEncryptFile(string _filePath, SymmetricAlgorithm key)
	{
		if (File.Exists(_filePath) == false)
		{
			_deserializeErrorString = string.Format("File({0}) does not exists", _filePath);
			return string.Empty;
		}
		
		using (var fs = File.Open(_filePath, FileMode.Open))
		{
			using (var cryptostream = new CryptoStream(fs, key.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using (var streamReader = new StreamReader(cryptostream, Encoding.UTF8))
				{
					try
					{
						return streamReader.ReadToEnd();
					}
					catch (System.Exception exception)
					{
						_deserializeErrorString = exception.ToString();
					}
					finally
					{
						streamReader.Close();
						cryptostream.Close();
						fs.Close();
					}
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// 텍스트 XML을 메모리로 로드합니다.
	/// </summary>
	public static string LoadXmlFromResource(string resourcePath, string txtName)
	{
		// The resource path is resourcePath and txtName joined without a separator, e.g. "Data/" +
		// "Items" gives "Data/Items", so resourcePath needs its trailing slash.
		TextAsset textAsset = Resources.Load(resourcePath + txtName, typeof(TextAsset)) as TextAsset;
		
		if(textAsset == null)
		{
			_deserializeErrorString = string.Format("Resource({0}) does not exists", txtName);
			return string.Empty;
		}

		return textAsset.text;
	}

	/// <summary>
	/// Deserializes the object from a file.
	/// </summary>
	/// <returns>Deserialized Object, null if deserialize has failed.</returns>
	public static object DeserializeObjectFromFile(string _filePath, Type _type)
	{
		// Clearing comes first because DeserializeObjectFromString decides success by whether this
		// string is empty.
		_deserializeErrorString = string.Empty;
		
		string _xml = LoadXmlFromFile(_filePath);

		if (_xml.Length <= 0)
		{
			return null;
		}
		return DeserializeObjectFromString(_filePath, _xml, _type);
	}

	public static object DeserializeObjectFromResource(string resourcePath, string txtName, Type _type)
	{
		_deserializeErrorString = string.Empty;
		
		string _xml = LoadXmlFromResource(resourcePath, txtName);
		
		if (_xml.Length <= 0)
		{
			return null;
		}
		return DeserializeObjectFromString(txtName, _xml, _type);
	}

	/// <summary>
	/// Deserializes the object from string.
	/// </summary>
	/// <returns>Deserialized Object, null if deserialize has failed.</returns>
	public static object DeserializeObjectFromString(string source, string text, Type _type)
	{
		// Callers must clear the error string first, as the entry points here do; any message left
		// from an earlier call makes this return null.
		object _object = null;
		
		StringReader _stringReader = null;
		XmlTextReader _textReader = null;
		
		try
        {
            _stringReader = new StringReader(text);
			
			_textReader = new XmlTextReader(_stringReader);
			// With no resolver, the reader does not fetch external DTDs or entities.
			_textReader.XmlResolver = null;
			
			XmlSerializer _serializer = new XmlSerializer(_type);
			
			// The unknown-item handlers write the error string, so any unknown node, element or
			// attribute makes the whole call return null even when Deserialize succeeds. Each
			// handler overwrites the string, so only the last such message is kept.
			_serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
			_serializer.UnknownElement += new XmlElementEventHandler(serializer_UnknownElement);
			_serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);

            _object = _serializer.Deserialize(_textReader);

        }
        catch (Exception _exception)
        {
            // Exception text is added to any unknown-item message already recorded.
            _deserializeErrorString = _deserializeErrorString + _exception.ToString();
        }
        finally
        {
			if (_textReader != null)
			{
                _textReader.Close();
				_textReader = null;
            }
			if (_stringReader != null)
			{
				_stringReader.Close();
				_stringReader = null;
			}
			
        }

		if (string.IsNullOrEmpty(_deserializeErrorString))
        {
            return _object;
        }
		
		// The source is added to the message, e.g. "...::Items" for a resource, or the file path
		// for a file.
		_deserializeErrorString = _deserializeErrorString + "::" + source;

        return null;
    }

	/// <summary>
	/// Deserializes the object from encrypted file.
	/// </summary>
	/// <returns></returns>
	public static object DeserializeObjectFromEncryptFile(string _filePath, Type _type, SymmetricAlgorithm key)
	{
		_deserializeErrorString = string.Empty;
		
		string _xml = LoadXmlFromEncryptFile(_filePath, key);
		
		if (_xml.Length <= 0)
		{
			return null;
		}
		return DeserializeObjectFromString(_filePath, _xml, _type);
	}

	public static string GetDeserializedErrorString()
    {
        return _deserializeErrorString;
    }

	/// <summary>
	/// 데이터를 Serialize해서 지정된 경로에 파일로 생성합니다.
	/// </summary>
	public static void SerializeObject(string path, object obj, Type type)
	{
		// Passing false overwrites the file. The empty prefix and namespace keep the serializer
		// from adding xmlns:xsi and xmlns:xsd to the root element.
		using (TextWriter tw = new StreamWriter(path, false, Encoding.UTF8))
		{
			try
			{
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("", "");
				
				XmlSerializer xmlSerializer = new XmlSerializer(type);
				xmlSerializer.Serialize(tw, obj, ns);
			}
			catch (System.Exception)
			{
				throw;
				
			}
			finally
			{
				tw.Close();
			}
		}
	}
	/// <summary>
	/// 데이터를 Serialize해서 지정된 경로에 파일로 생성합니다. 파일은 지정된 암호화 프로바이더로 암호화됩니다.
	/// </summary>
	public static void SerializeEncryptObject(string path, object obj, Type type, SymmetricAlgorithm key)
	{
		// The file is encrypted with the key's encryptor. Closing the writer before the
		// CryptoStream, and that before the file, lets the final padded block reach the file
		// before it is closed.
		using (var fs = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
		{
			using (var cryptostream = new CryptoStream(fs, key.CreateEncryptor(), CryptoStreamMode.Write))
			{
				using (var streamWriter = new StreamWriter(cryptostream, Encoding.UTF8))
				{
					try
					{
						XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
						ns.Add("", "");
						
						XmlSerializer xmlSerializer = new XmlSerializer(type);
						xmlSerializer.Serialize(streamWriter, obj, ns);
					}
					catch (System.Exception)
					{
						throw;
						
					}
					finally
					{
						streamWriter.Close();
						cryptostream.Close();
						fs.Close();
					}
				}
			}
		}
	}

	private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
	{
		// The line number, name and text of the node go into the shared error string, replacing
		// anything already there.
		_deserializeErrorString = string.Format("Unknown Node : ({0}) {1} / {2}",
			e.LineNumber, e.Name, e.Text);
	}
	
	private static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
	{
		_deserializeErrorString = string.Format("Unknown Element : ({0}) {1}",
			e.LineNumber, e.Element.Name);
	}
	
	private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
	{
		_deserializeErrorString = string.Format("Unknown Attribute : ({0}) {1} / {2}",
			e.LineNumber, e.Attr.Name, e.Attr.Value);
	}

	/// <summary>
	/// Converts the utf8 array to string.
	/// </summary>
	/// <returns>converted string</returns>
	public static string UTF8ByteArrayToString(byte[] _characters)
	{
		
		// Decodes the bytes as UTF-8; invalid sequences are decoded rather than thrown, with the
		// default UTF8Encoding.
		UTF8Encoding encoding = new UTF8Encoding();
		string _constructedString = encoding.GetString(_characters);
		
		return (_constructedString);
	}
	
	/// <summary>
	/// Converts the string to utf8 array.
	/// </summary>
	/// <returns>converted byte array</returns>
	public static byte[] StringToUTF8ByteArray(string _string)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] _byteArray = encoding.GetBytes (_string);
		
		return (_byteArray);
	}

	/// <summary>
	/// Documents폴더에 있는 업데이트 파일의 경로 얻기
	/// </summary>
	public static string GetDocumentsFilePath(string fileName)
	{	
		if(Application.isEditor)
		{
			// 유니티 에디터에서 실행 시 iPhonePlayer를 테스트하기 위해 경로를 변경
			string editorStr = "Assets";
			// In the editor, the trailing "Assets" is cut from dataPath to give the project
			// folder, e.g. "/proj/Assets" gives "/proj/", so the file sits at "/proj/" + fileName.
			string prevStr = Application.dataPath.Substring(0, Application.dataPath.Length-editorStr.Length);
			
			return Path.Combine(prevStr, fileName);
		}
			
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// iTunes file sharing must be enabled..
			return Path.Combine(Application.persistentDataPath, fileName);
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			return Path.Combine(Application.persistentDataPath, fileName);
		}
		else
		{
			return Path.Combine(Application.dataPath, fileName);
		}
	}

	/// <summary>
	/// 업데이트 파일을 받기 위해 임시로 사용하는 경로
	/// Android에서는 External의 업데이트 폴더에 바로 받지 말라고 권유하고 있지만,
	/// 프로젝트 외부 파일을 Resources 파일로 가져오지 못하기 때문에 여기에 임시로 저장한다.
	/// </summary>
	public static string GetTemporaryCachedPath(string filename)
	{
		// On phones the temporary cache folder is used; on other platforms the same path as
		// GetDocumentsFilePath.
		if(Application.platform == RuntimePlatform.IPhonePlayer ||
		   Application.platform == RuntimePlatform.Android)
		{
			return Path.Combine(Application.temporaryCachePath, filename);
		}
		else
		{
			return TextSerializer.GetDocumentsFilePath(filename);
		}
	}
	
    public static string ConvertMillisecondsToRecord(System.Diagnostics.Stopwatch watch)
    {
        // ElapsedMilliseconds is cast to int, so elapsed times beyond int range overflow before
        // formatting.
        return ConvertMillisecondsToRecord((int)watch.ElapsedMilliseconds);
    }
    public static string ConvertMillisecondsToRecord(TimeSpan span)
    {
        return ConvertMillisecondsToRecord((int)span.TotalMilliseconds);
    }
    public static string ConvertMillisecondsToRecord(int millisecond)
    {
        string ret = "-:--.--";
        // Zero or negative times show the placeholder. For 83456 ms the TimeSpan is 1 min 23 s 456
        // ms, giving "1:23.45". Hours are not shown, so 3,723,000 ms gives "2:03.00".
        if (millisecond > 0)
        {
			TimeSpan ts = TimeSpan.FromMilliseconds(millisecond);
			ret = string.Format("{0}:{1:D2}.{2:D2}",
				ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }
        return ret;
    }

    public static string DateTimeNow()
    {
        // "hh" is the 12-hour clock with no AM/PM marker, so morning and evening times look the
        // same.
        return DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss");
    }

}
