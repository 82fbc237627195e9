/*
 * Keeps a label inside MaxWidth by shrinking its font between MaxSize and MinSize whenever its
 * text is set, and then asks an attached FollowText to update its icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTextField : MonoBehaviour
{
    public int MinSize;
    public int MaxSize;
    public float MaxWidth;

    public FollowText AttachedFollowText;

    private Text textComponent;

    /// <summary>
    /// Can be null until Awake or the text property has looked up the Text component.
    /// </summary>
    public Text TextComponent
    {
        get
        {
            return textComponent;
        }
    }

    public string text
    {
        get
        {
            CheckTextComponent();
            return textComponent.text;
        }
        set
        {
            CheckTextComponent();
            textComponent.text = value;
            RefreshSize();
        }
    }

    void Awake()
    {
        CheckTextComponent();
    }

    [ContextMenu("Refresh Size")]
    public void RefreshSize()
    {
        // The width is always measured at MaxSize, so shrinking starts again from the full size
        // each time.
        if (textComponent.fontSize != MaxSize)
            textComponent.fontSize = MaxSize;

        float size = textComponent.preferredWidth;
        if (size > MaxWidth)
        {
            // Scales the font in proportion to the overflow. With MaxSize 40, MaxWidth 200 and a
            // measured width of 250, the new size is 40 × 200 / 250 = 32, which is then truncated
            // to an int. Any result below MinSize is raised to MinSize.
            float newFontSize = (MaxSize * MaxWidth) / size;
            if (newFontSize < MinSize)
            {
                textComponent.fontSize = MinSize;
            }
            else
            {
                textComponent.fontSize = (int)newFontSize;
            }
        }

        if (AttachedFollowText != null)
        {
            AttachedFollowText.SetIcon();
        }
    }

    void CheckTextComponent()
    {
        if (textComponent == null)
        {
            textComponent = GetComponent<Text>();
        }
    }
}
