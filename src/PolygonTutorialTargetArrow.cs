/*
 * Shows one arrow per tutorial target and turns each arrow every frame toward the target's screen
 * position as seen from the centre of the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Arrows at the edge of the screen that point to the tutorial's targets.</summary>
public class PolygonTutorialTargetArrow : MonoBehaviour
{
    public Image ArrowTemplate;

    private Transform[] targets = new Transform[0];
    private readonly List<Image> arrows = new List<Image>();

    public Transform[] Targets
    {
        get { return targets; }
    }

    public void Show(Transform[] targets)
    {
        this.targets = targets;
        while (arrows.Count < targets.Length) arrows.Add(arrows.Count == 0 ? ArrowTemplate : Instantiate(ArrowTemplate, transform));
        // Arrows beyond the target count are hidden rather than destroyed, so a later Show can use
        // them again.
        for (int i = 0; i < arrows.Count; i++) arrows[i].gameObject.SetActive(i < targets.Length);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        targets = new Transform[0];
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        var camera = StaticController.Camera;
        if (camera == null) return;
        for (int i = 0; i < targets.Length && i < arrows.Count; i++)
        {
            if (targets[i] == null) continue;
            // Uses the screen position of the target's transform for each target that is not null.
            Vector3 screen = camera.WorldToScreenPoint(targets[i].position);
            Vector2 dir = new Vector2(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f);
            // A negative z means the target is behind the camera, where the projected offset
            // points the wrong way, so it is flipped.
            if (screen.z < 0) dir = -dir;
            // Angle from the screen centre: a target to the right gives 0 degrees and one straight
            // above gives 90.
            arrows[i].transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        }
    }
}
