/*
 * Shows one reward column on the battle result screen. Show resets the money, crystal and
 * experience rows and stores their base and boosted amounts. StartAnimation must run after Show
 * and plays everything as one DOTween sequence. Each row with a positive amount grows from zero
 * scale and counts up from zero. When the bonus flag is set, a bonus animation plays and the three
 * numbers then count together from their base to their boosted values.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class GameWonRewardField: MonoBehaviour
{
    public GameObject RewardMoney;
    public GameObject RewardCrystal;
    public GameObject RewardExp;
    public Text RewardMoneyText;
    public Text RewardCrystalText;
    public Text RewardExpText;
    public Animator BonusAnimator;
    public Text BonusText;

    [SerializeField] private float moneyShowTime = 0.1f;
    [SerializeField] private float moneyCounterTime = 0.5f;
    private Sequence _showSequence;

    private int money;
    private int crystal;
    private int experience;

    private int bonusMoney;
    private int bonusCrystal;
    private int bonusExperience;

    private bool bonus;

    /// <summary>
    /// Rows whose amount is zero or negative are turned off here and skipped by StartAnimation.
    /// Active rows start at zero scale with empty text, so nothing shows before the tween. The
    /// "##.##" pattern turns a multiplier of 1.5 into "X 1.5".
    /// </summary>
    public void Show(int money, int crystal, int experience, bool bonus, float bonusValue, int bonusMoney, int bonusCrystal, int bonusExperience)
    {
        RewardMoney.SetActive(money > 0);
        RewardMoney.transform.localScale = Vector3.zero;
        RewardMoneyText.text = string.Empty;

        RewardCrystal.SetActive(crystal > 0);
        RewardCrystal.transform.localScale = Vector3.zero;
        RewardCrystalText.text = string.Empty;

        RewardExp.SetActive(experience > 0);
        RewardExp.transform.localScale = Vector3.zero;
        RewardExpText.text = string.Empty;

        BonusText.text = "X " + bonusValue.ToString("##.##");

        this.money = money;
        this.crystal = crystal;
        this.experience = experience;

        this.bonus = bonus;
        this.bonusMoney = bonusMoney;
        this.bonusCrystal = bonusCrystal;
        this.bonusExperience = bonusExperience;
    }

    public void StartAnimation()
    {
        // Killing the running sequence first stops two sequences from writing the same texts when
        // the animation is restarted.
        if (_showSequence != null) _showSequence.Kill();
        _showSequence = DOTween.Sequence();
        if (money > 0)
        {
            _showSequence.Append(RewardMoney.transform.DOScale(1, moneyShowTime));
            _showSequence.Append(DOVirtual.Float(0, money, moneyCounterTime, value => RewardMoneyText.text = value.ToString("F0")));
        }
        if (crystal > 0)
        {
            _showSequence.Append(RewardCrystal.transform.DOScale(1, moneyShowTime));
            _showSequence.Append(DOVirtual.Float(0, crystal, moneyCounterTime, value => RewardCrystalText.text = value.ToString("F0")));
        }
        if (experience > 0)
        {
            _showSequence.Append(RewardExp.transform.DOScale(1, moneyShowTime));
            _showSequence.Append(DOVirtual.Float(0, experience, moneyCounterTime, value => RewardExpText.text = value.ToString("F0")));
        }
        if (bonus)
        {
            // The bonus step joins three counters so they run at once, each from its base to its
            // boosted value. For example, money 150 and bonusMoney 175 counts from 150 to 175 over
            // moneyCounterTime.
            _showSequence.Append(DOVirtual.DelayedCall(0.1f, () => BonusAnimator.Play("GameWonRewardFieldMissionRewardBonus"), true));

            _showSequence.AppendInterval(0.2f);
            _showSequence.Append(DOVirtual.Float(money, bonusMoney, moneyCounterTime, value => RewardMoneyText.text = value.ToString("F0")));
            _showSequence.Join(DOVirtual.Float(crystal, bonusCrystal, moneyCounterTime, value => RewardCrystalText.text = value.ToString("F0")));
            _showSequence.Join(DOVirtual.Float(experience, bonusExperience, moneyCounterTime, value => RewardExpText.text = value.ToString("F0")));
        }
        // Unscaled updates are needed because the result window sets Time.timeScale to zero before
        // this sequence plays.
        _showSequence.SetUpdate(true);
        _showSequence.Play();
    }



    private void OnDestroy()
    {
        if (_showSequence != null) _showSequence.Kill();
    }
}
