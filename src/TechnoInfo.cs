/*
 * Drives one upgrade row in the tank upgrade list. Show reads the player's saved level for this
 * upgrade from the shared StaticData and picks exactly one state: delivered and waiting to
 * install, max level, requirement not met, delivery in progress, or buyable. It then sets the
 * buttons, price, timer, stat value and stars to match that state. Buy, ArriveNow and Equip write
 * StaticData, save it and ask the shared TechnoWindow to refresh its list. Expand animates the
 * row's height and colour with a DOTween sequence, and OnExpandEnd finishes the visual change once
 * the tween completes. Show must run before Expand or the click handlers, since it caches the
 * RectTransform, Image and collapsed size.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class TechnoInfo : MonoBehaviour
{
    /// <summary>
    /// Turns remaining delivery seconds into a premium price: (int)(seconds × this ×
    /// UniquePriceMultiplier + 1). For example, 1728 seconds left with a multiplier of 1 gives 2 +
    /// 1 = 3.
    /// </summary>
    private const float arriveNowKoef = 1f / 864f;

    [SerializeField]
    private Text name;
    [SerializeField]
    private Text deliveryTimer;
    [SerializeField]
    private Image icon;
    [Header("Buttons")]
    [SerializeField]
    private GameObject deliveryButton;
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject equipButton;
    [SerializeField]
    private GameObject lockButton;
    [Header("Price")]
    [SerializeField]
    private Text deliveryPrice;
    [SerializeField]
    private Text buyPrice;
    [SerializeField]
    private Image buyPriceIcon;
    [SerializeField]
    private GameObject lockIcon;
    [SerializeField]
    private Text lockText;
    [SerializeField]
    private GameObject timer;
    [SerializeField]
    private GameObject notification;
    [SerializeField]
    private GameObject expandArrow;
    [SerializeField]
    private GameObject notificationDelivered;
    [SerializeField]
    private GameObject bonusArrow;
    [SerializeField]
    private Text paramValue;
    [SerializeField]
    private Text bonusValue;
    [SerializeField]
    private TechnoInfoStars stars;
    [SerializeField]
    private GameObject buttons;
    [SerializeField]
    private Color activeColor;
    [SerializeField]
    private AnimationWithDelay light;

    /// <summary>
    /// Static, so every row shares the window passed by the most recent Show call; ExpandClick,
    /// Buy, ArriveNow and Equip all call back through it.
    /// </summary>
    private static TechnoWindow technoWindow;
    private Technology technology;
    private int level;
    private int maxLevel;
    private TankParams tank;
    private TankStatWithIcon techologyStat;
    /// <summary>
    /// Flipped at the end of Expand, before the tween finishes, so OnExpandEnd already reads the
    /// new state.
    /// </summary>
    private bool expanded = false;
    /// <summary>
    /// The running expand or collapse tween; it is killed before a new one starts so two size
    /// tweens never drive the same RectTransform.
    /// </summary>
    private Sequence expandSequence = null;
    private RectTransform myTransform;
    /// <summary>
    /// Collapsed size, captured once on the first Show; expanding adds 70 units of height to it.
    /// </summary>
    private Vector2 baseSize;
    private bool isActive = false;
    private Color baseColor;
    private Image myImage;
    /// <summary>
    /// These flags are set by Show and applied later by Expand and OnExpandEnd. They record whether
    /// the bonus arrow, expand arrow and light belong on the row, and whether the next-level star
    /// is drawn green while open.
    /// </summary>
    private bool bonusValueAvaible = false;
    private bool expandArrowActive = false;
    private bool lightActive = false;
    private bool greenStar = false;
    /// <summary>
    /// A zero colour means the value has not been captured yet; ShowValue copies the text's
    /// original colour into it on first use.
    /// </summary>
    private Color valueBaseColor = new Color();

    public Technology.Type TechnologyType
    {
        get
        {
            return technology.TechnoType;
        }
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    /// <summary>
    /// Requires an entry in TankClass for tank.Class. The states are tested in order, so a
    /// delivered entry wins over max level and over an unmet requirement.
    /// </summary>
    public void Show(Technology technology, TankParams tank, TechnoWindow technoWindow)
    {
        this.technology = technology;
        this.tank = tank;
        isActive = true;
        gameObject.SetActive(true);
        TechnoInfo.technoWindow = technoWindow;
        // Number of levels defined for this tank class; it is also the number of base stars shown.
        maxLevel = technology.TankClass[tank.Class].Levels.Length;
        
        //получаем данные из StaticData
        level = StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID];
        // Clamped to 0..maxLevel. Below maxLevel, level indexes Levels, UpgradePrices and
        // UpgradeTimes for the next level.
        if (level < 0)
        {
            level = 0;
        }

        if (level > maxLevel)
        {
            level = maxLevel;
        }
        // This first pass draws the base stars; the branches below may overlay one extra star for
        // the next level.
        stars.Show(level, maxLevel, tank.Class);

        // Cached only on the first Show, so baseSize stays the collapsed size even if Show runs
        // again while the row is open.
        if (myTransform == null)
        {
            myTransform = GetComponent<RectTransform>();
            baseSize = myTransform.sizeDelta;
        }

        if (myImage == null)
        {
            myImage = GetComponent<Image>();
            baseColor = myImage.color;
        }

        // The row's stat is the first stat of the first level; GetValue uses the same lookup.
        techologyStat = TankParamsList.GetTankStat(technology.TankClass[tank.Class].Levels[0].TankStats[0].Type);
        name.text = Localizator.s(techologyStat.Type.ToString());
        icon.sprite = techologyStat.Icon;
        // Per-show flags are reset here so that only the branch taken below sets them.
        lightActive = false;
        greenStar = false;
        notification.SetActive(false);

        //Проверяем доставлена ли технология
        for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
        {
            // A delivered entry pairs a technology ID (Key) with a tank ID (Value). The matching
            // row shows only the install button and previews the next level as the current value.
            if (StaticData.TechnologiesDelivered[i].Key == technology.ID && StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
            {
                deliveryTimer.gameObject.SetActive(false);
                deliveryButton.SetActive(false);
                buyButton.SetActive(false);
                equipButton.gameObject.SetActive(true);
                lockButton.SetActive(false);
                notificationDelivered.SetActive(true);
                expandArrowActive = true;
                bonusValueAvaible = false;

                timer.SetActive(false);

                ShowValue(false, true, true);

                // A white star at index level marks the level about to be installed.
                stars.ShowStar(level, Color.white, false);
                lightActive = true;
                return;
            }
        }

        // Max level has no next level, so this branch never indexes Levels[level].
        if (level >= technology.TankClass[tank.Class].Levels.Length)
        {
            lockButton.SetActive(true);
            lockText.text = Localizator.s("MaxLevel").ToUpper();
            lockIcon.SetActive(true);

            deliveryTimer.gameObject.SetActive(false);
            deliveryButton.SetActive(false);
            buyButton.SetActive(false);
            equipButton.SetActive(false);
            notificationDelivered.SetActive(false);
            expandArrowActive = false;
            bonusValueAvaible = false;
            if (expanded)
            {
                bonusArrow.SetActive(bonusValueAvaible);
            }

            timer.SetActive(false);

            ShowValue(false, false);
            // HideStar clears any extra star left from an earlier state and resets its index, so
            // the following Show redraws every star.
            stars.HideStar(technology.TankClass[tank.Class].Levels.Length - 1);
            stars.Show(level, maxLevel, tank.Class);
        }
        else if (!(technology.TankClass[tank.Class].Levels[level].Requirement.Avaible))
        {
            // The next level's requirement is not met. The lock button shows the requirement text,
            // and the bonus preview stays available when the row opens.
            deliveryTimer.gameObject.SetActive(false);
            deliveryButton.SetActive(false);
            buyButton.SetActive(false);
            lockText.text = technology.TankClass[tank.Class].Levels[level].Requirement.ToString();
            lockButton.SetActive(true);
            lockIcon.SetActive(true);
            equipButton.SetActive(false);
            notificationDelivered.SetActive(false);
            expandArrowActive = false;
            bonusValueAvaible = true;
            if (expanded)
            {
                bonusArrow.SetActive(bonusValueAvaible);
            }

            timer.SetActive(false);

            ShowValue(true, false);

            // While the row is collapsed, the green star is only flagged here; Expand draws it on
            // opening.
            greenStar = true;
            if (expanded)
            {
                stars.ShowStar(level, Color.green, false);
            }
        }
        else
        {
            //Доставка
            if (StaticData.TechnologyDelivery != null && StaticData.TechnologyDelivery.Key == technology.ID && StaticData.TechnologyDelivery.SecondValue == StaticData.PlayerParams.TankID)
            {
                // A delivery is in progress for this tank. Only one delivery exists at a time,
                // stored as (technology ID, start ticks, tank ID), and the elapsed time is
                // synchronized now minus the start ticks.
                System.TimeSpan simpleTime = new System.TimeSpan(SynchronizedTime.Time.Ticks - StaticData.TechnologyDelivery.Value);
                // Remaining seconds, formatted below as HH:MM:SS. For 3725 seconds: 3725/3600 = 1
                // with 125 left over, 125/60 = 2 with 5 left over, giving 01:02:05.
                int timeLeft = (int)(tank.UpgradeTimes[level] - simpleTime.TotalSeconds);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.Append((timeLeft / 3600).ToString("00"));
                builder.Append(":");
                timeLeft = timeLeft % 3600;
                builder.Append((timeLeft / 60).ToString("00"));
                builder.Append(":");
                timeLeft = timeLeft % 60;
                builder.Append(timeLeft.ToString("00"));
                deliveryTimer.text = builder.ToString();
                deliveryButton.SetActive(true);
                deliveryTimer.gameObject.SetActive(true);
                buyButton.SetActive(false);
                // Uses the same formula as ArriveNow, so the shown price matches the charge at the
                // moment Show ran.
                deliveryPrice.text = ((int)(((tank.UpgradeTimes[level] - (int)simpleTime.TotalSeconds) * arriveNowKoef) * tank.UniquePriceMultiplier + 1f)).ToString();
                equipButton.SetActive(false);
                lockButton.SetActive(false);
                notificationDelivered.SetActive(false);
                expandArrowActive = true;
                bonusValueAvaible = false;
                if (expanded)
                {
                    bonusArrow.SetActive(bonusValueAvaible);
                }

                timer.SetActive(true);


                ShowValue(false, true, true);

                stars.ShowStar(level, Color.white, true);
                lightActive = true;
            }
            //Покупка
            else
            {
                deliveryTimer.gameObject.SetActive(false);
                deliveryButton.SetActive(false);
                // Price of the next level; the currency icon comes from the same price entry.
                buyPrice.text = tank.UpgradePrices[level].Value.ToString();
                buyPriceIcon.sprite = PlayerInfo.ParamIcon[tank.UpgradePrices[level].Type];
                equipButton.SetActive(false);
                buyButton.SetActive(true);
                lockButton.SetActive(false);
                notificationDelivered.SetActive(false);
                expandArrowActive = true;
                bonusValueAvaible = true;
                if (expanded)
                {
                    bonusArrow.SetActive(bonusValueAvaible);
                }

                timer.SetActive(false);

                ShowValue(true);

                // The attention light and notification appear only when this level has not yet
                // been marked as seen for this type, no delivery is running, and the player can
                // afford it.
                if ((TechnoWindow.GetShowedTechnology(TechnologyType) < level && StaticData.TechnologyDelivery == null) && PlayerInfo.Check(tank.UpgradePrices[level]))
                {
                    // Also suppressed when any upgrade of the current tank is waiting to be
                    // installed.
                    bool isDevlivered = false;
                    for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
                    {
                        if (StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
                        {
                            isDevlivered = true;
                            break;

                        }
                    }
                    if (!isDevlivered)
                    {
                        // An open row marks the level as seen at once; a closed row lights up
                        // instead, and expanding it later records the level.
                        if (expanded)
                        {
                            TechnoWindow.SetShowedTechnology(TechnologyType, level);
                        }
                        else
                        {
                            lightActive = true;
                            notification.SetActive(true);
                        }
                    }
                }

                greenStar = true;
                if (expanded)
                {
                    stars.ShowStar(level, Color.green, false);
                }
            }
        }
    }

    /// <summary>
    /// With no flags, only the current value is shown. nextLevel puts the next-level figure in
    /// bonusValue beside the arrow; nextAsCurrent puts it into paramValue and hides the arrow; wave
    /// then starts the text animation.
    /// </summary>
    private void ShowValue(bool nextLevel, bool nextAsCurrent = false, bool wave = false)
    {
        if (valueBaseColor == default(Color))
        {
            valueBaseColor = paramValue.color;
        }

        if (!nextAsCurrent)
        {
            // The current value is computed from the tank's saved upgrade levels.
            TankParamsManager manager = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
            paramValue.text = GetValue(manager).ToString("F0");
            paramValue.GetComponent<Animation>().enabled = false;
            paramValue.color = valueBaseColor;
        }

        if (nextLevel || nextAsCurrent)
        {
            // Copies the saved levels with only this technology raised by one, so the manager
            // computes the stat one level up without changing StaticData.
            int[] techs = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
            for (int i = 0; i < techs.Length; i++)
            {
                if (i == technology.ID)
                {
                    techs[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i] + 1;
                }
                else
                {
                    techs[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
                }
            }

            TankParamsManager manager = new TankParamsManager(StaticData.PlayerParams.TankID, techs);
            if (nextAsCurrent)
            {
                paramValue.text = GetValue(manager).ToString("F0");

                if (wave)
                {
                    paramValue.GetComponent<Animation>().enabled = true;
                }

                bonusArrow.SetActive(false);
            }
            else
            {
                bonusValue.text = GetValue(manager).ToString("F0");

                // The arrow is visible only while the row is open; Expand shows it later
                // otherwise.
                bonusArrow.SetActive(expanded);
            }
        }
        else
        {
            bonusArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Scales the tank's stat against the reference value from TankParamsList and multiplies by
    /// 1000. ShootSpeed is inverted as 1 minus the ratio, so a smaller raw value shows a larger
    /// number: 0.4 against 0.5 gives (1 − 0.8) × 1000 = 200, while another stat at 30 against 100
    /// gives 300.
    /// </summary>
    private float GetValue(TankParamsManager paramsManager)
    {
        TankStat.StatType type = technology.TankClass[tank.Class].Levels[0].TankStats[0].Type;
        TankStatWithIcon statistic = TankParamsList.GetTankStat(type);
        float value = 0f;

        if (type == TankStat.StatType.ShootSpeed)
        {
            value = 1f - paramsManager.GetValue(type) / statistic.Value;
        }
        else
        {
            value = paramsManager.GetValue(type) / statistic.Value;
        }

        return value * 1000f;
    }

    /// <summary>
    /// An open row collapses itself; a closed row asks the window to refresh for this type instead
    /// of expanding directly.
    /// </summary>
    public void ExpandClick()
    {
        if (expanded)
        {
            Expand();
        }
        else
        {
            technoWindow.Refresh(TechnologyType);
        }
    }

    /// <summary>
    /// Toggles the row. Opening marks this level as seen, turns the light off, grows the row by 70
    /// in height and tints it to activeColor over 0.5 s. Closing reverses the tween and hides the
    /// buttons immediately.
    /// </summary>
    public void Expand()
    {
        if (expandSequence != null)
        {
            expandSequence.Kill();
        }

        expandSequence = DOTween.Sequence();

        if (expanded)
        {
            expandSequence.Append(myTransform.DOSizeDelta(baseSize, 0.5f).OnComplete(OnExpandEnd));
            expandSequence.Join(myImage.DOColor(baseColor, 0.5f));
            buttons.SetActive(false);

            if (greenStar)
            {
                stars.HideStar(level);
            }
        }
        else
        {
            TechnoWindow.SetShowedTechnology(TechnologyType, level);

            light.Active = false;

            expandSequence.Append(myTransform.DOSizeDelta(baseSize + new Vector2(0f, 70f), 0.5f).OnComplete(OnExpandEnd));
            expandSequence.Join(myImage.DOColor(activeColor, 0.5f));

            if (greenStar)
            {
                stars.ShowStar(level, Color.green, false);
            }

            bonusArrow.SetActive(bonusValueAvaible);
            notification.SetActive(false);
        }

        expanded = !expanded;
    }

    /// <summary>
    /// Pre-setting expanded to the opposite of state makes Expand toggle into state, so the tween
    /// replays even when the row is already in that state.
    /// </summary>
    public void Expand(bool state)
    {
        expanded = !state;
        Expand();
    }

    /// <summary>
    /// Runs when the size tween completes. An open row shows its buttons; a closed row restores the
    /// light and expand arrow from the flags Show set.
    /// </summary>
    private void OnExpandEnd()
    {
        if (expanded)
        {
            buttons.SetActive(true);
            expandArrow.SetActive(false);
            notification.SetActive(false);
        }
        else
        {
            light.Active = lightActive;
            expandArrow.SetActive(expandArrowActive);
            bonusArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Only one delivery may run at a time, across all technologies and tanks. On success, the
    /// price is charged and the start is stamped with synchronized time and saved, before the event
    /// is logged and the list refreshed.
    /// </summary>
    public void Buy()
    {
        if (StaticData.TechnologyDelivery != null)
        {
            PopupWindow.Show(Localizator.s("TechnoDelivery"), Localizator.s("TechnoDelivery_message"));
        }
        else if (PlayerInfo.Check(tank.UpgradePrices[level]))
        {
            PlayerInfo.Add(-tank.UpgradePrices[level]);
            StaticData.TechnologyDelivery = new ValueTriple<int, long, int>(technology.ID, SynchronizedTime.Time.Ticks, StaticData.PlayerParams.TankID);
            StaticData.Save();
            Dordevel.SoundManager.Play("UpgradeBuy");
			Amplitude.Instance.logEvent("tech_buy", new System.Collections.Generic.Dictionary<string, object>() { 
				{ "type", technology.TechnoType.ToString() },
				{ "tech_level", level },
				{ "battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) },
				{ "level", StaticData.PlayerParams.Level }, 
				{ "tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name } });
            technoWindow.RefreshListElements();
        }
        else
        {
            PopupWindow.Show(Localizator.s("no_money"), Localizator.s("no_money_message"));
        }
    }

    /// <summary>
    /// Nothing happens unless the running delivery is for this technology. On payment the level is
    /// installed directly: the saved level is raised, the delivery is cleared, and the data is
    /// saved.
    /// </summary>
    public void ArriveNow()
    {
        if (StaticData.TechnologyDelivery != null && StaticData.TechnologyDelivery.Key == technology.ID)
        {
            System.TimeSpan simpleTime = new System.TimeSpan(SynchronizedTime.Time.Ticks - StaticData.TechnologyDelivery.Value);
            // Computed before the increment, so level still selects the delivery time of the level
            // being delivered.
            int price = (int)(((tank.UpgradeTimes[level] - (int)simpleTime.TotalSeconds) * arriveNowKoef) * tank.UniquePriceMultiplier + 1f);
            if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, price))
            {
                PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -price);
                StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]++;
                StaticData.TechnologyDelivery = null;
                StaticData.Save();
                Dordevel.SoundManager.Play("UpgradeDelivered");
				Amplitude.Instance.logEvent("tech_install_crystall", new System.Collections.Generic.Dictionary<string, object>() { 
				{ "type", technology.TechnoType.ToString() },
				{ "tech_level", StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID] },
				{ "battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) },
				{ "level", StaticData.PlayerParams.Level }, 
				{ "tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name } });
				
                technoWindow.RefreshListElements();
                technoWindow.EquipedPopup.Show(technology, StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]);
            }
            else
            {
                PopupWindow.Show(Localizator.s("no_gold"), Localizator.s("no_gold_message"));
            }
        }
    }

    /// <summary>
    /// Looks for the delivered entry for this technology and tank, raises the saved level and
    /// removes the entry. The break stops the loop right after RemoveAt, so the shifted list is not
    /// walked any further.
    /// </summary>
    public void Equip()
    {
        for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
        {
            if (StaticData.TechnologiesDelivered[i].Key == technology.ID && StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
            {
                StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]++;
                StaticData.TechnologiesDelivered.RemoveAt(i);
                StaticData.Save();
                Dordevel.SoundManager.Play("UpgradeDelivered");
				Amplitude.Instance.logEvent("tech_install_time", new System.Collections.Generic.Dictionary<string, object>() { 
				{ "type", technology.TechnoType.ToString() },
				{ "tech_level", StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID] }, 
				{ "battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) },
				{ "level", StaticData.PlayerParams.Level }, 
				{ "tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name } });
                technoWindow.RefreshListElements();
                technoWindow.EquipedPopup.Show(technology, StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]);
                AchivmentsManager.UpgradesChanged();
                break;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isActive = false;
    }
}
