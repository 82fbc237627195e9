/*
 * Holds a named duelist's level, experience and per-technology levels, and grants experience with
 * level-ups. AddExp doubles the gained value. It then levels up while experience covers
 * Constants.ExpToLevel of the next level, and on qualifying levels it raises one random eligible
 * technology. Finally it stores the record through SavePrefs under a key built from the name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

[Serializable]
public class DuelistExp
{
    public int Level = 1;
    public float Experience;
    public int[] Technologies;

    public DuelistExp()
    {
        Experience = 0;
        Level = 1;
        // One slot per Technology.Type value, indexed by the enum's integer value.
        int technologyCount = Enum.GetValues(typeof(Technology.Type)).Length;
        Technologies = new int[technologyCount];
        for (int i = 0; i < technologyCount; i++)
        {
            Technologies[i] = 0;
        }
    }

    /// <summary>
    /// Returns a new default record; the name argument is not read.
    /// </summary>
    public static DuelistExp GetExp(string name)
    {
        return new DuelistExp();
    }
    
    public static void AddExp(string name, float value)
    {
        DuelistExp exp = GetExp(name);

        exp.Experience += value*2f;

        float need = Constants.ExpToLevel(exp.Level + 1);
        while (exp.Experience >= need)
        {
            exp.Level++;
            // Leftover experience carries over: with 150 experience and a need of 100, the level
            // rises and 50 goes toward the next check.
            exp.Experience -= need;
            need = Constants.ExpToLevel(exp.Level + 1);

            // A technology is granted on even levels from 4 upward: 4, 6, 8 and so on.
            if (exp.Level > 3 && exp.Level % 2 == 0)
            {
                List<int> technologiesToCheck = new List<int>();
                for (int t = 0; t < TechnologiesList.Instance.Technologies.Length; t++)
                {
                    var tech = TechnologiesList.Instance.Technologies[t];
                    // A technology qualifies if it has a next level and that level's LevelReq is
                    // at most the new duelist level.
                    if (tech.Levels.Length > exp.Technologies[(int) tech.TechnoType] &&
                        tech.Levels[exp.Technologies[(int) tech.TechnoType]].LevelReq <= exp.Level)
                    {
                        technologiesToCheck.Add(t);
                    }
                }

                if (technologiesToCheck.Count > 0)
                {
                    Technology tech = TechnologiesList.Instance.Technologies[technologiesToCheck[UnityEngine.Random.Range(0, technologiesToCheck.Count)]];
                    exp.Technologies[(int) tech.TechnoType]++;
                }
            }
        }

        SavePrefs.Set("DuelistExp_" + name, exp, false);
    }
}
