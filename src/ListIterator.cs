using System.Collections.Generic;
using UnityEngine;

/// <summary>Hands out the items of a list in turn, starting again after the last.</summary>
public class ListIterator<T>
{
    public List<T> list;
    private int index = -1;

    public ListIterator(List<T> list)
    {
        this.list = list;
    }

    public T next
    {
        get
        {
            index = (index + 1) % list.Count;
            return list[index];
        }
    }
}

/// <summary>A pool of components: nextInactive is the next one whose object is not in use, or the oldest one when all are.</summary>
public class ListIteratorBehaivor<T> : ListIterator<T> where T : Component
{
    public ListIteratorBehaivor() : base(new List<T>())
    {
    }

    public ListIteratorBehaivor(List<T> list) : base(list)
    {
    }

    public T nextInactive
    {
        get
        {
            for (int i = 0; i < list.Count; i++)
            {
                T item = next;
                if (!item.gameObject.activeSelf) return item;
            }
            return next;
        }
    }
}
