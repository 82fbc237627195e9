using UnityEngine;
using UnityEngine.UI;

/// <summary>A label with the player's flag beside it.</summary>
public class FollowText : MonoBehaviour
{
    public Image Icon;

    public void SetIcon()
    {
        Icon.sprite = CountryFlagsList.GetFlag(StaticData.PlayerParams.Region);
    }
}
