using UnityEngine;

/// <summary>The asset that holds the key mixed into the server request hash.</summary>
public class SecurityKey : ScriptableObject
{
    public string Key;
}
