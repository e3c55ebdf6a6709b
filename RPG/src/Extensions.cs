using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
namespace RPG
{
	public static class Extensions
	{
	
	/// <summary>
	/// Returns the zero-based index of the first occurrence
	/// of a value that satisfies a specified condition.
	/// </summary>
	/// <param name="predicate">A function to test each element for a condition.</param>
	/// <returns>
	/// The zero-based index of the first occurrence of an element that satisfies the condition in predicate.
	/// </returns>
	public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> predicate)
	{
	   int index = 0;
	   foreach (T item in source)
	   {
	        if (predicate(item)) return index;
            index++;
	   }
	   return -1; 
	}
	
	public static string LimitLength(this string source, int maxLength)
    {
        if (source.Length <= maxLength)
        {
            return source;
        }
		return source.Substring(0, maxLength);
    }
	public static string LimitLength(this string source, int maxLength, bool add_dots)
    {
        if (source.Length <= maxLength)
        {
            return source;
        }
		else
		if (add_dots)
			return source.Substring(0, maxLength) + "..";
		return source.Substring(0, maxLength);
    }
	}
		
}
