/*
 * Keeps a UI Text's RectTransform width fitted to its preferred width, clamped between MinWidth
 * and MaxWidth, whenever text is set through the property. Both components are fetched lazily, so
 * the property works even before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextCompressionField : MonoBehaviour
{
    public float MinWidth;
    public float MaxWidth;
    
    private Text textComponent;
    private RectTransform rectTransform;

    public string text
    {
        set
        {
            CheckComponents();
            
            textComponent.text = value;
            RefreshSize();
        }

        get
        {
            CheckComponents();

            return textComponent.text;
        }
    }

    void Awake()
    {
        CheckComponents();
    }

    [ContextMenu("Refresh Size")]
    public void RefreshSize()
    {
        CheckComponents();
        // For example, a preferred width of 340 with MinWidth 100 and MaxWidth 300 gives 300; the
        // height is kept.
        var width = textComponent.preferredWidth;
        if (width > MaxWidth)
        {
            width = MaxWidth;
        }
        else if (width < MinWidth)
        {
            width = MinWidth;
        }
        rectTransform.sizeDelta = new Vector2(width , rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// Looks up each component only while its field is null, so repeated calls cost nothing.
    /// </summary>
    void CheckComponents()
    {
     
        if (textComponent == null)
        {
            textComponent = GetComponent<Text>();    
        }

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();    
        }
    }
}
