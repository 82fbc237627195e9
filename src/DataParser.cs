/*
 * Converts int arrays, bool arrays, dictionaries and lists to and from flat strings in which every
 * element, key or value is followed by '|'. Because the writers append the separator after each
 * item, the output always ends with '|', and splitting it yields a final empty piece. Readers
 * either skip empty pieces or stop at the first one. Bools travel as 1 and 0. The readers parse
 * with Convert.ToInt32, so a non-numeric piece throws FormatException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;

public static class DataParser
{
    /// <summary>
    /// Written after every item, including the last, so "1|2|" splits into "1", "2" and an empty
    /// piece.
    /// </summary>
    private static char innerSeparator = '|';
    private static char outSeparator = ';';

    //! Несколько таких функций ,возможно, можно объединить в одну, но они вполне универсальны.

    #region Int and list
    public static string IntMassToString(int[] mass)
    {
        StringBuilder _mass = new StringBuilder();
        for (int i = 0; i < mass.Length; i++)
        {
            _mass.Append(mass[i]);
            _mass.Append(innerSeparator);
        }
        return _mass.ToString();
    }

    /// <summary>
    /// Skips empty pieces without stopping, so "1||2|" gives [1, 2]; an empty string gives an empty
    /// array.
    /// </summary>
    public static int[] StringToIntMass(string str)
    {
        string[] _mass = str.Split(innerSeparator);
        List<int> _res = new List<int>();
        for (int i = 0; i < _mass.Length; i++)
        {
            if (_mass[i] != string.Empty)
            {
                _res.Add(Convert.ToInt32(_mass[i]));
            }
        }
        return _res.ToArray();
    }

    public static string BoolMassToString(bool[] mass)
    {
        StringBuilder _mass = new StringBuilder();
        for (int i = 0; i < mass.Length; i++)
        {
            _mass.Append(mass[i] ? 1 : 0);
            _mass.Append(innerSeparator);
        }
        return _mass.ToString();
    }

    /// <summary>
    /// Only a piece equal to "1" becomes true; "0", "true" or any other non-empty text becomes
    /// false, and empty pieces are skipped.
    /// </summary>
    public static bool[] StringToBoolMass(string str)
    {
        string[] _mass = str.Split(innerSeparator);
        List<bool> _res = new List<bool>();
        for (int i = 0; i < _mass.Length; i++)
        {
            if (_mass[i] != string.Empty)
            {
                _res.Add(_mass[i] == "1");
            }
        }
        return _res.ToArray();
    }
    #endregion

    /// <summary>
    /// Key and value are each written through their ToString, so {3: 5, 8: 2} becomes "3|5|8|2|".
    /// </summary>
    public static string DictionaryToString<T, M>(Dictionary<T, M> dictionary)
    {
        StringBuilder result = new StringBuilder();
        foreach (var pair in dictionary)
        {
            result.Append(pair.Key);
            result.Append(innerSeparator);
            result.Append(pair.Value);
            result.Append(innerSeparator);
        }
        return result.ToString();
    }

    /// <summary>
    /// Steps two pieces at a time, reading the key at i and the value at i + 1, and stops at the
    /// first empty key; for "3|5|" that is the trailing piece at index 2. A repeated key makes
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    public static Dictionary<int, int> StringToDictionary(string str)
    {
        string[] _mass = str.Split(innerSeparator);
        Dictionary<int, int> _res = new Dictionary<int, int>();
        for (int i = 0; i < _mass.Length; i += 2)
        {
            if (_mass[i] != string.Empty)
            {
                _res.Add(Convert.ToInt32(_mass[i]), Convert.ToInt32(_mass[i + 1]));
            }
            else
            {
                break;
            }
        }
        return _res;
    }

    /// <summary>
    /// Writes each element's ToString followed by the separator, matching the format read by
    /// StringToList and StringToIntMass.
    /// </summary>
    public static string ListToString<T>(List<T> dictionary)
    {
        StringBuilder result = new StringBuilder();
        foreach (var pair in dictionary)
        {
            result.Append(pair);
            result.Append(innerSeparator);
        }
        return result.ToString();
    }

    /// <summary>
    /// Unlike StringToIntMass, this stops at the first empty piece, so "1||2|" yields only [1].
    /// </summary>
    public static List<int> StringToList(string str)
    {
        string[] _mass = str.Split(innerSeparator);
        List<int> _res = new List<int>();
        for (int i = 0; i < _mass.Length; i++)
        {
            if (_mass[i] != string.Empty)
            {
                _res.Add(Convert.ToInt32(_mass[i]));
            }
            else
            {
                break;
            }
        }
        return _res;
    }
}
