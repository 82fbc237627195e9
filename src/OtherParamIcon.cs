/*
 * Serializable pairing of a free-form parameter name with its sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class OtherParamIcon
{
    public string   Name;
    public Sprite   Value;
}
