using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контрол логгирования игровых событий (отображает сообщения слева-направо)
/// </summary>
public class BattleLogField : MonoBehaviour
{
    [SerializeField] TextFieldSize RightText;       //правый текст
    [SerializeField] Image Icon;                    //иконка сообщения
    [SerializeField] Text LeftText;                 //левый текст

    Timer hideTimer;

    /// <summary>
    /// показывает сообщение откудова-то куда-то с такими-то словами
    /// </summary>
    /// <param name="rightText">текст справа</param>
    /// <param name="icon">иконка сообщения</param>
    /// <param name="leftText">текст слева</param>
    /// <param name="hideDelay">задержка перед исчезновением</param>
    public void Show(string rightText, Sprite icon = null, string leftText = "", float hideDelay = 5)
    {
        if (hideTimer != null)
            hideTimer.Stop();

        RightText.text = rightText;
        RightText.gameObject.SetActive(!string.IsNullOrEmpty(rightText));

        Icon.sprite = icon;
        Icon.gameObject.SetActive(icon != null);

        LeftText.text = leftText;
        LeftText.gameObject.SetActive(!string.IsNullOrEmpty(leftText));

        transform.SetSiblingIndex(0);
        transform.SetSiblingIndex(transform.parent.childCount);

        gameObject.SetActive(true);

        hideTimer = Timer.StartTimer(hideDelay, Hide, true);
    }

    /// <summary>
    /// Убирает сообщение из поля видимости
    /// </summary>
    public void Hide()
    {
        if (hideTimer != null)
            hideTimer.Stop();

        gameObject.SetActive(false);
    }
}
