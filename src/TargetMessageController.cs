/*
 * Shows queued HUD messages about destroyed mission objects and completed objectives, and a reward
 * popup for every destroyed non-player object. ShowDestroyed and ShowTarget add items to
 * _messageList. ShowNext plays the first item through a DOTween sequence whose OnComplete calls
 * ShowNext again, so the queue drains one item at a time until it is empty. _messageActive keeps a
 * second chain from starting while one runs. Init must run first because it creates the queue and
 * the popup iterator. RefreshTarget puts the name of the object under aim into the Target group.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TargetMessageController : MonoBehaviour
{
    public CanvasGroup Message;
    public CanvasGroup Target;

    public Color TargetColor;
    public Color SecondaryColor;
    public Color FriendlyColor;

    public Text MessageHead;
    public Text MessageBody;

    public GameObject Money;
    public GameObject Premium;
    public GameObject Exp;

    public Text MoneyCount;
    public Text PremiumCount;
    public Text ExpCount;

    public List<TargetMessageReward> TargetMessageRewards; 

    public Text TargetName;
    public Image Health;
    public Image HealthFill;

    private WorldMissionController _worldMissionController;
    private AutoTargetController _autoTargetController;

    private bool _messageActive = false;
    private bool _targetActive = false;

    private Sequence _showSequence;

    private List<MessageInfo> _messageList;
    private MapActiveObject _currentTarget;
    private MapActiveObject _raycastMapActiveObject;



    /// <summary>
    /// Each destroyed object uses the popup returned by next.
    /// </summary>
    private ListIterator<TargetMessageReward> _targetMessageIterator; 

    public void Init(WorldMissionController worldMission, AutoTargetController autoTarget)
    {
        _worldMissionController = worldMission;
        _autoTargetController = autoTarget;

        _messageList = new List<MessageInfo>();

        _targetActive = true;
        _messageActive = false;

        Message.alpha = 0;
        Target.alpha = 0;
        _currentTarget = null;
        _raycastMapActiveObject = null;

        // Killing the old sequence stops a chain left from an earlier Init from calling ShowNext
        // on the new queue.
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        _targetMessageIterator = new ListIterator<TargetMessageReward>(TargetMessageRewards);

        for (int i = 0; i < TargetMessageRewards.Count; i++)
        {
            TargetMessageRewards[i].Init(WorldController.FightUi);
        }
    }

    public void ShowDestroyed(DestroybleObject destroybleObject)
    {
        // Objects without a MapActiveObject component produce nothing.
        var mapActiveObject = destroybleObject.GetComponent<MapActiveObject>();
        if (mapActiveObject == null)
        {
            return;
        }

        ShowDestroyed(mapActiveObject);
    }

    public void ShowDestroyed(MapActiveObject mapActiveObject)
    {
        // The player's own machine never gets a popup or a message.
        if (WorldController.PlayerMachine == mapActiveObject)
        {
            return;
        }

        // Every other object gets a popup. Only mission targets are also queued as a message.
        _targetMessageIterator.next.Show(Localizator.s("Destroyed"), mapActiveObject.Reward, mapActiveObject.center);

        if (mapActiveObject.isTarget)
        {
            _messageList.Add(new MessageInfo {Type = MessageInfo.MessageType.Destroyed, Object = mapActiveObject });

            // If a chain is already running, the item just waits. The chain reaches it through
            // OnComplete.
            if (!_messageActive)
            {
                ShowNext();
            }
        }
    }

    public void ShowTarget(WorldMissionController.MissionTarget missionTarget)
    {
        _messageList.Add(new MessageInfo { Type = MessageInfo.MessageType.ObjectiveComplete, MissionTarget = missionTarget });

        if (!_messageActive)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        if (_messageList.Count > 0)
        {
            _messageActive = true;

            switch (_messageList[0].Type)
            {
                case MessageInfo.MessageType.ObjectiveComplete:
                MessageHead.text = Localizator.s("ObjectiveComplete").ToUpper();
					// Save objectives count targets still active; other objectives count inactive
					// ones. For example, a destroy objective with 5 targets, 3 of them gone, shows
					// "3/5".
					MessageBody.text = Localizator.s(_messageList[0].MissionTarget.Description) + " " +
                                        _messageList[0].MissionTarget.Target.Count(x => _messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save ? x.isActive : !x.isActive) +
                                       "/" + _messageList[0].MissionTarget.Target.Length;

                    MessageBody.gameObject.SetActive(true);
                    // Save objectives use the friendly color, primary objectives the target color,
                    // and anything else the secondary color.
                    if (_messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save)
                    {
                        MessageBody.color = FriendlyColor;
                    } else
                        if (_worldMissionController.Targets.Contains(_messageList[0].MissionTarget))
                    {
                        MessageBody.color = TargetColor;
                    }
                    else
                    {
                        MessageBody.color = SecondaryColor;
                    }
                    SetReward(_messageList[0].MissionTarget.Rewards);

                    break;
                case MessageInfo.MessageType.Destroyed:

                    var buildingPart = GetBuildingPart(_messageList[0].Object);
                    // A building part counts as its base building unless ForseFaction is set.
                    var baseObject = (buildingPart != null && !buildingPart.ForseFaction) ? buildingPart.BaseBuilding : _messageList[0].Object;
                    
                    if (baseObject.isTarget)
                    {
                        WorldMissionController.MissionTarget mission = null;

                        // Primary targets are searched first and secondary targets only if no
                        // primary one contains the object.
                        for (int i = 0; i < _worldMissionController.Targets.Length; i++)
                        {
                            if (_worldMissionController.Targets[i].Target.Contains(baseObject))
                            {
                                mission = _worldMissionController.Targets[i];
                                break;
                            }
                        }

                        if (mission == null)
                        {
                            for (int i = 0; i < _worldMissionController.SecondaryTargets.Length; i++)
                            {
                                if (_worldMissionController.SecondaryTargets[i].Target.Contains(baseObject))
                                {
                                    mission = _worldMissionController.SecondaryTargets[i];
                                    break;
                                }
                            }
                        }


						MessageHead.text = Localizator.s(baseObject.Name) +" " +mission.Target.Count(x => mission.TargetAction == WorldMissionController.MissionTarget.ActionType.Save ? x.isActive : !x.isActive)+"/"+mission.Target.Length;
                        MessageHead.gameObject.SetActive(true);
                        // The color follows the destroyed object's own faction, not the base
                        // building's.
                        if (_messageList[0].Object.faction == DestroybleObject.Faction.Friend)
                        {
                            MessageHead.color = FriendlyColor;
                        }
                        else
                        if (_worldMissionController.Targets.Contains(mission))
                        {
                            MessageHead.color = TargetColor;
                        }
                        else
                        {
                            MessageHead.color = SecondaryColor;
                        }
                        MessageBody.gameObject.SetActive(false);
                    }
                    else
                    {
                        MessageHead.text = Localizator.s("ObjectDestroyed").ToUpper();
                        MessageBody.gameObject.SetActive(false);
                    }

                    SetReward(null);
                    break;

            }

            // The item is removed only after its text is filled, so index 0 pointed at it
            // throughout.
            _messageList.RemoveAt(0);
            _targetActive = false;

            _showSequence = DOTween.Sequence();
            // A visible target panel fades out first. One message takes 2.1 s then, or 1.9 s
            // otherwise.
            if (Target.alpha > 0)
            {
                _showSequence.Append(Target.DOFade(0, 0.2f));
            }
            _showSequence.Append(Message.DOFade(1, 0.2f));
            _showSequence.AppendInterval(1.5f);
            _showSequence.Append(Message.DOFade(0, 0.2f));
            _showSequence.OnComplete(ShowNext);

            // Runs on unscaled time, so messages keep advancing while the game is paused.
            _showSequence.SetUpdate(true);
            _showSequence.Play();

        }
        else
        {
            // With the queue empty, the chain stops and the target display takes over again.
            _targetActive = true;
            _messageActive = false;
            _currentTarget = null;
        }
    }

    /// <summary>
    /// A linear search over all building parts. It keeps the last match, or returns null when the
    /// object is not a part.
    /// </summary>
    private BuildingPart GetBuildingPart(MapActiveObject mapActiveObject)
    {
        BuildingPart result = null;
        for (int i = 0; i < WorldController.BuildingsPartsList.Count; i++)
        {
            if (WorldController.BuildingsPartsList[i] == mapActiveObject)
            {
                result = WorldController.BuildingsPartsList[i];
            }
        }
        return result;
    }

    private void FixedUpdate()
    {
    }

    void RefreshTarget()
    {
        // The object hit by the aim raycast becomes the current target. Null leaves the panel as
        // it is.
        _currentTarget = _raycastMapActiveObject;
        
        if (_currentTarget == null)
        {
            return;
        }

        var buildingPart = GetBuildingPart(_currentTarget);

        var baseObject = (buildingPart != null && !buildingPart.ForseFaction) ? buildingPart.BaseBuilding : _currentTarget;

        // Objects still carrying the default name "MapActiveObject" show no label.
        if (baseObject.Name == "MapActiveObject")
        {
            return;
        }

        TargetName.text = Localizator.s(baseObject.Name);

        if (_currentTarget.faction == DestroybleObject.Faction.Friend)
        {
            TargetName.color = FriendlyColor;
        }
        else
        {
            // Enemies default to the secondary color and become the target color only if a primary
            // objective lists them, so secondary objectives stay in the secondary color.
            TargetName.color = SecondaryColor;

            for (int i = 0; i < _worldMissionController.Targets.Length; i++)
            {
                if (_worldMissionController.Targets[i].Target.Contains(baseObject))
                {
                    TargetName.color = TargetColor;
                    break;
                }
            }
        }

        // The health bar takes the same color as the name.
        HealthFill.color = TargetName.color;

        if(_showSequence != null)
        {
            _showSequence.Kill();
        }

        // The target fade replaces _showSequence, which is shared with the message chain.
        _showSequence = DOTween.Sequence();
        _showSequence.Append(Target.DOFade(1, 0.2f));
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }

    /// <summary>
    /// All three reward icons are hidden first, so a null or empty array shows none. "F0" rounds to
    /// a whole number, so 12.6 becomes "13". A repeated type keeps the last value, and other types
    /// are ignored.
    /// </summary>
    void SetReward(Price[] rewards)
    {
        Money.SetActive(false);
        Premium.SetActive(false);
        Exp.SetActive(false);

        if (rewards == null)
        {
            return;
        }

        for (int i = 0; i < rewards.Length; i++)
        {
            switch (rewards[i].Type)
            {
                case PlayerInfo.Param.Money:
                    MoneyCount.text = rewards[i].Value.ToString("F0");
                    Money.SetActive(true);
                    break;
                case PlayerInfo.Param.PremiumMoney: 
                    PremiumCount.text = rewards[i].Value.ToString("F0");
                    Premium.SetActive(true);
                    break;
                case PlayerInfo.Param.Experience:
                    ExpCount.text = rewards[i].Value.ToString("F0");
                    Exp.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Object is used by Destroyed items and MissionTarget by ObjectiveComplete items.
    /// </summary>
    private class MessageInfo
    {
        public MessageType Type;
        public MapActiveObject Object;
        public WorldMissionController.MissionTarget MissionTarget;

        public enum MessageType
        {
            Destroyed,
            ObjectiveComplete
        }
    }
}
