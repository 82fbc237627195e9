/*
 * Fills the medal strip from a pool of image objects, with one image for each medal earned, grown
 * by cloning the first entry as needed. Leftover pool entries are turned off.
 */
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using UnityEngine.UI;


public class GameWonWindowMedals : MonoBehaviour
{
    public List<GameObject> Pull;

    public void Show(Dictionary<FightMedals.MedalType, int> medalsCounter, Dictionary<FightMedals.MedalType, Sprite> medalsSprite)
    {
        var medals = medalsCounter.Keys.ToArray();
        int index = 0;
        // Medals of type None are skipped. For example, counts of 2 and 1 fill three images in
        // dictionary key order.
        for (int i = 0; i < medals.Length; i++)
        {
            if (medals[i] == FightMedals.MedalType.None) continue;
            for (int j = 0; j < medalsCounter[medals[i]]; j++)
            {
                if (index == Pull.Count) GenerateImage();
                Pull[index].GetComponentInChildren<Image>(true).sprite = medalsSprite[medals[i]];
                Pull[index].SetActive(true);
                index++;
            }
        }
        while (index < Pull.Count) Pull[index++].SetActive(false);
    }

    private void GenerateImage()
    {
        // Needs at least one object in Pull. The clone shares its parent, so it joins the same
        // layout.
        GameObject copyImage = Instantiate(Pull[0], Pull[0].transform.parent);
        Pull.Add(copyImage);
    }
}
