/*
 * Card reference holding a name and an ID. It converts implicitly from a string, which leaves ID
 * at 0, and converts to a string or an int.
 */
using System;

[Serializable]
public class CardName
{
    public string Name;
    public int ID;

    public static implicit operator CardName(string value)
    {
        return new CardName {Name = value};
    }

    public static implicit operator string(CardName value)
    {
        return value.Name;
    }

    public static implicit operator int(CardName value)
    {
        return value.ID;
    }
}
