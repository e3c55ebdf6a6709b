using System.IO;
using System.Collections.Generic;
using System.Linq;
using Common;
using System;

public static class BinaryExtensions
{
    public static bool IsEOF(this BinaryReader br)
    {
        return !br.BaseStream.CanSeek || br.BaseStream.Position >= br.BaseStream.Length;
    }

    /// <summary>
    /// Read and return a dictionary int,string pair.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static SDictionary<int, string> ReadDictionaryInt32String(this BinaryReader br)
    {
        var keys = br.ReadListInt32();
        var values = br.ReadListString();
        var result = new SDictionary<int, string>(keys.Count);
        for (int i = 0; i < keys.Count; i++)
        {
            if(keys != null)
            {
                result[keys[i]] = values[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Read and return a dictionary string,int pair.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static SDictionary<string, int> ReadDictionaryStringInt32(this BinaryReader br)
    {
        var keys = br.ReadListString();
        var values = br.ReadListInt32();
        var result = new SDictionary<string, int>(keys.Count);
        for (int i = 0; i < keys.Count; i++)
        {
            if(keys != null)
            {
                result[keys[i]] = values[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Read and return a dictionary int,int pair.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static SDictionary<int, int> ReadDictionaryInt32Int32(this BinaryReader br)
    {
        var keys = br.ReadListInt32();
        var values = br.ReadListInt32();
        var result = new SDictionary<int, int>(keys.Count);
        for (int i = 0; i < keys.Count; i++)
        {
            result[keys[i]] = values[i];
        }
        return result;
    }

    /// <summary>
    /// Read and return a dictionary int,bool pair.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static SDictionary<int, bool> ReadDictionaryInt32Bool(this BinaryReader br)
    {
        var keys = br.ReadListInt32();
        var values = br.ReadListBool();
        var result = new SDictionary<int, bool>(keys.Count);
        for (int i = 0; i < keys.Count; i++)
        {
            result[keys[i]] = values[i];
        }
        return result;
    }

    /// <summary>
    /// Read and return a bool array.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static bool[] ReadArrayBool(this BinaryReader br)
    {
        var count = br.ReadInt32();
        var result = new bool[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = br.ReadBoolean();
        }
        return result;
    }

    /// <summary>
    /// Read and return an array of long.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static long[] ReadArrayInt64(this BinaryReader br)
    {
        var count = br.ReadInt32();
        var result = new long[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = br.ReadInt64();
        }
        return result;
    }

    /// <summary>
    /// Read and return an array of int.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static int[] ReadArrayInt32(this BinaryReader br)
    {
        var count = br.ReadInt32();
        var result = new int[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = br.ReadInt32();
        }
        return result;
    }

    /// <summary>
    /// Read and return an array of strings.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static string[] ReadArrayString(this BinaryReader br)
    {
        var result = new string[br.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = br.ReadString();
        }
        return result;
    }

    /// <summary>
    /// Read and return a list of nullable strings.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static List<string> ReadListString(this BinaryReader br)
    {
        var result = new List<string>(br.ReadInt32());
        for (int i = 0; i < result.Capacity; i++)
        {
            if (br.ReadBoolean())
                result.Add(br.ReadString());
            else
                result.Add(null);
        }
        return result;
    }

    /// <summary>
    /// Read and return a list of floats.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static List<float> ReadListSingle(this BinaryReader br)
    {
        int length = br.ReadInt32();
        var result = new List<float>(length);
        for (int i = 0; i < length; i++)
        {
            result.Add(br.ReadSingle());
        }
        return result;
    }

    /// <summary>
    /// Read and return a list of ints.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static List<int> ReadListInt32(this BinaryReader br)
    {
        int length = br.ReadInt32();
        var result = new List<int>(length);
        for (int i = 0; i < length; i++)
        {
            result.Add(br.ReadInt32());
        }
        return result;
    }

    /// <summary>
    /// Read and return a list of longs.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static List<long> ReadListInt64(this BinaryReader br)
    {
        int length = br.ReadInt32();
        var result = new List<long>(length);
        for (int i = 0; i < length; i++)
        {
            result.Add(br.ReadInt64());
        }
        return result;
    }

    /// <summary>
    /// Read and return a list of bools.
    /// The BinaryReader has to be in the right position. 
    /// </summary>
    public static List<bool> ReadListBool(this BinaryReader br)
    {
        int length = br.ReadInt32();
        var result = new List<bool>(length);
        for (int i = 0; i < length; i++)
        {
            result.Add(br.ReadBoolean());
        }
        return result;
    }

    /// <summary>
    /// Write an IEnumerable<int,bool> into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this Dictionary<int, bool> enumerable, BinaryWriter bw)
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an IEnumerable<int,int> into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this Dictionary<int, int> enumerable, BinaryWriter bw)
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an IEnumerable<string,int> into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this Dictionary<string, int> enumerable, BinaryWriter bw)
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an IEnumerable<int,string> into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this Dictionary<int, string> enumerable, BinaryWriter bw)
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an IEnumerable<int,T> into the writer.
    /// </summary>
    public static void binary_write<T>(this Dictionary<int, T> enumerable, BinaryWriter bw) where T : IBinarizable
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an IEnumerable<T,bool> into the writer.
    /// </summary>
    public static void binary_write<T>(this Dictionary<T, bool> enumerable, BinaryWriter bw) where T : IBinarizable
    {
        enumerable.Keys.ToList().binary_write(bw);
        enumerable.Values.ToList().binary_write(bw);
    }

    /// <summary>
    /// Write an array of long into the writer.
    /// The BinaryWriter will contain the length of the array, followed by the contents.
    /// </summary>
    public static void binary_write(this long[] enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Length);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write an array of int into the writer.
    /// The BinaryWriter will contain the length of the array, followed by the contents.
    /// </summary>
    public static void binary_write(this int[] enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Length);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write an array of bool into the writer.
    /// The BinaryWriter will contain the length of the array, followed by the contents.
    /// </summary>
    public static void binary_write(this bool[] enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Length);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write an array of strings into the writer.
    /// The BinaryWriter will contain the length of the array, followed by the contents.
    /// </summary>
    public static void binary_write(this string[] enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Length);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write an array of IBinarizables into the writer.
    /// The BinarayWriter will contain the length of the array, followed by True/False for each value, with the value written if not null.
    /// </summary>
    public static void binary_write<T>(this T[] enumerable, BinaryWriter bw) where T : IBinarizable
    {
        if (enumerable != null)
        {
            bw.Write(enumerable.Length);
            foreach (var item in enumerable)
            {
                if (item == null)
                    bw.Write(false);
                else
                {
                    bw.Write(true);
                    item.binary_write(bw);
                }
            }
        }
        else bw.Write(0);
    }

    /// <summary>
    /// Write a list of floats into the writer.
    /// The BinaryWriter will contain the length of the list, followed by the floats.
    /// </summary>
    public static void binary_write(this List<float> enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Count);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write a list of bool into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this List<bool> enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Count);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write a list of ints into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this List<int> enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Count);
        foreach (var item in enumerable)
        {
            bw.Write(item);
        }
    }

    /// <summary>
    /// Write a list of strings into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write(this List<string> enumerable, BinaryWriter bw)
    {
        bw.Write(enumerable.Count);
        foreach (var item in enumerable)
        {
            if (item == null)
                bw.Write(false);
            else
            {
                bw.Write(true);
                bw.Write(item);
            }
        }
    }

    /// <summary>
    /// Write an IEnumerable of Binaraziables into the writer.
    /// With this data written to a file, and is read, we know the number of items in it. 
    /// </summary>
    public static void binary_write<T>(this List<T> enumerable, BinaryWriter bw) where T : IBinarizable
    {
        bw.Write(enumerable.Count);
        foreach (var item in enumerable)
        {
            if (item == null)
                bw.Write(false);
            else
            {
                bw.Write(true);
                item.binary_write(bw);
            }
        }
    }

    public static void MyCopyTo(this Stream FromStream, Stream ToStream)
    {
        FromStream.CopyTo(ToStream);
    }
}
