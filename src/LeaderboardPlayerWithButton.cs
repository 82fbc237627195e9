/*
 * Leaderboard row that adds an optional action button to the base row. The button appears only
 * when an action is given, and clicking it passes the inherited playerSnapshot to that action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerWithButton : LeaderboardPlayer
{
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private AnimatedButton button;

    private Action<DataBaseManager.PlayerSnapshot> buttonAction;

    public void Show(int place, int experience, DataBaseManager.PlayerSnapshot playerSnapshot, Color fieldColor, Transform playerBorder,
        Action<DataBaseManager.PlayerSnapshot> buttonAction, string buttonText)
    {
        Show(place, experience, playerSnapshot, fieldColor, playerBorder);
        button.gameObject.SetActive(buttonAction != null);
        this.buttonAction = buttonAction;
        this.buttonText.text = buttonText;
    }

    public void OnButtonClick()
    {
        if (buttonAction != null) buttonAction(playerSnapshot);
    }
}
