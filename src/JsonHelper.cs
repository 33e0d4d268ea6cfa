/*
 * Converts objects to and from JSON text with Newtonsoft's JsonConvert. The compressed variants
 * turn the JSON into UTF-8 bytes, run them through CLZF2.Compress and Base64-encode the result,
 * and the reader undoes those steps in reverse order. The compressed reader therefore only accepts
 * strings made by SerializeObjectWithCompression. The plain methods swallow exceptions and return
 * default(T) or null, while the compressed reader lets failures reach the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class JsonHelper
{
    /// <summary>
    /// Shared by all callers; the deserialize methods clear it and nothing in this class adds to
    /// it.
    /// </summary>
    private static List<string> errors = new List<string>();

    /// <summary>
    /// Json文本反序列化，返回对象。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json"></param>
    /// <returns></returns>
    public static T DeserializeObject<T>(string json)
    {
        if (Application.isEditor) {
        }

        errors.Clear();
        T t;
        try {
            t = JsonConvert.DeserializeObject<T>(json);
        }
        catch (System.Exception) {
            // Any failure, such as malformed JSON, becomes default(T): null for reference types
            // and zero for numbers, which looks the same as a parsed "null".
            t = default(T);
        }

        return t;
    }

    /// <summary>
    /// Json文本反序列化，采用了压缩，返回对象。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="json"></param>
    /// <returns></returns>
    public static T DeserializeObjectWithCompression<T>(string json)
    {
        errors.Clear();
        T t;
        try {
            // Throws FormatException when the input is not valid Base64; the catch below passes it
            // on.
            byte[] bytes = Convert.FromBase64String(json);
            byte[] oriBytes = CLZF2.Decompress(bytes);

            string new_json = System.Text.Encoding.UTF8.GetString(oriBytes);
            if (Application.isEditor) {
            }
            t = JsonConvert.DeserializeObject<T>(new_json);
        }
        catch (System.Exception e) {
            t = default(T);
            // Unlike DeserializeObject, errors here propagate to the caller.
            throw e;
        }

        return t;
    }

    /// <summary>
    /// 序列化对象为Json文本。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string SerializeObject(object obj)
    {
        string json = null;
        try {
            json = JsonConvert.SerializeObject(obj);
        }
        catch (System.Exception) {
        }
        // Stays null when serialization threw.
        return json;
    }

    /// <summary>
    /// 序列化对象为Json文本。采用了压缩。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string SerializeObjectWithCompression<T>(object obj)
    {
        string json = null;
        try {
            json = JsonConvert.SerializeObject(obj);
        }
        catch (System.Exception) {
        }
        // If serialization above threw, json is null and GetBytes throws ArgumentNullException, so
        // this method does not return null the way SerializeObject does.
        byte[] oriBytes = System.Text.Encoding.UTF8.GetBytes(json);
        byte[] zippedBytes = CLZF2.Compress(oriBytes);
        return Convert.ToBase64String(zippedBytes);
    }
}
