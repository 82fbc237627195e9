/*
 * Holds a chest name and ID, converting implicitly from a string (ID stays 0) and to a string or
 * int.
 */
using System;

[Serializable]
public class ChestName
{
	public string Name;

	public int ID;

	public static implicit operator ChestName(string value)
	{
		return new ChestName
		{
			Name = value
		};
	}

	public static implicit operator string(ChestName value)
	{
		return value.Name;
	}

	public static implicit operator int(ChestName value)
	{
		return value.ID;
	}
}
