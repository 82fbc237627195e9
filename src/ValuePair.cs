/*
 * Serializable pair and triple containers with public fields and an empty constructor for
 * serializers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ValuePair<K, V> : IComparer<ValuePair<K, V>>
{
    public K Key;
    public V Value;

    public ValuePair()
    {
    }

    public ValuePair(K key, V value)
    {
        Key = key;
        Value = value;
    }

    /// <summary>Orders pairs by their keys.</summary>
    public int Compare(ValuePair<K, V> x, ValuePair<K, V> y)
    {
        // Uses the key type's default comparer; values do not take part, so pairs with equal keys
        // compare as 0.
        return Comparer<K>.Default.Compare(x.Key, y.Key);
    }
}

[Serializable]
public class ValueTriple<T1, T2, T3>
{
    public T1 Key;
    public T2 Value;
    public T3 SecondValue;

    public ValueTriple()
    {
    }

    public ValueTriple(T1 key, T2 value, T3 secondValue)
    {
        Key = key;
        Value = value;
        SecondValue = secondValue;
    }
}
