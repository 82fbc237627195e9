/*
 * Queues fight announcements for destroyed targets and completed objectives and plays them one at
 * a time in the Message panel. Every destruction other than the player's also spawns a floating
 * reward popup taken from TargetMessageRewards. ShowDestroyed and ShowTarget append a MessageInfo
 * to _messageList and call ShowNext only when no message is playing. ShowNext fills the texts for
 * the head of the queue, removes it, and builds a DOTween sequence whose OnComplete calls ShowNext
 * again, so the queue drains itself and then clears the active flag. Init must run before anything
 * else, because it creates the queue and the popup iterator.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class TargetMessageController : MonoBehaviour
    {
        /// <summary>
        /// Both panels are shown and hidden only by fading their alpha; Init starts both at 0.
        /// </summary>
        public CanvasGroup Message;
        public CanvasGroup Target;

        /// <summary>
        /// TargetColor marks objects of primary mission targets, SecondaryColor marks all other
        /// targets, and FriendlyColor marks Save objectives and friendly-faction objects.
        /// </summary>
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

        /// <summary>
        /// Pool of floating popups; each ShowDestroyed call takes the iterator's next entry.
        /// </summary>
        public List<TargetMessageReward> TargetMessageRewards;

        public Text TargetName;
        public Image Health;
        public Image HealthFill;

        private WorldMissionController _worldMissionController;
        private AutoTargetController _autoTargetController;

        /// <summary>
        /// True while a queued message is animating; new entries start ShowNext only when this is
        /// false.
        /// </summary>
        private bool _messageActive;
        private bool _targetActive;
        /// <summary>
        /// One sequence field shared by the message animation and the target panel fade-in, so
        /// starting either kills whatever is running.
        /// </summary>
        private Sequence _showSequence;
        /// <summary>
        /// FIFO queue: ShowNext always reads entry 0 and removes it once the texts are filled.
        /// </summary>
        private List<MessageInfo> _messageList;
        private MapActiveObject _currentTarget;
        /// <summary>
        /// Refreshtarget copies this into _currentTarget before describing it.
        /// </summary>
        private MapActiveObject _raycastMapActiveObject;

        private ListIterator<TargetMessageReward> _targetMessageIterator;

        public void Init(WorldMissionController worldMission, AutoTargetController autoTarget)
        {
            _worldMissionController = worldMission;
            _autoTargetController = autoTarget;
            _messageList = new List<MessageInfo>();
            _targetActive = true;
            _messageActive = false;
            Message.alpha = 0f;
            Target.alpha = 0f;
            _currentTarget = null;
            _raycastMapActiveObject = null;
            // Killing a leftover sequence keeps an earlier ShowNext chain from firing after the
            // reset.
            if (_showSequence != null)
            {
                _showSequence.Kill();
            }

            _targetMessageIterator = new ListIterator<TargetMessageReward>(TargetMessageRewards);

            for (var i = 0; i < TargetMessageRewards.Count; i++)
            {
                // Every popup receives the same FightUI reference, which TargetMessageReward
                // stores statically.
                TargetMessageRewards[i].Init(WorldController.FightUi);
            }
        }

        public void ShowDestroyed(DestroybleObject destroybleObject)
        {
            // Without a MapActiveObject on the same GameObject, nothing is shown.
            var mao = destroybleObject.GetComponent<MapActiveObject>();
            if (mao == null)
            {
                return;
            }

            ShowDestroyed(mao);
        }

        public void ShowDestroyed(MapActiveObject mapActiveObject)
        {
            // The player's own machine never produces a popup or a message.
            if (WorldController.PlayerMachine == mapActiveObject)
            {
                return;
            }

            // The popup appears for every destroyed object at its center, whether or not it is a
            // target; only targets also enter the message queue.
            _targetMessageIterator.next.Show(Localizator.s("Destroyed"), mapActiveObject.Reward, mapActiveObject.center);

            if (mapActiveObject.isTarget)
            {
                _messageList.Add(new MessageInfo{Type =  MessageInfo.MessageType.Destroyed, Object = mapActiveObject});
                if (!_messageActive)
                {
                    ShowNext();
                }
            }
        }

        public void ShowTarget(WorldMissionController.MissionTarget missionTarget)
        {
            // Objective completions are always queued, whatever their target state.
            _messageList.Add(new MessageInfo { Type = MessageInfo.MessageType.ObjectiveComplete, MissionTarget = missionTarget });

            if (!_messageActive)
            {
                ShowNext();
            }
        }
        
        private void ShowNext()
        {
            // When ShowNext is called from OnComplete, this kills the sequence that just finished
            // before a new one replaces it.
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
                        // A Save objective counts targets still active and any other objective
                        // counts inactive ones; for example, a destroy objective with 3 targets, 2
                        // of them inactive, reads "<description> 2/3".
                        MessageBody.text = Localizator.s(_messageList[0].MissionTarget.Description) + " "
                            + _messageList[0].MissionTarget.Target.Count(x => _messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save
                                                                              ? x.isActive
                                                                              : !x.isActive) + "/"
                            + _messageList[0].MissionTarget.Target.Length;
                        MessageBody.gameObject.SetActive(true);

                        // Save objectives are always friendly-coloured; otherwise the colour
                        // depends on whether the objective is in the primary Targets array.
                        if (_messageList[0].MissionTarget.TargetAction == WorldMissionController.MissionTarget.ActionType.Save)
                        {
                            MessageBody.color = FriendlyColor;
                        }
                        else if (_worldMissionController.Targets.Contains(_messageList[0].MissionTarget))
                        {
                            MessageBody.color = TargetColor;
                        }
                        else
                        {
                            MessageBody.color = SecondaryColor;
                        }
                        // Objective messages show the mission's rewards in the reward row.
                        SetReward(_messageList[0].MissionTarget.Rewards);
                        break;
                    case MessageInfo.MessageType.Destroyed:
                        var buildingPart = GetBuildingPart(_messageList[0].Object);
                        // A building part that does not force its own faction is reported as its
                        // BaseBuilding, so the name and the target lookup use the whole building.
                        var targetObject = buildingPart != null && !buildingPart.ForseFaction
                                    ? buildingPart.BaseBuilding
                                    : _messageList[0].Object;
                        if (targetObject.isTarget)
                        {
                            WorldMissionController.MissionTarget target = null;
                            // Primary targets are searched first; SecondaryTargets are checked
                            // only if no primary target contains the object.
                            for (var i = 0; i < _worldMissionController.Targets.Length; i++)
                            {
                                if (_worldMissionController.Targets[i].Target.Contains(targetObject))
                                {
                                    target = _worldMissionController.Targets[i];
                                    break;
                                }
                            }
                            if (target == null)
                            {
                                for (var i = 0; i < _worldMissionController.SecondaryTargets.Length; i++)
                                {
                                    if (_worldMissionController.SecondaryTargets[i].Target.Contains(targetObject))
                                    {
                                        target = _worldMissionController.SecondaryTargets[i];
                                        break;
                                    }
                                }
                            }
                        // Uses the same counting rule as the objective case: active targets for
                        // Save, inactive targets otherwise.
                        MessageHead.text = Localizator.s(targetObject.Name) + " "
                            + target.Target.Count(x => target.TargetAction == WorldMissionController.MissionTarget.ActionType.Save
                                                                              ? x.isActive
                                                                              : !x.isActive) + "/"
                            + target.Target.Length;
                            MessageHead.gameObject.SetActive(true);

                            // The colour follows the destroyed object's own faction, not the
                            // resolved base building's faction.
                            if (_messageList[0].Object.faction == DestroybleObject.Faction.Friend)
                            {
                                MessageHead.color = FriendlyColor;
                            }
                            else if (_worldMissionController.Targets.Contains(target))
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
                       

                        // Destruction messages show no reward row; the floating popup already
                        // showed the reward.
                        SetReward(null);
                        break;
                }
                // The entry is removed only here, after all the reads of _messageList[0] above.
                _messageList.RemoveAt(0);

                _targetActive = false;

                // Timeline: a 0.2s target-panel fade-out only if that panel is visible, then a
                // 0.2s fade-in, a 1.5s hold and a 0.2s fade-out, giving 2.1s or 1.9s per message.
                _showSequence = DOTween.Sequence();
                if (Target.alpha > 0)
                {
                    _showSequence.Append(Target.DOFade(0f, 0.2f));
                }
                _showSequence.Append(Message.DOFade(1f, 0.2f));
                _showSequence.AppendInterval(1.5f);
                _showSequence.Append(Message.DOFade(0f, 0.2f));
                // Chaining ShowNext here is what advances the queue to the next entry.
                _showSequence.OnComplete(ShowNext);
                // Runs on unscaled time, so messages keep advancing while Time.timeScale is 0.
                _showSequence.SetUpdate(true);
                _showSequence.Play();
                
            }
            else
            {
                // Queue empty: the next ShowDestroyed or ShowTarget call restarts the chain.
                _targetActive = true;
                _messageActive = false;
                _currentTarget = null;
            }
        }

        /// <summary>
        /// Linear scan of WorldController.BuildingsPartsList for an entry equal to the given
        /// object; the last match is returned, or null if there is none.
        /// </summary>
        private BuildingPart GetBuildingPart(MapActiveObject mapActiveObject)
        {
            BuildingPart buildingPart = null;
            for (var i = 0; i < WorldController.BuildingsPartsList.Count; i++)
            {
                if (WorldController.BuildingsPartsList[i] == mapActiveObject)
                {
                    buildingPart = WorldController.BuildingsPartsList[i];
                }
            }
            return buildingPart;
        }

        private void FixedUpdate()
        {
        }

        /// <summary>
        /// Fills the target panel (name, colours) for the raycast object and fades the panel in
        /// over 0.2s.
        /// </summary>
        private void Refreshtarget()
        {
           
            _currentTarget = _raycastMapActiveObject;
           
            if (_currentTarget == null)
            {
                return;
            }

            var buildingPart = GetBuildingPart(_currentTarget);
            var targetObject = buildingPart != null && !buildingPart.ForseFaction
                        ? buildingPart.BaseBuilding
                        : _currentTarget;

            // Objects named exactly "MapActiveObject" leave the panel unchanged and are not faded
            // in.
            if (targetObject.Name == "MapActiveObject")
            {
                return;
            }

            TargetName.text = Localizator.s(targetObject.Name);
            
            // Friendliness is taken from the raycast object itself, while the target colour check
            // uses the resolved base building.
            if (_currentTarget.faction == DestroybleObject.Faction.Friend)
            {
                TargetName.color = FriendlyColor;
            }
            else
            {
                TargetName.color = SecondaryColor;
                for (var i = 0; i < _worldMissionController.Targets.Length; i++)
                {
                    if (_worldMissionController.Targets[i].Target.Contains(targetObject))
                    {
                        TargetName.color = TargetColor;
                        break;
                    }
                }
            }
            // The health fill always matches the name colour.
            HealthFill.color = TargetName.color;


            // Kills whatever sequence ShowNext last started, because both use the same field.
            if (_showSequence != null)
            {
                _showSequence.Kill();
            }

            _showSequence = DOTween.Sequence();
            _showSequence.Append(Target.DOFade(1f, 0.2f));
            _showSequence.SetUpdate(true);
            _showSequence.Play();
        }

        /// <summary>
        /// Hides all three reward widgets, then shows one per matching entry; null or empty input
        /// leaves all hidden. A repeated type overwrites the earlier text, and types other than the
        /// three are ignored.
        /// </summary>
        private void SetReward(Price[] rewards)
        {
            Money.SetActive(false);
            Premium.SetActive(false);
            Exp.SetActive(false);

            if (rewards == null)
            {
                return;
            }

            for (var i = 0; i < rewards.Length; i++)
            {
                switch (rewards[i].Type)
                {
                    case PlayerInfo.Param.Money:
                        // "F0" rounds to a whole number, for example 12.6 becomes "13".
                        MoneyCount.text = rewards[i].Value.ToString("F0");
                        Money.SetActive(true);
                        break;
                    case PlayerInfo.Param.PremiumMoney:
                        PremiumCount.text = rewards[i].Value.ToString("F0");
                        Premium.SetActive(true);
                        break;
                    case PlayerInfo.Param.Experience:
                        ExpCount.text = rewards[i].Value.ToString("F0") ;
                        Exp.SetActive(true);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Queue entry: Object is filled for Destroyed entries and MissionTarget for
        /// ObjectiveComplete entries.
        /// </summary>
        private class MessageInfo
        {
            public enum MessageType
            {
                Destroyed,
                ObjectiveComplete
            }
            public MessageType Type;
            public MapActiveObject Object;
            public WorldMissionController.MissionTarget MissionTarget;
        }
    }

    
}
