/*
 * One line of chat text in a scrolled list: Show formats time, name and message into rich-text
 * color tags, sizes its rect to the text's preferred height, and places it below a given offset.
 * OnScroll deactivates lines outside a visible band so off-screen rows stay inactive.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HungarChatMessage : MonoBehaviour
{
    Text text;
    HungarChatData.ChatMessage message;
    public HungarChatData.ChatMessage Message { get { return message; } }

    RectTransform rectTransform;

    float height = 0;
    public float Height => height;

    bool initialized = false;
    /// <summary>
    /// position is the distance down from the top of the content; the rect's center goes half its
    /// height below it, so the next line can start at position plus Height.
    /// </summary>
    public void Show(HungarChatData.ChatMessage message, string timeColor = "#FFFFFF", string nameColor = "#FFFFFF", string textColor = "#FFFFFF", float position = 0)
    {
        gameObject.SetActive(true);
        this.message = message;

        if (!initialized)
        {
            Init();
        }

        StringBuilder builder = new StringBuilder();
        builder.Append("<color=");
        builder.Append(timeColor);
        builder.Append(">");
        // Short time pattern of the current culture, lower-cased, such as 2:05 pm.
        builder.Append(message.Time.ToString("t").ToLower());
        builder.Append("</color>");
        builder.Append(" <color=");
        builder.Append(nameColor);
        builder.Append(">");
        builder.Append(message.Name);
        builder.Append("</color>: ");
        builder.Append("<color=");
        builder.Append(textColor);
        builder.Append(">");
        builder.Append(message.Message);
        builder.Append("</color>");
        text.text = builder.ToString();

        // Read after the text is set, so the height reflects the wrapped message at the rect's
        // current width.
        height = text.preferredHeight;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        rectTransform.anchoredPosition = new Vector2(0, -(position + height / 2));
    }

    void Init()
    {
        text = GetComponent<Text>();
        rectTransform = GetComponent<RectTransform>();
        initialized = true;
    }

    public void Hide()
    {
        message = null;
        gameObject.SetActive(false);
    }

    public void OnScroll(float minPosition, float maxPosition)
    {
        // Active only while holding a message and while its y lies between minPosition minus its
        // height and maxPosition plus its height.
        gameObject.SetActive(message != null && rectTransform.anchoredPosition.y > minPosition - height && rectTransform.anchoredPosition.y < maxPosition + height);
    }
}
