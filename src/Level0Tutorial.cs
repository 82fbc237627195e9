/*
 * Shows the level 0 guide arrows while the inherited Active flag is set, and clears them on step
 * 1. Init must run first: it copies Active into the static isActive and sets instantiate only when
 * the tutorial is active.
 */
using UnityEngine;
using Dordevel;


public class Level0Tutorial : TutorialController
{
    public static Level0Tutorial instantiate;
    public GameObject[] Arrows;

    public static bool isActive { get; private set; }

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < Arrows.Length; i++)
        {
            Arrows[i].SetActive(Active);
        }
        isActive = Active;

        if (!Active) return;

        instantiate = this;
    }

    public override void Action()
    {
        // This runs on every step, before the switch, and steps other than 0 and 1 do nothing
        // more.
        SendAnalitic();

        switch (_step)
        {
            case 0:
                for (int i = 0; i < Arrows.Length; i++)
                {
                    Arrows[i].SetActive(true);
                }
                break;
            case 1:
                for (int i = 0; i < Arrows.Length; i++)
                {
                    Arrows[i].SetActive(false);
                }
                // Both flags are cleared together so that the static isActive matches the
                // instance's Active.
                SavePrefs.SetInt(TutorialName, 1, false);
                isActive = false;
                Active = false;
                break;
        }
    }
}
