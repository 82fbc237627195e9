using UnityEngine;

/// <summary>The hangar tutorial's pieces: the message, the tank gift, the pointing hand and the button wave.</summary>
public class HungarTutorialContainer : MonoBehaviour
{
    public GameObject LineWave;
    public TutorialMessage TutorialMessage;
    public TutorialGetTank TutorialGetTank;
    public TutorialHand Hand;

    public void Init()
    {
        DontDestroyOnLoad(gameObject);
        LineWave.SetActive(false);
        TutorialMessage.Init(false);
        TutorialGetTank.Init(false);
        Hand.Init(false);
    }
}
