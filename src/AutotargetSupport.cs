/*
 * Keeps on-screen target markers and enemy health bars in step with the auto-targeting controller
 * each frame, drawing them from pooled UI elements. Init wires in the controller and camera, hides
 * every pooled element and returns any element still tied to an enemy to its pool, so it can run
 * again. Update asks the controller for a target check and gives each near target a marker and a
 * bar. It gives each visible target a bar, refreshes them all, and returns the elements of enemies
 * no longer listed. Each element moves between its pool list and an active dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AutotargetSupport : MonoBehaviour
{
    public List<AutotargetSupportElement> TargetElements;
    public AutotargetSupportLocked TargetLocker;

    public List<EnemyHealthBar> HealthBars;
    public Image Skull;

    private AutoTargetController _autoTargetController;
    /// <summary>
    /// Maps each enemy currently shown to the marker taken from TargetElements; the pool shrinks by
    /// one for each entry.
    /// </summary>
    private Dictionary<MapActiveObject, AutotargetSupportElement> _activeTargetElements;
    private Dictionary<MapActiveObject, EnemyHealthBar> _activeEnemyHealthBars;

    private TankCameraControll _cameraControll;

    private bool _initialized;

    public void Init(AutoTargetController autoTargetController, TankCameraControll cameraControll)
    {
        _autoTargetController = autoTargetController;
        _cameraControll = cameraControll;
        
        // Pooled elements receive the shared FightUi from WorldController and start hidden.
        for (int i = 0; i < TargetElements.Count; i++)
        {
            TargetElements[i].Init(this, WorldController.FightUi);
            TargetElements[i].Hide();
        }

        // On a repeated Init, elements still attached to enemies are hidden and put back into the
        // pool before the map is cleared, so none are lost.
        if (_activeTargetElements != null)
        {
            var enemies = _activeTargetElements.Keys.ToArray();
            for (int j = 0; j < enemies.Length; j++)
            {
                _activeTargetElements[enemies[j]].Hide();
                TargetElements.Add(_activeTargetElements[enemies[j]]);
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
            HealthBars[i].Hide();
        }

        if (_activeEnemyHealthBars != null)
        {
            var enemies = _activeEnemyHealthBars.Keys.ToArray();
            for (int j = 0; j < enemies.Length; j++)
            {
                _activeEnemyHealthBars[enemies[j]].Hide();
                HealthBars.Add(_activeEnemyHealthBars[enemies[j]]);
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
        if(!_initialized) return;

        // Runs the controller's check with the camera transform before its NearTargets and
        // VisibleTargets lists are read below.
        _autoTargetController.CheckPlayerTarget(true, _cameraControll.Camera.transform);
        
        // Snapshots of the enemies shown now. Each enemy the controller still lists is removed
        // from them, so whatever remains afterwards is to be hidden.
        List<MapActiveObject> activeTargets = _activeTargetElements.Keys.ToList();
        List<MapActiveObject> activeBars = _activeEnemyHealthBars.Keys.ToList();

        for (int i = 0; i < _autoTargetController.NearTargets.Count; i++)
        {
            if (!_activeTargetElements.ContainsKey(_autoTargetController.NearTargets[i]))
            {
                // A newly near enemy takes the first pooled marker, so the pool needs at least one
                // free element here.
                _activeTargetElements.Add(_autoTargetController.NearTargets[i], TargetElements[0]);
                TargetElements[0].Show(_autoTargetController.NearTargets[i]);
                TargetElements.RemoveAt(0);
            }
            else
            {
                activeTargets.Remove(_autoTargetController.NearTargets[i]);
            }

            _activeTargetElements[_autoTargetController.NearTargets[i]].Refresh();



            if (!_activeEnemyHealthBars.ContainsKey(_autoTargetController.NearTargets[i]))
            {
                _activeEnemyHealthBars.Add(_autoTargetController.NearTargets[i], HealthBars[0]);                                
                // The skull image is passed only when this enemy is the one
                // FightMedalsCounter.KilledBy returns for the player's machine; otherwise the bar
                // gets null.
                HealthBars[0].Show(_autoTargetController.NearTargets[i], _autoTargetController.NearTargets[i] == FightMedalsCounter.KilledBy(WorldController.PlayerMachine) ? Skull : null);
                HealthBars.RemoveAt(0);
            }
            else
            {
                activeBars.Remove(_autoTargetController.NearTargets[i]);
            }

            _activeEnemyHealthBars[_autoTargetController.NearTargets[i]].Refresh();
        }

        // Markers are released only for enemies that left NearTargets; releasing health bars waits
        // until visible targets have been checked as well.
        for (int i = 0; i < activeTargets.Count; i++)
        {
            _activeTargetElements[activeTargets[i]].Hide();
            TargetElements.Add(_activeTargetElements[activeTargets[i]]);
            _activeTargetElements.Remove(activeTargets[i]);
        }

        // A visible enemy that is also near already holds a bar and was already taken out of
        // activeBars, so it keeps that bar and is refreshed a second time this frame.
        for (int i = 0; i < _autoTargetController.VisibleTargets.Count; i++)
        {
            if (!_activeEnemyHealthBars.ContainsKey(_autoTargetController.VisibleTargets[i]))
            {
                _activeEnemyHealthBars.Add(_autoTargetController.VisibleTargets[i], HealthBars[0]);
                HealthBars[0].Show(_autoTargetController.VisibleTargets[i], _autoTargetController.VisibleTargets[i] == FightMedalsCounter.KilledBy(WorldController.PlayerMachine) ? Skull : null);
                HealthBars.RemoveAt(0);
            }
            else
            {
                activeBars.Remove(_autoTargetController.VisibleTargets[i]);
            }

            _activeEnemyHealthBars[_autoTargetController.VisibleTargets[i]].Refresh();
        }


        // Enemies still left in activeBars were in neither list this frame, so their bars fade out
        // and return to the pool.
        for (int i = 0; i < activeBars.Count; i++)
        {
            _activeEnemyHealthBars[activeBars[i]].Hide();
            HealthBars.Add(_activeEnemyHealthBars[activeBars[i]]);
            _activeEnemyHealthBars.Remove(activeBars[i]);
        }
    }
}
