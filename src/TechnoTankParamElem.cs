/*
 * Shows one tank parameter row comparing a current value with a new one, as scaled text, a signed
 * colored delta and two overlaid fill bars.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechnoTankParamElem : MonoBehaviour
{
    public Image FillGreen;

    public Image FillOrange;

    public Color FillPositive;

    public Color FillNegative;

    public Text Name;

    public Text Value;

    public Text DeltaValue;

    public Image Icon;

    public Color PositiveDeltaColor;

    public Color NegativeDeltaColor;

    public void Show(string name, float value, float newValue, Sprite icon)
    {
        Name.text = Localizator.s(name);
        // Shown scaled by 1000 with no decimals, so 0.25 reads as 250.
        Value.text = (value * 1000f).ToString("F0");
        // Rounded after scaling, so a change below 0.0005, such as 0.25 to 0.2504, gives 0 and
        // hides the delta.
        int delta = Mathf.RoundToInt((newValue - value) * 1000f);
        if (delta == 0)
        {
            DeltaValue.gameObject.SetActive(false);
        }
        else
        {
            DeltaValue.gameObject.SetActive(true);
            if (delta > 0)
            {
                DeltaValue.text = "+" + delta;
                DeltaValue.color = PositiveDeltaColor;
            }
            else
            {
                // Negative integers already print their minus sign.
                DeltaValue.text = delta.ToString();
                DeltaValue.color = NegativeDeltaColor;
            }
        }
        // Green fills to the smaller value and orange to the larger, so the visible orange strip
        // is the change; equal values show no strip.
        if (newValue >= value)
        {
            FillGreen.fillAmount = value;
            FillOrange.fillAmount = newValue;
            FillOrange.color = FillPositive;
        }
        else
        {
            FillGreen.fillAmount = newValue;
            FillOrange.fillAmount = value;
            FillOrange.color = FillNegative;
        }
        Icon.sprite = icon;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
