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
        Value.text = (value * 1000f).ToString("F0");
        int num = Mathf.RoundToInt((newValue - value) * 1000f);
        if (num == 0)
        {
            DeltaValue.gameObject.SetActive(false);
        }
        else
        {
            DeltaValue.gameObject.SetActive(true);
            if (num > 0)
            {
                DeltaValue.text = "+" + num;
                DeltaValue.color = PositiveDeltaColor;
            }
            else
            {
                DeltaValue.text = num.ToString();
                DeltaValue.color = NegativeDeltaColor;
            }
        }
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
        base.gameObject.SetActive(true);
    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }
}
