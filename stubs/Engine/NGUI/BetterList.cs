// Stand-in for NGUI (BetterList<T>), written from the project's callers.
using System;

// A growable list whose count is the field size.
public class BetterList<T>
{
    private T[] buffer = new T[8];
    public int size = 0;

    /// <summary>
    /// This stub throws at or past size and has no setter, unlike NGUI, which only indexes its
    /// array.
    /// </summary>
    public T this[int i]
    {
        get
        {
            if (i < 0 || i >= size)
            {
                throw new IndexOutOfRangeException();
            }
            return buffer[i];
        }
    }

    public void Add(T item)
    {
        if (size == buffer.Length)
        {
            Array.Resize(ref buffer, buffer.Length * 2);
        }
        buffer[size++] = item;
    }

    public void Clear()
    {
        Array.Clear(buffer, 0, size);
        size = 0;
    }

    internal bool Remove(T item)
    {
        for (int i = 0; i < size; i++)
        {
            if (Equals(buffer[i], item))
            {
                RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    internal void RemoveAt(int index)
    {
        for (int i = index; i < size - 1; i++)
        {
            buffer[i] = buffer[i + 1];
        }
        size--;
        buffer[size] = default(T);
    }
}
