/*
 * Init copies its arguments into private fields. MapActiveObject and MoveDirection are
 * auto-properties with private setters, so they keep their default values unless this class sets
 * them.
 */
using UnityEngine;

public class TankDuelist2 : MonoBehaviour, ITankDuelist
{
    PlayerParams playerParams;
    int[] technologies;
    BotDifficultyParams difficultyParams;
    StaticNavigation navigation;

    public void Init(PlayerParams playerParams, int[] technologies, BotDifficultyParams difficulty, StaticNavigation navigation, bool isPlayerFromDatabase, DestroybleObject.Faction faction = DestroybleObject.Faction.None)
    {
        this.playerParams = playerParams;
        this.technologies = technologies;
        difficultyParams = difficulty;
        this.navigation = navigation;
    }

    public void ReInit()
    {
    }

    public void LockMind(string state, bool lockedShoot)
    {
    }
    public void UnLockMind()
    {
    }

    public MapActiveObject MapActiveObject { get; private set; }

    public Vector2 MoveDirection { get; private set; }
}
