/*
 * Builds one button per region the first time it opens, using the template itself as the first
 * button, and keeps the buttons for later openings. A tap stores the region in the player's
 * params, refreshes the name window's flag and closes the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The country flags to choose from in the player name window.</summary>
public class FlagsMenu : ElementAnimator
{
    public Transform FlagsParent;
    public Button FlagTemplate;

    private PlayerNameWindow window;
    private readonly List<Button> flags = new List<Button>();

    public void Show(PlayerNameWindow window)
    {
        this.window = window;
        // Buttons are built once, so the regions present on that first build are the ones offered
        // from then on.
        if (flags.Count == 0)
        {
            foreach (var region in CountryFlagsList.Regions)
            {
                var flag = flags.Count == 0 ? FlagTemplate : Instantiate(FlagTemplate, FlagsParent);
                // Each listener gets its own copy of the region, so every button chooses its own
                // flag.
                string chosen = region;
                flag.GetComponent<Image>().sprite = CountryFlagsList.GetFlag(region);
                flag.onClick.AddListener(() => Choose(chosen));
                flags.Add(flag);
            }
        }
        Show();
    }

    public void Choose(string region)
    {
        StaticData.PlayerParams.Region = region;
        // The window is the one passed to the latest Show call, and it can be null.
        if (window != null) window.RefreshFlag();
        Hide();
    }
}
