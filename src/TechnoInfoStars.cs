/*
 * Draws a row of level stars in two layers: base stars, one per level of the tank class, and upper
 * stars, one per level reached, with sprites chosen by tank class. One extra upper star at a time,
 * tracked in additionStar, can be recoloured and animated to preview a level; Show skips that
 * star, so a redraw keeps it. InitStars runs lazily from Show, so Show must be called before
 * ShowStar or HideStar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TechnoInfoStars : MonoBehaviour
{
    [SerializeField]
    private Transform starsParent;
    [SerializeField]
    private Sprite whiteStar;
    [SerializeField]
    private Sprite blackStar;
    [SerializeField]
    private Sprite bronzeStar;
    [SerializeField]
    private Sprite silverStar;
    [SerializeField]
    private Sprite goldStar;
    
    /// <summary>
    /// Upper stars are the first child of each base star that has one, so upperStars[i] sits on
    /// downStars[i] only when every base star has such a child.
    /// </summary>
    private List<Image> downStars;
    private List<Image> upperStars;
    /// <summary>
    /// Set to -1 when no extra star is shown.
    /// </summary>
    private int additionStar = -1;

    private void InitStars()
    {
        if (downStars == null)
        {
            downStars = new List<Image>();
            for (int i = 0; i < starsParent.childCount; i++)
            {
                Image img = starsParent.GetChild(i).gameObject.GetComponent<Image>();
                if (img != null)
                {
                    downStars.Add(img);
                }
            }
        }

        if (upperStars == null)
        {
            upperStars = new List<Image>();
            for (int i = 0; i < downStars.Count; i++)
            {
                if (downStars[i].transform.childCount < 1)
                {
                    continue;
                }
                Image img = downStars[i].transform.GetChild(0).gameObject.GetComponent<Image>();
                if (img != null)
                {
                    upperStars.Add(img);
                }
            }
        }
    }

    /// <summary>
    /// Base stars at index total or above are hidden. Upper stars below active are shown untinted
    /// with the class sprite and no animation.
    /// </summary>
    public void Show(int active, int total, int tankClass)
    {
        InitStars();

        Sprite downSprite = GetDownSprite(tankClass);
        for (int i = 0; i < downStars.Count; i++)
        {
            downStars[i].gameObject.SetActive(i < total);
            downStars[i].sprite = downSprite;
        }

        Sprite upperSprite = GetUpperSprite(tankClass);
        for (int i = 0; i < upperStars.Count; i++)
        {
            if (additionStar == i)
            {
                continue;
            }

            upperStars[i].gameObject.SetActive(i < active);
            upperStars[i].sprite = upperSprite;
            upperStars[i].color = Color.white;
            EnableAnimation(upperStars[i], false);
        }
    }

    /// <summary>
    /// An out-of-range index is ignored. Moving to a new index stops the previous extra star's
    /// animation but leaves that star visible.
    /// </summary>
    public void ShowStar(int index, Color color, bool wave = false)
    {
        if (index < 0 || index >= upperStars.Count)
        {
            return;
        }

        if (additionStar >= 0 && additionStar != index)
        {
            EnableAnimation(upperStars[additionStar], false);
        }

        upperStars[index].sprite = whiteStar;
        upperStars[index].color = color;
        upperStars[index].gameObject.SetActive(true);
        if (wave)
        {
            EnableAnimation(upperStars[index], true);
        }
        additionStar = index;
    }

    /// <summary>
    /// With no extra star set, -1 fails the range check in HideStar and nothing changes.
    /// </summary>
    public void ResetAdditionStar()
    {
        HideStar(additionStar);
    }

    /// <summary>
    /// Resets additionStar to -1 whichever star index was hidden.
    /// </summary>
    public void HideStar(int index)
    {
        if (index < 0 || index >= upperStars.Count)
        {
            return;
        }
        upperStars[index].gameObject.SetActive(false);
        EnableAnimation(upperStars[index], false);
        additionStar = -1;
    }

    private void EnableAnimation(Image image, bool enable)
    {
        Animation anim = image.GetComponent<Animation>();
        if (anim != null)
        {
            anim.enabled = enable;
        }
    }

    /// <summary>
    /// Tank classes 1 and 2 get bronze and silver bases with silver and gold tops; any other class
    /// falls back to a black base and a bronze top.
    /// </summary>
    private Sprite GetDownSprite(int tankClass)
    {
        switch (tankClass)
        {
            case 1:
                return bronzeStar;
            case 2:
                return silverStar;
            default:
                return blackStar;
        }
    }

    private Sprite GetUpperSprite(int tankClass)
    {
        switch (tankClass)
        {
            case 1:
                return silverStar;
            case 2:
                return goldStar;
            default:
                return bronzeStar;
        }
    }
}
