/*
 * Shows one TechnoInfo row per technology of the current tank and tracks the single upgrade being
 * delivered. CheckDelivery compares the delivery's start ticks with the upgrade time for the
 * technology's current level; once it is due, it moves the delivery to the delivered list and
 * saves. Show, and Update once a second, call it and rebuild the rows. The rows reuse the template
 * as the first row and clone more as needed.
 */
using System.Collections.Generic;
using Dordevel;
using Dordevel.UI;
using UnityEngine;

/// <summary>
/// The upgrades of the current tank: a TechnoInfo row for each technology. One upgrade is delivered at a time;
/// CheckDelivery moves a delivery whose time has passed to the delivered list, where it waits to be installed.
/// </summary>
public class TechnoWindow : AbstractScreen
{
    public Transform RowsParent;
    public TechnoInfo RowTemplate;
    public TechnoEquipedPopup EquipedPopup;

    private readonly List<TechnoInfo> rows = new List<TechnoInfo>();
    private float nextCheck;

    public static int GetShowedTechnology(Technology.Type type)
    {
        // The key is per tank and per technology type; -1 is returned when no level has been
        // stored.
        return SavePrefs.GetInt("TechnoShowed_" + StaticData.PlayerParams.TankID + "_" + type, -1, true);
    }

    public static void SetShowedTechnology(Technology.Type type, int level)
    {
        SavePrefs.SetInt("TechnoShowed_" + StaticData.PlayerParams.TankID + "_" + type, level, true);
    }

    /// <summary>True when a delivery arrived.</summary>
    public static bool CheckDelivery()
    {
        var delivery = StaticData.TechnologyDelivery;
        if (delivery == null) return false;
        // The delivery holds the technology in Key, the start time in ticks in Value and the tank
        // in SecondValue.
        int techId = delivery.Key, tankId = delivery.SecondValue;
        TankParams tank = TankParamsList.GetTank(tankId);
        int level = StaticData.Technologies[tankId][techId];
        // A level past the end of UpgradeTimes makes the delivery due at once.
        float time = level < tank.UpgradeTimes.Length ? tank.UpgradeTimes[level] : 0;
        // Elapsed seconds are measured on SynchronizedTime; for example, a delivery started 100 s
        // ago with a time of 120 s is not due yet.
        if ((SynchronizedTime.Time.Ticks - delivery.Value) / (double)System.TimeSpan.TicksPerSecond < time) return false;
        StaticData.TechnologyDelivery = null;
        StaticData.TechnologiesDelivered.Add(new ValuePair<int, int>(techId, tankId));
        // Saved at once, so the finished delivery survives a restart.
        StaticData.Save();
        return true;
    }

    public override void Init()
    {
        // The popup is set up before the base screen initializes.
        EquipedPopup.Init();
        base.Init();
    }

    public override void Show(object[] args = null)
    {
        CheckDelivery();
        RefreshListElements();
        base.Show(args);
    }

    public void RefreshListElements()
    {
        TankParams tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        var technologies = TechnologiesList.Instance.Technologies;
        // The template itself serves as the first row, so one fewer clone is needed.
        if (rows.Count == 0) rows.Add(RowTemplate);
        for (int i = 0; i < technologies.Length; i++)
        {
            if (i == rows.Count) rows.Add(Instantiate(RowTemplate, RowsParent));
            rows[i].gameObject.SetActive(true);
            rows[i].Show(technologies[i], tank, this);
        }
        // Rows left over from a longer list are hidden rather than destroyed.
        for (int i = technologies.Length; i < rows.Count; i++) rows[i].gameObject.SetActive(false);
    }

    public void Refresh(Technology.Type type)
    {
        TankParams tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        var technologies = TechnologiesList.Instance.Technologies;
        // Only rows that already exist are updated; this never creates rows.
        for (int i = 0; i < technologies.Length && i < rows.Count; i++)
            if (technologies[i].TechnoType == type) rows[i].Show(technologies[i], tank, this);
    }

    public TechnoInfo GetRow(Technology.Type type)
    {
        var technologies = TechnologiesList.Instance.Technologies;
        for (int i = 0; i < technologies.Length && i < rows.Count; i++)
            if (technologies[i].TechnoType == type) return rows[i];
        return null;
    }

    private void Update()
    {
        // Checks at most once a second of unscaled time, so it keeps running while the game is
        // paused.
        if (Time.unscaledTime < nextCheck) return;
        nextCheck = Time.unscaledTime + 1;
        // While a delivery is pending, the rows are rebuilt on every check, whether or not it has
        // just arrived.
        if (CheckDelivery()) RefreshListElements();
        else if (StaticData.TechnologyDelivery != null) RefreshListElements();
    }
}
