/*
 * Holds a level's primary and secondary mission targets and trigger definitions, and reports
 * progress: when a destroyable object is reported, the first target that lists it is passed to
 * OnMissionProgress. Init must run first, since it creates that event and clears every Complete
 * and Completed flag.
 */
using System;
using UnityEngine;
using Dordevel.UI;
using GameEvent = System.Action;
using Dordevel;

public class WorldMissionController : MonoBehaviour
{
    [Serializable]
    public class MissionTarget
    {
        public string Description;
        public enum ActionType { Destroy, Save };
        public ActionType TargetAction;
        public MapActiveObject[] Target;
        public Price[] Rewards;
        public bool Completed;
    }

    [Serializable]
    public class MissionTriggerEvent
    {
        public enum TriggerType { DestroyBeforeEnter, SaveUntillEnter, DestroyBeforeExit, SaveUntilExit };

        public TriggerType Type;
        public DestroybleObject Target;
        public Collider Trigger;

        public bool Complete;
    }

    public Event<MissionTarget> OnMissionProgress;

    public MissionTarget[] Targets;
    public MissionTarget[] SecondaryTargets;

    public MissionTriggerEvent[] MissionTriggers;

    public void Init()
    {
        OnMissionProgress = new Event<MissionTarget>();

        // Only MissionTriggers gets a default here; Targets and SecondaryTargets must already be
        // assigned.
        if (MissionTriggers == null)
            MissionTriggers = new MissionTriggerEvent[0];

        for (int i = 0; i < MissionTriggers.Length; i++)
            MissionTriggers[i].Complete = false;

        for (int i = 0; i < Targets.Length; i++)
            Targets[i].Completed = false;

        for (int i = 0; i < SecondaryTargets.Length; i++)
            SecondaryTargets[i].Completed = false;
    }

    /// <summary>
    /// Primary targets are searched before secondary ones, and the search stops at the first target
    /// whose Target array holds the object. An object listed under two targets therefore reports
    /// only the first. This only raises the event and leaves Completed unchanged.
    /// </summary>
    public void MissionStateChange(DestroybleObject destroybleObject)
    {
        for (int i = 0; i < Targets.Length; i++)
        {
            for (int j = 0; j < Targets[i].Target.Length; j++)
            {
                if (Targets[i].Target[j] == destroybleObject)
                {
                    MissionStateChange(Targets[i]);
                    return;
                }
            }
        }

        for (int i = 0; i < SecondaryTargets.Length; i++)
        {
            for (int j = 0; j < SecondaryTargets[i].Target.Length; j++)
            {
                if (SecondaryTargets[i].Target[j] == destroybleObject)
                {
                    MissionStateChange(SecondaryTargets[i]);
                    return;
                }
            }
        }
    }

    public void MissionStateChange(MissionTarget missionTarget)
    {
        OnMissionProgress.Invoke(missionTarget);
    }
}
