using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the tutorials: setting Step runs the step's Action. TutorialName is the key under which a tutorial keeps its step.</summary>
public class TutorialController : MonoBehaviour
{
    protected int _step;

    public bool Active;

    public string TutorialName
    {
        get { return GetType().Name; }
    }

    public int Step
    {
        get { return _step; }
        set
        {
            _step = value;
            Action();
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Action()
    {
    }

    public virtual void StartTutorial()
    {
        Active = true;
        Action();
    }

    public void SendAnalitic()
    {
        Amplitude.Instance.logEvent(TutorialName + "_step", new Dictionary<string, object> { { "step", _step } });
    }
}
