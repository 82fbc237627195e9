/*
 * Works out one player's bonus totals from equipped card IDs and technology upgrade levels, all
 * inside the constructor. Weapon bonus types are kept per weapon place, other types as single
 * totals, and technology bonuses in their own table. GetBonus turns a stored percentage into a
 * multiplier, while GetTechnologyBonus returns the raw summed value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BonusManager
{
    private Dictionary<Bonus.BonusType, float> _bonuses;
    private Dictionary<Bonus.BonusType, Dictionary<Weapon.WeaponPlace, float>> _weaponBonuses;
    private Dictionary<Bonus.BonusType, float> _technologiesBonuses;

    public BonusManager(List<int> equipedCards, int[] technologies)
    {
        _bonuses = new Dictionary<Bonus.BonusType, float>();
        _weaponBonuses = new Dictionary<Bonus.BonusType, Dictionary<Weapon.WeaponPlace, float>>();
        _technologiesBonuses = new Dictionary<Bonus.BonusType, float>();

        // Casting the loop index to BonusType relies on the enum running 0 to Count-1, which holds
        // because the enum declares no explicit values.
        var bonusesCount = Enum.GetValues(typeof(Bonus.BonusType)).Length;
        for (int i = 0;i < bonusesCount;i++)
        {
            if (Bonus.IsWeapon((Bonus.BonusType) i))
            {
                var weaponBonuses = new Dictionary<Weapon.WeaponPlace, float>();
                var placeCount = Enum.GetValues(typeof (Weapon.WeaponPlace)).Length;
                for (int j = 0;j < placeCount;j++)
                    weaponBonuses.Add((Weapon.WeaponPlace) j, 0f);

                _weaponBonuses.Add((Bonus.BonusType)i, weaponBonuses);
            }
            else
                _bonuses.Add((Bonus.BonusType)i, 0f);
            // Every type, weapon or not, gets a zero technology entry, so the later += never
            // misses a key.
            _technologiesBonuses.Add((Bonus.BonusType)i, 0f);
        }

        for (int i = 0;i < equipedCards.Count;i++)
        {
            var card = CardList.Cards[equipedCards[i]];
            for (int j = 0; j < card.Bonuses.Length; j++)
                AddBonus(card.Bonuses[j]);
        }

        // technologies[i] is the upgrade level of TechnologiesList entry i. Levels of 0 or below
        // add nothing.
        for(var i = 0; i < technologies.Length; i++ )
        {
            int levelUpgrade = technologies[i]; 
            if (levelUpgrade <= 0)
                continue;

            var technologyBonuses = TechnologiesList.Instance.Technologies[i];
            
            // Level n maps to index n-1, and levels at or past the array length clamp to the last
            // index. With 3 levels, level 2 gives index 1 and level 5 gives index 2.
            if (levelUpgrade >= technologyBonuses.Levels.Length )
            {
                levelUpgrade =  technologyBonuses.Levels.Length -1;
            }
            else
            {
                levelUpgrade -= 1;
            }

            var numBolyss = technologyBonuses.Levels[levelUpgrade].Bonuses.Length;
            for (int j = 0; j < numBolyss; j++)
            {
                var bonus = technologyBonuses.Levels[levelUpgrade].Bonuses[j];
                // Only the selected level's bonuses are added; lower levels are not summed.
                _technologiesBonuses[bonus.Type] += bonus.Value;
            }
        }
    }

    public float GetTechnologyBonus(Bonus.BonusType type)
    {
        return _technologiesBonuses[type];
    }

    /// <summary>
    /// Stored values are percentages, so 25 gives a multiplier of 1.25 and 0 gives 1. Non-weapon
    /// types ignore weaponPlace.
    /// </summary>
    public float GetBonus(Bonus.BonusType type, Weapon.WeaponPlace weaponPlace = Weapon.WeaponPlace.Machinegun)
    {
        if (Bonus.IsWeapon(type))
            return 1f + _weaponBonuses[type][weaponPlace] / 100f;
        return 1f + _bonuses[type] / 100f;
    }

    /// <summary>
    /// Bonus grows linearly with card level, Value + Increment*(level-1). For example, Value 5,
    /// Increment 2 and level 3 add 9.
    /// </summary>
    private void AddBonus(Bonus bonus, int cardLevel, Weapon.WeaponPlace weaponPlace = Weapon.WeaponPlace.Machinegun)
    {
        if (Bonus.IsWeapon(bonus.Type))
            _weaponBonuses[bonus.Type][weaponPlace] += bonus.Value + bonus.Increment*(cardLevel - 1);
        else
            _bonuses[bonus.Type] += bonus.Value + bonus.Increment * (cardLevel - 1);
    }

    /// <summary>
    /// Adds the base value only, with no level scaling.
    /// </summary>
    private void AddBonus(Bonus bonus, Weapon.WeaponPlace weaponPlace = Weapon.WeaponPlace.Machinegun)
    {
        if (Bonus.IsWeapon(bonus.Type))
            _weaponBonuses[bonus.Type][weaponPlace] += bonus.Value;
        else
            _bonuses[bonus.Type] += bonus.Value;
    }
}
