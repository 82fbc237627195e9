/*
 * Serializable pair of an integer point and a float value.
 */
using System;

[Serializable]
public class DifficultyPoint
{
    public int Point;
    public float Value;
}
