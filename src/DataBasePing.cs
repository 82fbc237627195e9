/*
 * Polls the server every 10 seconds through DataBaseManager's command queue with a version query,
 * treating any readable reply as proof of being online. It records the time of the last successful
 * check in PlayerPrefs and flags a newer server version. It reports each result through OnCheck
 * and an Amplitude user property. One live instance drives the polling, and the static members
 * read its results.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dordevel;

using UnityEngine;

public class DataBasePing : MonoBehaviour
{
    public static Event<bool> OnCheck = new Event<bool>();

    /// <summary>
    /// Needs both an authorized game-center session and a successful last ping.
    /// </summary>
    public static bool IsOnline
    {
        get
        {
            return GameCenterManager.Autorized && isOnline;
        }
    }
    public static bool IsVerifiedUser
    {
        get
        {
            return CheckVerified();
        }
    }
    public static bool NewVersionAvaible
    {
        get
        {
            return newVersionAvaible;
        }
    }

    private const string commandText = "select GetVersion();";

    private static bool isOnline = false;
    private static bool newVersionAvaible = false;
    private static DataBasePing instance = null;

    private WaitForSeconds checkDelay;

    public static void GameCenterAutorized()
    {
        isOnline = GameCenterManager.Autorized;
        SetAmplitude();
    }

    /// <summary>
    /// Pings at once, outside the timer; it does nothing without a live instance or authorization.
    /// </summary>
    public static void ForceCheck()
    {
        if (instance == null || !GameCenterManager.Autorized)
        {
            return;
        }
        instance.SendCommand();
    }

    private void Awake()
    {
        instance = this;
        isOnline = GameCenterManager.Autorized;
        SetAmplitude();

        checkDelay = new WaitForSeconds(10f);
        StartCoroutine(CheckCoroutine());
    }
    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// The first ping goes out on start even when unauthorized. Later pings wait 10 seconds and are
    /// skipped while a match is running or the player is not authorized.
    /// </summary>
    private IEnumerator CheckCoroutine()
    {
        SendCommand();        
        while(true)
        {
            yield return checkDelay;
            if (GameCenterManager.Autorized && !GameController.isGame)
            {
                SendCommand();
            }
        }
    }


    private void SendCommand()
    {
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(commandText, HandleCheck, false, 2, "ping"));
    }

    private void HandleCheck(string[] columns, List<string[]> data)
    {
        // Starts pessimistic, so an empty reply or a parse error leaves the client offline.
        // newVersionAvaible is only ever raised here, never cleared.
        isOnline = false;
        if (columns != null && data != null && data.Count > 0)
        {
            int newVersion = 0;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].Length == 0 || string.IsNullOrEmpty(data[i][0])) continue;
                    var checkVersion = DataBaseManager.VersionToInt(data[i][0]);
                    if (newVersion < checkVersion)
                        newVersion = checkVersion;
                }
                var currentVersion = DataBaseManager.VersionToInt(Application.version);
                if (currentVersion < newVersion) newVersionAvaible = true;
                PlayerPrefs.SetString(SavePrefs.SHA1("LastVerificationDate"), SynchronizedTime.Time.Ticks.ToString());
                isOnline = true;
            }
            catch (Exception e)
            {
                Debug.Log("SQL Check Version error");
                Debug.Log(e);
            }
        }
        OnCheck.Invoke(IsOnline);
        SetAmplitude();
    }


    /// <summary>
    /// Being online counts as verified. Otherwise the last successful check, stored as ticks, must
    /// be less than one day old by synchronized time; a missing or unreadable value means
    /// unverified.
    /// </summary>
    private static bool CheckVerified()
    {
        if (IsOnline) return true;
        var key = SavePrefs.SHA1("LastVerificationDate");
        if (!PlayerPrefs.HasKey(key)) return false;
        DateTime time;
        try
        {
            time = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(key)));
        }
        catch (Exception)
        {
            return false;
        }
        return (SynchronizedTime.Time - time).TotalDays < 1;
    }

    private static void SetAmplitude()
    {
        Amplitude.Instance.setUserProperty("is_online", IsOnline);
    }
}
