/*
 * Wraps Unity's platform folders and System.IO calls to save and load data as binary-formatted
 * objects, raw bytes or encoded text. The three path properties only return Unity's persistent,
 * temporary-cache and streaming-assets directories, which callers combine with file names.
 * CreateDirectory works on the parent folder of a file path, so call it before the write methods,
 * because they do not create folders themselves. ReadBytes and ReadText return null for a missing
 * file, while ReadSerialize opens the file directly and lets FileStream throw.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// File helper.
/// 文件辅助工具
/// </summary>
public class FileHelper
{
    /// <summary>
    /// 运行时存放目录
    /// </summary>
    public static string DataPath
    {
        get {
            return Application.persistentDataPath;
        }
    }
    /// <summary>
    /// 获取临时文件存放的目录
    /// </summary>
    public static string CachePath
    {
        get {
            return Application.temporaryCachePath;
        }
    }
    /// <summary>
    /// 获取包方式的目录
    /// </summary>
    public static string StreamAssetPath
    {
        get {
            return Application.streamingAssetsPath;
        }
    }

    /// <summary>
    /// 创建路径对应的所有目录
    /// </summary>
    public static bool CreateDirectory(string path)
    {
        // GetDirectoryName keeps only the folder part, so "a/b/save.dat" yields "a/b"; a full file
        // path is expected, and a bare folder path would have its last segment dropped as if it
        // were a file name.
        string d = Path.GetDirectoryName(path);
        if (!Directory.Exists(d)) {
            // Directory.CreateDirectory builds every missing level at once, and Exists on the
            // returned DirectoryInfo reports whether the folder is now there.
            return Directory.CreateDirectory(d).Exists;
        }
        return true;
    }

    /// <summary>
    /// 序列化存储到文件
    /// </summary>
    public static void WriteSerialize<T>(string path, T dataSerializable)
    {
        // FileMode.Create truncates an existing file or makes a new one, so earlier content is
        // replaced rather than merged.
        Stream fstream = new FileStream(path, FileMode.Create, FileAccess.Write);
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFomat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // BinaryFormatter requires the object graph to be marked [Serializable], otherwise
        // Serialize throws.
        binFomat.Serialize(fstream, dataSerializable);
        fstream.Close();
        fstream = null;
    }

    /// <summary>
    /// 从文件读取序列化的数据
    /// </summary>
    public static T ReadSerialize<T>(string path)
    {
        Stream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFomat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        object obj = binFomat.Deserialize(fstream);
        fstream.Close();
        fstream = null;
        // Deserialize returns object, and this cast throws InvalidCastException when the stored
        // root is not a T.
        return (T)obj;
    }

    /// <summary>
    /// 二进制形式写入文件
    /// </summary>
    public static void WriteBytes(string path, byte[] data)
    {
        File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// 读取字节
    /// </summary>
    public static byte[] ReadBytes(string path)
    {
        if (File.Exists(path)) {
            return File.ReadAllBytes(path);
        }
        else {
            // Null, not an empty array, signals a missing file; an existing empty file returns a
            // zero-length array.
            return null;
        }
    }
    /// <summary>
    /// Writes the text.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="data">Data.</param>
    /// <param name="encode">Encode.</param>
    public static void WriteText(string path, string data, System.Text.Encoding encode)
    {
        // Append is false, so any existing file is overwritten with data.
        StreamWriter sw = new StreamWriter(path, false, encode);   //实例化一个sw 
        sw.Write(data);
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Writes the text append.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="addData">Data.</param>
    /// <param name="encode">Encode.</param>
    public static void WriteTextAppend(string path, string addData, System.Text.Encoding encode)
    {
        // Append is true, so text goes after the existing content, and the file is created if
        // absent.
        StreamWriter sw = new StreamWriter(path, true, encode);
        sw.Write(addData);
        sw.Flush();                                  
        sw.Close();
    }

    public static string ReadText(string path, System.Text.Encoding encode)
    {
        string retStr = null;
        if (File.Exists(path)) {
            // This StreamReader constructor detects a byte order mark, which can override encode
            // when the file starts with one.
            StreamReader sr = new StreamReader(path, encode);
            retStr = sr.ReadToEnd();
            sr.Close();
        }
        return retStr;
    }
}
