/*
 * Add appends an item and then drops items from the front until Count is within the cap; with size
 * 3, adding a fourth item removes the first.
 */
using System.Collections.Generic;

/// <summary>
/// List that keeps at most a fixed number of items, dropping the oldest ones
/// </summary>
public class FixedList<T> : List<T>
{
    private int maxsize;

    public FixedList(int size)
    {
        maxsize = size;
    }

    public new void Add(T item)
    {
        base.Add(item);
        while (Count > maxsize)
        {
            RemoveAt(0);
        }
    }
}
