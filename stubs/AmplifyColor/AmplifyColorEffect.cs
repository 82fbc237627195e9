// Stand-in for the AmplifyColor camera effect: holds its lookup texture.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
}
