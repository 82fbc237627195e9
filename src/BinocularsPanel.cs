/*
 * Drives a binocular overlay with health and reload bars and a panel that zooms and moves. Init
 * must run before the first Update, because Refresh calls the health and reload delegates and
 * reads the cursor transform every frame. Show fades the overlay in and animates zoom with
 * DOTween, and ForceHide fades it out; each replaces its earlier sequence of the same kind. The
 * shared zoomActive flag decides both whether a zoom tween runs and where Refresh places the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class BinocularsPanel : MonoBehaviour
{
    [SerializeField]
    private float zoomSize = 0.5f;
    [SerializeField]
    private float moveSpeed = 100.0f;
    [SerializeField]
    Image healthFill;
    [SerializeField]
    Image reloadFill;
    [SerializeField]
    Image reloadIcon;
    [SerializeField]
    Text healthCount;
    [SerializeField]
    CanvasGroup healthInfo;
    [SerializeField]
    CanvasGroup reloadInfo;
    [SerializeField]
    CanvasGroup mainCanvasGroup;
    [SerializeField]
    Transform movablePanel;
    [SerializeField]
    CanvasGroup zoomShadow;

    Func<float> health;
    Func<float> reload;

    bool zoomActive;
    Vector3 basePosition;
    Transform cursorTransform;

    Sequence zoomSequence;
    Sequence showSequence;

    public void Init(Func<float> health, Func<float> reload, Weapon weapon, Transform cursorTransform)
    {
        this.health = health;
        this.reload = reload;
		if (weapon == null){
			this.reloadIcon.gameObject.SetActive(false);
		}
		else{
			this.reloadIcon.sprite = weapon.ButtonIcon;
		}
        this.cursorTransform = cursorTransform;

        basePosition = movablePanel.localPosition;
        movablePanel.localScale = new Vector3(zoomSize, zoomSize, zoomSize);

        healthInfo.alpha = 0;
        reloadInfo.alpha = 0;
        // Set to true so that the Show(false) call below sees a change and runs the zoom-out
        // tween, which fades the info groups and shadow to 0 and settles the scale at zoomSize.
        zoomActive = true;
        mainCanvasGroup.alpha = 0;

        Show(false);

        Refresh();
    }

    public void Refresh()
    {
        healthCount.text = health().ToString("P0");
        healthFill.fillAmount = health();
        var progress = reload();
        if (progress < 0)
            progress = 0;

        // Reload progress is clamped at 0 and then inverted, so 0.3 fills 0.7 of the bar and any
        // negative value fills it completely.
        progress = 1 - progress;
        reloadFill.fillAmount = progress;

        // While zoomActive is set, the panel is pinned to the position captured in Init; otherwise
        // it jumps straight to the cursor, because adding the full delta is the same as assigning.
        var cursorPosition = zoomActive ? basePosition : cursorTransform.localPosition;
        var delta = cursorPosition - movablePanel.localPosition;
        movablePanel.localPosition += delta;
    }

    public void ResetPosition()
    {
        movablePanel.localPosition = basePosition;
    }

    public void Show(bool zoom)
    {
        if(mainCanvasGroup.alpha<1)
        {
            if (showSequence != null)
                showSequence.Kill(false);

            showSequence = DOTween.Sequence();
            showSequence.Append(mainCanvasGroup.DOFade(1,0.3f));
            showSequence.SetUpdate(false);
        }

        if (zoom != zoomActive)
        {
            if (zoomSequence != null)
                zoomSequence.Kill(false);

            zoomSequence = DOTween.Sequence();
            zoomSequence.Append(movablePanel.DOScale(zoom ? 1 : zoomSize, 1));
            var zoomAlpha = zoom ? 1 : 0;
            zoomSequence.Join(healthInfo.DOFade(zoomAlpha, 1));
            zoomSequence.Join(reloadInfo.DOFade(zoomAlpha, 1));
            zoomSequence.Join(zoomShadow.DOFade(zoomAlpha, 1));
            zoomActive = zoom;
        }
    }

    public void ForceHide()
    {
        if(mainCanvasGroup.alpha>0)
        {
            if(showSequence!=null)
                showSequence.Kill(false);

            showSequence = DOTween.Sequence();
            showSequence.Append(mainCanvasGroup.DOFade(0, 0.3f));
            // True makes this fade ignore Time.timeScale, so the overlay still hides while time is
            // paused; the show fade uses scaled time.
            showSequence.SetUpdate(true);
        }
    }

    void Update()
    {
        Refresh();
    }
}
