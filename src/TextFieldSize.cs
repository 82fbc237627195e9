/*
 * Resizes a Text's RectTransform width to its preferred width, without limits, each time text is
 * set through the property.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFieldSize : MonoBehaviour
{
    private Text textComponent;
    private RectTransform transformComponent;

    private Text GetTextComponent()
    {
        if (textComponent == null)
        {
            textComponent = GetComponent<Text>();
            // The transform is cached together with the Text, so RefreshSize calls
            // GetTextComponent before it reads transformComponent.
            transformComponent = textComponent.rectTransform;
        }
        return textComponent;
    }
    
    public string text
    {
        set
        {
            GetTextComponent().text = value;
            RefreshSize();
        }

        get
        {
            return GetTextComponent().text;
        }
    }

    [ContextMenu("Refresh Size")]
    void RefreshSize()
    {
        var width = GetTextComponent().preferredWidth;
        transformComponent.sizeDelta = new Vector2(width , transformComponent.sizeDelta.y);
    }
}
