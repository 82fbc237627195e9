/*
 * Shows one card per mission, reusing the cards it already has. Choosing a mission stores its
 * index in StaticData and then starts the mission through the HungarController in the scene.
 */
using System.Collections.Generic;
using Dordevel.UI;
using UnityEngine;

/// <summary>The mission choice: a card for each mission; choosing one starts it through HungarController.StartMission.</summary>
public class MissionChooseWindow : AbstractScreen
{
    public GameObject QuadWaveSelect;
    public Transform CardsParent;
    public MissionInfoString CardTemplate;

    private readonly List<MissionInfoString> cards = new List<MissionInfoString>();

    public override void Show(object[] args = null)
    {
        // The template is card 0, so a single mission needs no copies.
        if (cards.Count == 0) cards.Add(CardTemplate);
        for (int i = 0; i < MissionData.Missions.Count; i++)
        {
            // Copies are made only when the missions outnumber the cards, and card i shows mission
            // i.
            if (i == cards.Count) cards.Add(Instantiate(CardTemplate, CardsParent));
            cards[i].Show(Localizator.s(MissionData.Missions[i].Name));
        }
        base.Show(args);
    }

    public void HideQuadWaveSelect()
    {
        QuadWaveSelect.SetActive(false);
    }

    /// <summary>A mission card's tap.</summary>
    public void Choose(int mission)
    {
        // The index is stored before StartMission runs, so it is in place by then.
        StaticData.CurrentMission = mission;
        FindObjectOfType<HungarController>().StartMission();
    }
}
