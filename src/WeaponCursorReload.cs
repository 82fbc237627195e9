/*
 * Keeps a set of fill bars on a target's position and fills them from a reload callback; Init must
 * run before LateUpdate, which reads the target and the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WeaponCursorReload : ShowHideMove
{
    public Image[] Bars;

    private Transform _target;
    private Transform _myTransform;
    private Func<float> _reload;

    public void Init(Transform target,Func<float> reload)
    {
        ShowHideType = HideSideType.Alpha;

        Init();

        _target = target;
        _myTransform = transform;
        _reload = reload;
        Show();
    }

    void LateUpdate()
    {
        _myTransform.position = _target.position;
        float reload = _reload();
        if (reload < 0) reload = 0;
        // Callback values below zero count as zero, and the fill is then inverted: a value of 0.25
        // gives a fill of 0.75.
        reload = 1 - reload;
        for (int i = 0; i < Bars.Length; i++)
        {
            Bars[i].fillAmount = reload;
        }
    }
}
