/*
 * A price: which player parameter it is paid in, and the amount.
 */
using System;

[Serializable]
public class Price
{
    public PlayerInfo.Param Type;
    public float Value;

    public static Price operator -(Price price)
    {
        // Negation keeps the parameter and flips the sign of the amount.
        return new Price { Type = price.Type, Value = -price.Value };
    }
}
