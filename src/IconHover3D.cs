/*
 * Tints the object's SpriteRenderer with hoverColor while the mouse is over its collider, and
 * restores the color captured in Start on exit. Without a SpriteRenderer nothing happens.
 */
using UnityEngine;

public class IconHover3D : MonoBehaviour
{
    public Color hoverColor = Color.yellow;
    private Color originalColor;
    private SpriteRenderer spriteRenderer;
    
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            originalColor = spriteRenderer.color;
        }
    }
    
    void OnMouseEnter()
    {
        if (spriteRenderer != null)
            spriteRenderer.color = hoverColor;
    }
    
    void OnMouseExit()
    {
        if (spriteRenderer != null)
            spriteRenderer.color = originalColor;
    }
}
