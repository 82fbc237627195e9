/*
 * Scrolls a material's main texture offset by MoveSpeed every physics step, and disables itself
 * when no material is assigned.
 */
using UnityEngine;

public class MaterialOffsetMove : MonoBehaviour
{
    public Material Material;
    public Vector2 MoveSpeed = Vector2.zero;

    private void Awake()
    {
        if (Material == null)
        {
            enabled = false;
            return;
        }
    }

    private void FixedUpdate()
    {
        Material.mainTextureOffset += MoveSpeed;
    }
}
