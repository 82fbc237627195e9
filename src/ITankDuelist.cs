/*
 * The members a bot's driver offers: its map object, its move direction, setup, and locking or
 * unlocking its mind.
 */
using UnityEngine;

/// <summary>A bot's driver.</summary>
public interface ITankDuelist
{
    MapActiveObject MapActiveObject { get; }
    Vector2 MoveDirection { get; }
    /// <summary>
    /// The faction defaults to None when it is not given.
    /// </summary>
    void Init(PlayerParams playerParams, int[] technologies, BotDifficultyParams difficulty, StaticNavigation navigation, bool isPlayerFromDatabase, DestroybleObject.Faction faction = DestroybleObject.Faction.None);
    void ReInit();
    void LockMind(string state, bool lockedShoot);
    void UnLockMind();
}
