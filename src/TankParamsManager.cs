/*
 * Computes one tank's live stats. The constructor starts from the tank's own stat values, fills
 * absent stat types from defaults and adds the stats of each researched technology level. Timed
 * bonuses from AddBonus are added on top and subtracted again when their Timer fires. Reads
 * multiply the summed value by a per-stat coefficient; the physical movement values also scale
 * fixed base numbers.
 */
using System.Collections.Generic;
using System;

public class TankParamsManager
{
    class BonusTimer
    {
        public Timer Timer;
        public TankStat.StatType BonusType;
        public float Value;

        public BonusTimer(TankStat.StatType type, float value)
        {
            BonusType = type;
            Value = value;
        }
    }

    /// <summary>
    /// Base figures that GetValue(TankPhysicalParam) multiplies by the Speed or Mobility stat and
    /// its coefficient.
    /// </summary>
    static Dictionary<TankPhysicalParam, float> baseTankParams = new Dictionary<TankPhysicalParam, float>()
    {
        {TankPhysicalParam.Acceleration, 80 },
        {TankPhysicalParam.MaxSpeed, 12 },
        {TankPhysicalParam.RotateSpeed, 0.69813174f }
    };

    /// <summary>
    /// Used for any stat type the tank's Params omit; every StatType needs an entry here or the
    /// constructor throws.
    /// </summary>
    static Dictionary<TankStat.StatType, float> defaultTankStats = new Dictionary<TankStat.StatType, float>()
    {
        {TankStat.StatType.Damage, 1 },
        {TankStat.StatType.ShootSpeed, 1 },
        {TankStat.StatType.Health, 100 },
        {TankStat.StatType.Speed, 1 },
        {TankStat.StatType.Mobility, 1 },
        {TankStat.StatType.Defence, 0 }
    };

    public enum TankPhysicalParam
    {
        Acceleration,
        MaxSpeed,
        RotateSpeed
    }

    /// <summary>
    /// Summed value per stat: tank base plus technology levels plus active timed bonuses.
    /// </summary>
    Dictionary<TankStat.StatType, float> currentBonus;
    /// <summary>
    /// Per-stat multipliers, 1 by default, applied on every read but never folded into
    /// currentBonus.
    /// </summary>
    Dictionary<TankStat.StatType, float> additionCoefs;

    List<BonusTimer> bonusTimers;

    public TankParamsManager(int tankID, int[] technologies)
    {
        TankParams tank = TankParamsList.GetTank(tankID);
        currentBonus = new Dictionary<TankStat.StatType, float>();
        for (int i = 0; i < tank.Params.Length; i++)
        {
            currentBonus.Add(tank.Params[i].Type, tank.Params[i].Value);
        }
        additionCoefs = new Dictionary<TankStat.StatType, float>();
        // Casts 0 to Count-1 to StatType, so the enum values must be contiguous from 0.
        for (int i = 0; i < Enum.GetValues(typeof(TankStat.StatType)).Length; i++)
        {
            if (!currentBonus.ContainsKey((TankStat.StatType)i))
            {
                currentBonus.Add((TankStat.StatType)i, defaultTankStats[(TankStat.StatType)i]);
            }
            additionCoefs.Add((TankStat.StatType)i, 1);
        }

        // technologies[i] pairs by position with TechnologiesList.Technologies[i] and holds the
        // level plus one.
        for (int i = 0; i < technologies.Length; i++)
        {
            if (technologies[i] < 1)//значит технология не прокачана
            {
                continue;
            }
            // Levels past the table are clamped to the last one: a value of 7 against 5 levels
            // uses index 4. Only that level's stats are added, not those of lower levels.
            int techLevel = technologies[i] - 1;
            if (techLevel >= TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels.Length)
            {
                techLevel = TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels.Length - 1;
            }
            Technology.TechnologyLevel tLevel = TechnologiesList.Instance.Technologies[i].TankClass[tank.Class].Levels[techLevel];
            for (int j = 0; j < tLevel.TankStats.Length; j++)
            {
                currentBonus[tLevel.TankStats[j].Type] += tLevel.TankStats[j].Value;
            }
        }
        bonusTimers = new List<BonusTimer>();
    }

    /// <summary>
    /// The bonus counts at once, and the Timer callback later subtracts exactly the same value, so
    /// overlapping bonuses of one type stack and expire independently.
    /// </summary>
    public void AddBonus(TankStat.StatType type, float value, float time)
    {
        BonusTimer timer = new BonusTimer(type, value);
        bonusTimers.Add(timer);
        timer.Timer = new Timer(time, () =>
        {
            RemoveBonus(timer);
        });
        currentBonus[type] += value;
    }

    void RemoveBonus(BonusTimer timer)
    {
        currentBonus[timer.BonusType] -= timer.Value;
        timer.Timer.Stop();
        bonusTimers.Remove(timer);
    }

    /// <summary>
    /// Stops pending timers without subtracting their bonuses.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < bonusTimers.Count; i++)
        {
            if (bonusTimers[i].Timer != null)
            {
                bonusTimers[i].Timer.Stop();
            }
        }
    }

    /// <summary>
    /// Damage 1.2 with a coefficient of 1.5 reads 1.8. GetBonus returns the same product.
    /// </summary>
    public float GetValue(TankStat.StatType type)
    {
        return currentBonus[type] * additionCoefs[type];
    }

    public float GetBonus(TankStat.StatType type)
    {
        return currentBonus[type] * additionCoefs[type];
    }

    /// <summary>
    /// Replaces the coefficient rather than multiplying into it.
    /// </summary>
    public void SetAdditionCoef(TankStat.StatType type, float coef)
    {
        if (additionCoefs.ContainsKey(type))
        {
            additionCoefs[type] = coef;
        }
        else
        {
            additionCoefs.Add(type, coef);
        }
    }

    /// <summary>
    /// Acceleration and RotateSpeed both scale with Mobility, and MaxSpeed with Speed. With
    /// Mobility 1.25 and coefficient 1, Acceleration is 80 × 1.25 = 100. Any other enum value
    /// yields 0.
    /// </summary>
    public float GetValue(TankPhysicalParam param)
    {
        switch (param)
        {
            case TankPhysicalParam.Acceleration:
                return baseTankParams[TankPhysicalParam.Acceleration] * currentBonus[TankStat.StatType.Mobility] *
                        additionCoefs[TankStat.StatType.Mobility];
            case TankPhysicalParam.MaxSpeed:
                return baseTankParams[TankPhysicalParam.MaxSpeed] * currentBonus[TankStat.StatType.Speed] *
                        additionCoefs[TankStat.StatType.Speed];
            case TankPhysicalParam.RotateSpeed:
                return baseTankParams[TankPhysicalParam.RotateSpeed] * currentBonus[TankStat.StatType.Mobility] *
                        additionCoefs[TankStat.StatType.Mobility];
        }
        return 0;
    }
}
