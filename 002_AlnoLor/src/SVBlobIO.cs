/*
 * Stores a named blob as zlib-compressed bytes in a file under the app's persistent data path,
 * converting to and from UTF-8 text on access. Contents compresses or decompresses on every get
 * and set, while the file read and write methods move CompressedContents as it is. ParseJson turns
 * JSON into dictionaries, lists and primitives, and ToJson writes such trees back to text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using Ionic.Zlib;
using UnityEngine;

/// <summary>
/// A named blob in local storage (under Application.persistentDataPath), kept zlib-compressed.
/// Contents is the JSON text, CompressedContents the stored bytes.
/// </summary>
public class SVBlobIO
{
    readonly string name;
    readonly bool isUserBlob;

    public byte[] CompressedContents { get; set; }

    public string Contents
    {
        get
        {
            // Every get decompresses the whole blob again; null bytes give null text.
            return CompressedContents == null ? null : Encoding.UTF8.GetString(SVZip.ConvertBytesZlib(CompressedContents, CompressionMode.Decompress));
        }
        set
        {
            CompressedContents = value == null ? null : SVZip.ConvertBytesZlib(Encoding.UTF8.GetBytes(value), CompressionMode.Compress);
        }
    }

    public SVBlobIO(string name, bool isUserBlob = false)
    {
        this.name = name;
        this.isUserBlob = isUserBlob;
    }

    string FilePath
    {
        // User blobs get a "user_" prefix, so "save" maps to user_save.blob and stays apart from a
        // shared blob of the same name.
        get { return Path.Combine(Application.persistentDataPath, (isUserBlob ? "user_" : "") + name + ".blob"); }
    }

    public void ReadContentsFromLocalStorageImmediate(bool ignoreMissing = false)
    {
        // A missing file leaves CompressedContents null instead of throwing.
        CompressedContents = File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;
    }

    public IEnumerable ReadContentsFromLocalStorageCoroutine(bool ignoreMissing = false)
    {
        // The read happens in full before the first yield; the coroutine only adds one step for
        // the caller.
        ReadContentsFromLocalStorageImmediate(ignoreMissing);
        yield return null;
    }

    public void WriteContentsToLocalStorageImmediate()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        // The directory is created first in case it does not exist yet, and null contents are
        // written as an empty file.
        File.WriteAllBytes(FilePath, CompressedContents ?? new byte[0]);
    }

    /// <summary>A shipped blob is stored as it is written here: nothing to undo.</summary>
    public static byte[] doDecode(byte[] bytes)
    {
        return bytes;
    }

    /// <summary>Checks that the bytes are a compressed blob and hands them on.</summary>
    public static byte[] decodeCompressed(byte[] bytes)
    {
        SVZip.ConvertBytesZlib(bytes, CompressionMode.Decompress);
        return bytes;
    }

    /// <summary>JSON to Dictionary&lt;string, object&gt; / List&lt;object&gt; / long / double / string / bool.</summary>
    public static object ParseJson(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            return FromElement(doc.RootElement);
        }
    }

    static object FromElement(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dic = new Dictionary<string, object>();
                // A repeated key keeps its last value, because the dictionary is set by index.
                foreach (JsonProperty p in e.EnumerateObject()) dic[p.Name] = FromElement(p.Value);
                return dic;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(FromElement(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number:
                long l;
                // Whole numbers that fit in a long come back as long, and others such as 1.5 come
                // back as double, so readers must handle both types.
                if (e.TryGetInt64(out l)) return l;
                return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            // Null, and any other kind, comes back as null.
            default: return null;
        }
    }

    public static string ToJson(object value)
    {
        StringBuilder sb = new StringBuilder();
        Write(sb, value);
        return sb.ToString();
    }

    static void Write(StringBuilder sb, object value)
    {
        if (value == null) { sb.Append("null"); return; }
        // Strings, chars and enums are written as quoted, escaped JSON strings; an enum is written
        // by its name.
        if (value is string || value is char || value is Enum) { sb.Append(JsonSerializer.Serialize(value.ToString())); return; }
        if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
        if (value is float || value is double || value is decimal)
        {
            // Floating values use round-trip format with the invariant culture, so the decimal
            // mark is always a dot. For example, 0.1f widens to a double and is written as
            // 0.10000000149011612.
            sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            return;
        }
        // Other convertible values, such as ints and longs, are written as plain invariant
        // numbers. This test comes after the string and bool tests, since those types are
        // convertible too.
        if (value is IConvertible) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
        // Dictionaries are checked before general enumerables, because a dictionary is also
        // enumerable and would otherwise be written as a list of entries.
        IDictionary dic = value as IDictionary;
        if (dic != null)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in dic)
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonSerializer.Serialize(entry.Key.ToString())).Append(':');
                Write(sb, entry.Value);
            }
            sb.Append('}');
            return;
        }
        IEnumerable list = value as IEnumerable;
        if (list != null)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in list)
            {
                if (!first) sb.Append(',');
                first = false;
                Write(sb, item);
            }
            sb.Append(']');
            return;
        }
        // Any other object is written as its ToString text in quotes.
        sb.Append(JsonSerializer.Serialize(value.ToString()));
    }
}

public static class SVZip
{
    public static byte[] ConvertBytesZlib(byte[] bytes, CompressionMode mode)
    {
        return mode == CompressionMode.Compress ? ZlibStream.CompressBuffer(bytes) : ZlibStream.UncompressBuffer(bytes);
    }
}
