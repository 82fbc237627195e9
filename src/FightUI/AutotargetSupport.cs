/*
 * Drives target markers and health bars over the fight UI from the auto-target controller. Init
 * prepares two pools of reusable widgets. Each frame, Update refreshes the controller's target
 * lists and takes a widget from the front of a pool for each newly shown target. It refreshes
 * widgets that are already shown and returns those whose target has dropped out. Markers follow
 * near targets, while health bars follow both near and visible targets; Update does nothing until
 * Init has run.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
    public class AutotargetSupport : MonoBehaviour
    {
        /// <summary>
        /// Free pool of markers. An entry moves into _activeTargetElements while it is shown and
        /// comes back here when it is hidden.
        /// </summary>
        public List<AutotargetSupportElement> TargetElements;
        public AutotargetSupportLocked TargetLocker;

        /// <summary>
        /// Free pool of health bars, paired with _activeEnemyHealthBars in the same way.
        /// </summary>
        public List<EnemyHealthBar> HealthBars;

        /// <summary>
        /// Shared skull image, given to the health bar of the target that KilledBy reports for the
        /// player machine.
        /// </summary>
        public Image Skull;

        private AutoTargetController _autoTargetController;

        private Dictionary<MapActiveObject, AutotargetSupportElement> _activeTargetElements;
        private Dictionary<MapActiveObject, EnemyHealthBar> _activeEnemyHealthBars;

        private TankCameraControll _cameraControll;

        private bool _initialized;

        public void Init(AutoTargetController autoTargetController, TankCameraControll cameraControll)
        {
            _autoTargetController = autoTargetController;
            _cameraControll = cameraControll;

            for (int i = 0; i < TargetElements.Count; i++)
            {
                TargetElements[i].Init(this, WorldController.FightUi);
                TargetElements[i].InstantHide();
            }
            // On a repeat Init, widgets still in use are hidden at once and put back in the pool,
            // so none are lost. On the first call the map is created instead.
            if (_activeTargetElements != null)
            {
                var keys = _activeTargetElements.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    _activeTargetElements[keys[i]].InstantHide();
                    TargetElements.Add(_activeTargetElements[keys[i]]);
                }
                 _activeTargetElements.Clear();
            }
            else
            {
                _activeTargetElements = new Dictionary<MapActiveObject, AutotargetSupportElement>();
            }

            for (int i = 0; i < HealthBars.Count; i++)
            {
                HealthBars[i].Init(this, WorldController.FightUi);
                HealthBars[i].InstantHide();
            }
            if (_activeEnemyHealthBars != null)
            {
                var keys = _activeEnemyHealthBars.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    _activeEnemyHealthBars[keys[i]].InstantHide();
                    HealthBars.Add(_activeEnemyHealthBars[keys[i]]);
                }
                _activeEnemyHealthBars.Clear();
            }
            else
            {
                _activeEnemyHealthBars = new Dictionary<MapActiveObject, EnemyHealthBar>();
            }

            _initialized = true;
        }

        private void Update()
        {
            if (!_initialized)
            {
                return;
            }

            // Refreshes the controller's near and visible lists before they are read below.
            _autoTargetController.CheckPlayerTarget(true, _cameraControll.CameraTransform);
            // Snapshots of the targets shown so far. Each target still present this frame is
            // removed from these lists, and whatever is left at the end gets released.
            var targetToHide = _activeTargetElements.Keys.ToList();

            var barsToHide = _activeEnemyHealthBars.Keys.ToList();

            for (int i = 0; i < _autoTargetController.NearTargets.Count; i++)
            {
                // Friends get a marker whenever they are near. Other factions get one only if they
                // are also visible.
                if (_autoTargetController.NearTargets[i].faction != DestroybleObject.Faction.Friend &&
                    !_autoTargetController.VisibleTargets.Contains(_autoTargetController.NearTargets[i]))
                {
                    continue;
                }

                if (!_activeTargetElements.ContainsKey(_autoTargetController.NearTargets[i]))
                {
                    // Takes the first free marker. An empty pool makes index 0 throw, so the pool
                    // size caps how many targets can be shown at once.
                    _activeTargetElements.Add(_autoTargetController.NearTargets[i], TargetElements[0]);
                    TargetElements[0].Show(_autoTargetController.NearTargets[i]);
                    TargetElements.RemoveAt(0);
                }
                else
                {
                    targetToHide.Remove(_autoTargetController.NearTargets[i]);
                }
                _activeTargetElements[_autoTargetController.NearTargets[i]].Refresh();

                if (!_activeEnemyHealthBars.ContainsKey(_autoTargetController.NearTargets[i]))
                {
                    _activeEnemyHealthBars.Add(_autoTargetController.NearTargets[i], HealthBars[0]);
                    HealthBars[0].Show(_autoTargetController.NearTargets[i],
                        _autoTargetController.NearTargets[i] == FightMedalsCounter.KilledBy(WorldController.PlayerMachine)
                            ? Skull
                            : null
                    );
                    HealthBars.RemoveAt(0);
                }
                else
                {
                    barsToHide.Remove(_autoTargetController.NearTargets[i]);
                }
                _activeEnemyHealthBars[_autoTargetController.NearTargets[i]].Refresh();
            }
            
            // Markers are released after the near pass. Bars wait until after the visible pass,
            // because a visible target that is not near still keeps its bar.
            for (int i = 0; i < targetToHide.Count; i++)
            {
                _activeTargetElements[targetToHide[i]].Hide();
                TargetElements.Add(_activeTargetElements[targetToHide[i]]);
                _activeTargetElements.Remove(targetToHide[i]);
            }

            // Visible targets get health bars even when they are not near, or when the near pass
            // skipped them.
            for (int i = 0; i < _autoTargetController.VisibleTargets.Count; i++)
            {
                if (!_activeEnemyHealthBars.ContainsKey(_autoTargetController.VisibleTargets[i]))
                {
                    _activeEnemyHealthBars.Add(_autoTargetController.VisibleTargets[i], HealthBars[0]);
                    HealthBars[0].Show(_autoTargetController.VisibleTargets[i],
                        _autoTargetController.VisibleTargets[i] == FightMedalsCounter.KilledBy(WorldController.PlayerMachine)
                            ? Skull
                            : null
                    );
                    HealthBars.RemoveAt(0);
                }
                else
                {
                    barsToHide.Remove(_autoTargetController.VisibleTargets[i]);
                }
                _activeEnemyHealthBars[_autoTargetController.VisibleTargets[i]].Refresh();
            }

            for (int i = 0; i < barsToHide.Count; i++)
            {
                _activeEnemyHealthBars[barsToHide[i]].Hide();
                HealthBars.Add(_activeEnemyHealthBars[barsToHide[i]]);
                _activeEnemyHealthBars.Remove(barsToHide[i]);
            }
        }
    }

    /// <summary>
    /// Serializable pairing of an enemy type with its icon sprite, editable in the inspector.
    /// </summary>
    [System.Serializable]
    public class EnemyTypeIcon
    {
        public PlayerStatsCounter.EnemyType EnemyType;
        public Sprite Icon;
    }
}
