/*
 * Makes a deep copy by binary-serializing the object into a memory stream and reading it back.
 * Null gives default, and every type in the object graph must be serializable.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class ObjectCopier
{
	public static T Clone<T>(T source)
    {
		if (ReferenceEquals(source, null))
		{
			return default(T);
		}
		
		
		IFormatter formatter = new BinaryFormatter();
		Stream stream = new MemoryStream();
		using (stream)
		{
			formatter.Serialize(stream, source);
			stream.Seek(0, SeekOrigin.Begin);
			return (T)formatter.Deserialize(stream);
		}
		
	}	
}
