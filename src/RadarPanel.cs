/*
 * Shows the horizontal bearing of mission objects relative to the camera by sliding marker images
 * along a strip. Init takes hidden markers from three parent pools and binds one to each object:
 * red for primary destroy targets, orange for secondary destroy targets and green for save targets
 * from either list. FixedUpdate does nothing until Init has run. After that, it recomputes the
 * camera's flat forward and right vectors and repositions every marker. A marker whose object is
 * no longer active is hidden and returned to its pool. GetMarkersPos and GetMarkersTransforms
 * report markers of objects that are still active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RadarPanel : MonoBehaviour
{
    /// <summary>
    /// Degrees off the camera's forward at which a marker reaches the strip edge; objects at or
    /// beyond this angle stay pinned to the edge.
    /// </summary>
    public float MaxAngle = 70f;
    public Transform OrangeParent;
    public Transform RedParent;
    public Transform GreedParent;

    /// <summary>
    /// Pools of free markers: Init takes from the front of each, and RefreshPosition appends
    /// markers released by inactive objects.
    /// </summary>
    List<Image> _orangeMarkers;
    List<Image> _redMarkers;
    List<Image> _greenMarkers;
    /// <summary>
    /// Each list pairs an object with the marker bound to it, and is refreshed against the pool of
    /// the same colour.
    /// </summary>
    List<KeyValuePair<MapActiveObject, Image> > _targets;
    List<KeyValuePair<MapActiveObject, Image>> _secondaryTargets;          
    List<KeyValuePair<MapActiveObject, Image>> _friendlyTargets;
                                                  
    WorldMissionController _missionController;
    Transform _cameraTransform;
    /// <summary>
    /// Horizontal offset of the strip edge, half the panel's width, so markers range from -_maxX to
    /// +_maxX.
    /// </summary>
    float _maxX;
    /// <summary>
    /// Flattened camera axes, set once per FixedUpdate and shared by all three RefreshPosition
    /// calls.
    /// </summary>
    Vector2 cameraForward;
    Vector2 cameraRight;
    bool _initialized;

    public void Init(WorldMissionController missionController, Transform cameraTransform)
    {
        _orangeMarkers = Utils.GetListOf<Image>(OrangeParent, true);
        _redMarkers = Utils.GetListOf<Image>(RedParent, true);
        _greenMarkers = Utils.GetListOf<Image>(GreedParent, true);
        // Every marker starts hidden; only those bound to an object below are switched on.
        for (int i = 0; i < _orangeMarkers.Count; i++)
            _orangeMarkers[i].gameObject.SetActive(false);

        for (int i = 0; i < _redMarkers.Count; i++)
            _redMarkers[i].gameObject.SetActive(false);

        for (int i = 0; i < _greenMarkers.Count; i++)
            _greenMarkers[i].gameObject.SetActive(false);


        _missionController = missionController;
        _cameraTransform = cameraTransform;
        _targets = new List<KeyValuePair<MapActiveObject, Image>>();
        _secondaryTargets = new List< KeyValuePair<MapActiveObject, Image>>();
        _friendlyTargets = new List<KeyValuePair<MapActiveObject, Image>>();

        // Each object takes the first free marker of its colour, so a pool with fewer markers than
        // objects makes [0] throw. Entries with any other action type get no marker.
        for (var i = 0; i< _missionController.Targets.Length; i++)
            foreach (var element in _missionController.Targets[i].Target)
            {
                if (_missionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy)
                {
                    _targets.Add(new KeyValuePair<MapActiveObject, Image>(element, _redMarkers[0]));
                    _redMarkers[0].gameObject.SetActive(true);
                    _redMarkers.RemoveAt(0);
                }
                else if (missionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Save)
                {
                    _friendlyTargets.Add(new KeyValuePair<MapActiveObject, Image>(element, _greenMarkers[0]));
                    _greenMarkers[0].gameObject.SetActive(true);
                    _greenMarkers.RemoveAt(0);
                }
            }

        for (var i = 0; i < _missionController.SecondaryTargets.Length; i++)
            foreach (var element in _missionController.SecondaryTargets[i].Target)
            {
                if (_missionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy)
                {
                    _secondaryTargets.Add(new KeyValuePair<MapActiveObject, Image>(element, _orangeMarkers[0]));
                    _orangeMarkers[0].gameObject.SetActive(true);
                    _orangeMarkers.RemoveAt(0);
                }
                else if (missionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Save)
                {
                    _friendlyTargets.Add(new KeyValuePair<MapActiveObject, Image>(element, _greenMarkers[0]));
                    _greenMarkers[0].gameObject.SetActive(true);
                    _greenMarkers.RemoveAt(0);
                }
            }

        // With a 400-wide panel, _maxX is 200.
        _maxX = GetComponent<RectTransform>().sizeDelta.x / 2f;
        // Set last so FixedUpdate never runs on half-built lists.
        _initialized = true;
    }

    void FixedUpdate()
    {
        if (!_initialized)
            return;

        // Projected onto the XZ plane and normalized, so only horizontal direction matters to the
        // angles below.
        cameraForward = new Vector2(_cameraTransform.forward.x, _cameraTransform.forward.z).normalized;
        cameraRight = new Vector2(_cameraTransform.right.x, _cameraTransform.right.z).normalized;

        RefreshPosition(_targets, _redMarkers);
        RefreshPosition(_secondaryTargets, _orangeMarkers);
        RefreshPosition(_friendlyTargets, _greenMarkers);
    }

    void RefreshPosition(List<KeyValuePair<MapActiveObject, Image> > targetList, List<Image> imagesList)
    {
        // Entries are removed during the loop; i-- keeps the following entry from being skipped.
        for (int i = 0; i < targetList.Count; i++)
        {
            if (!targetList[i].Key.isActive)
            {
                imagesList.Add(targetList[i].Value);
                targetList[i].Value.gameObject.SetActive(false);
                targetList.RemoveAt(i);
                i--;
            }
            else
            {
                // Flat direction from the camera to the object's center.
                var targetDir = new Vector2(targetList[i].Key.center.x - _cameraTransform.position.x, targetList[i].Key.center.z - _cameraTransform.position.z).normalized;
                // Vector2.Angle is unsigned (0 to 180), so the side comes from the check against
                // the right vector.
                float angle = Vector2.Angle(cameraForward, targetDir);
                // More than 90° from the camera's right means the object is on the left, giving
                // -1.
                var dot = Vector2.Angle(cameraRight, targetDir) > 90f ? -1f : 1f;
                if (angle > 180)
                    angle -= 360;

                // With MaxAngle 70 and _maxX 200, an object 35° to the right sits at x=100, 35° to
                // the left at x=-100, and 120° either side at ±200.
                if (Mathf.Abs(angle) >= MaxAngle)
                    targetList[i].Value.rectTransform.anchoredPosition = new Vector2(_maxX * dot, 0f);
                else
                    targetList[i].Value.rectTransform.anchoredPosition = new Vector2((angle / MaxAngle) * _maxX * dot, 0f);
            }
        }
    }

    /// <summary>
    /// Returns world positions of the marker images, not of the objects: primary, then secondary,
    /// then friendly. Entries for inactive objects that RefreshPosition has not yet removed are
    /// skipped.
    /// </summary>
    public List<Vector3> GetMarkersPos()
    {
        List<Vector3> res = new List<Vector3>();
        for (var i = 0; i < _targets.Count; i++)
        {
            if (_targets[i].Key.isActive)
                res.Add( _targets[i].Value.transform.position );
        }
        for (var i = 0; i < _secondaryTargets.Count; i++)
        {
            if (_secondaryTargets[i].Key.isActive)
                res.Add(_secondaryTargets[i].Value.transform.position);
        }

        for (var i = 0; i < _friendlyTargets.Count; i++)
        {
            if (_friendlyTargets[i].Key.isActive)
                res.Add(_friendlyTargets[i].Value.transform.position);
        }

        return res;
    }

    /// <summary>
    /// Same filtering and order as GetMarkersPos, returning the marker transforms themselves.
    /// </summary>
    public List<Transform> GetMarkersTransforms()
    {
        List<Transform> res = new List<Transform>();
        for (var i = 0; i < _targets.Count; i++)
        {
            if (_targets[i].Key.isActive)
                res.Add(_targets[i].Value.transform);
        }
        for (var i = 0; i < _secondaryTargets.Count; i++)
        {
            if (_secondaryTargets[i].Key.isActive)
                res.Add(_secondaryTargets[i].Value.transform);
        }

        for (var i = 0; i < _friendlyTargets.Count; i++)
        {
            if (_friendlyTargets[i].Key.isActive)
                res.Add(_friendlyTargets[i].Value.transform);
        }

        return res;
    }
}
