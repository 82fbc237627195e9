/*
 * Shows one player value as a number that counts toward each new value. For the Experience key it
 * follows the deathmatch score of WorldController.PlayerMachine through DeathmatchStatistics;
 * every other key listens on PlayerInfo. Both routes end in Refresh, which tweens CurrentValue,
 * and the CurrentValue setter redraws the text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HungarUpperIndicator : MonoBehaviour
{
    public Text Text;
    private Tween _counterTween;

    public RectTransform Field;

    public PlayerInfo.Param Key;
    private float _currentValue;
    public float CurrentValue
    {
        get
        { return _currentValue; }
        set
        {
            _currentValue = value;
            Set(_currentValue);
        }
    }

    public float Offset;
    /// <summary>
    /// Kept in a field so OnDestroy can remove the same delegate it added.
    /// </summary>
    private UnityEngine.Events.UnityAction<DeathmatchStatistics.StatParamType, float> _scoreListener;

    protected virtual void Start()
    {
        if (Key == PlayerInfo.Param.Experience)
        {
            _scoreListener = (type, value) =>
            { if (type == DeathmatchStatistics.StatParamType.Score) Refresh(PlayerInfo.Param.Experience, value); };
            DeathmatchStatistics.OnParamChanged.AddListener(_scoreListener);
            CurrentValue = DeathmatchStatistics.GetValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Score);
        }
        else
        {
            PlayerInfo.OnParamChanged.AddListener(Refresh);
            CurrentValue = PlayerInfo.Get(Key);
        }
    }

    protected virtual void OnDestroy()
    {
        Stop();
        PlayerInfo.OnParamChanged.RemoveListener(Refresh);
        if (DeathmatchStatistics.OnParamChanged != null)
            DeathmatchStatistics.OnParamChanged.RemoveListener(_scoreListener);
    }

    protected void Refresh(PlayerInfo.Param key, float value)
    {
        if (key == Key)
        {
            Stop();
            float startValue = CurrentValue;
            // Counts at 10 units per second, capped at one second. For example, 20 to 25 takes 0.5
            // s, and 0 to 300 takes 1 s.
            float duration = Mathf.Abs(value - startValue) / 10f;
            if (duration > 1) duration = 1;
            // startValue is captured, so each tween starts from the value shown when Refresh ran.
            _counterTween = DOTween.To(() => startValue, (x) => { CurrentValue = x; }, value, duration);

        }
    }

    public void Set(float value)
    {
        // F0 rounds to a whole number; 24.6 shows as 25.
        Text.text = value.ToString("F0");
    }

    [ContextMenu("Refresh Field Size")]
    private void RefreshSize()
    {
        Field.sizeDelta = new Vector2(Text.preferredWidth + Offset, Field.sizeDelta.y);
    }

    public void Stop()
    {
        if (_counterTween != null) _counterTween.Kill();
    }

    /// <summary>
    /// Shows value at once without changing CurrentValue.
    /// </summary>
    public void Stop(float value)
    {
        Stop();
        Set(value);
    }

    /// <summary>
    /// Only Money and PremiumMoney open an info window; other keys do nothing.
    /// </summary>
    public void ShowInfo()
    {
        switch (Key)
        {
            case PlayerInfo.Param.Money:
                InfoWindow.ShowSilverStatic();
                break;
            case PlayerInfo.Param.PremiumMoney:
                InfoWindow.ShowGoldStatic();
                break;
        }
    }
}
