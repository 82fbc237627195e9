using UnityEngine;

/// <summary>
/// Респавн для командного дуэля
/// </summary>
public class TeamDuelRespController : DuelRespController
{
    /// <summary>
    /// Второй список точек спавна
    /// </summary>
    public RCC_AIWaypointsContainer RespPointsSecondTeam;

    //индикатор выбора команды
    static bool factionChoosed = false;

    //дружественная команда в первом списке
    bool friendIsFirst;

    /// <summary>
    /// Получить трансформ для спавна корабля определённой команды
    /// Если выбрана первая команда - вернет трансформ корабля из первого списка не-второй-команды,
    /// иначе во втором не-второй-команде
    /// </summary>
    public override Transform GetPoint(MapActiveObject target)
    {
        ChooseFaction();
        return ChoosePoint(target.faction == (friendIsFirst ? MapActiveObject.Faction.First : MapActiveObject.Faction.Second) ? RespPoints : RespPointsSecondTeam);
    }

    /// <summary>
    /// Выбирает команду один раз
    /// </summary>
    void ChooseFaction()
    {
        if (factionChoosed)
            return;

        friendIsFirst = Random.value > 0.5f;
        factionChoosed = true;
    }

    private void OnDestroy()
    {
        Clear();
        factionChoosed = false;
    }
}
