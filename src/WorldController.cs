/*
 * Builds and starts a battle scene and publishes its objects through static fields that other code
 * reads. Awake freezes time, finds or creates the player tank, camera, GameController and FightUI,
 * and gathers trees, buildings, vehicles and duelists from their parent transforms. It then sets
 * up the duelists either for the tutorial or as generated opponents. StartLevel needs Awake's
 * lists: it initialises those objects, fills the target lists, initialises the bullet, explosion
 * and collectable controllers, and places the player and duelists. DuelistsInit and
 * SetDuelistsTanks pick the opponents, their tanks and their technology levels from the player's
 * level, tank and bot difficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using FightUI;
using System.Linq;

public class WorldController : MonoBehaviour
{
    public Transform TreeParent;
    public Transform BuildingsParent;
    public Transform VehiclesParent;
    public Transform CollectableItems;
    public Transform StartPosition;
    public Collider[] GroundColliders;
    public StaticNavigation StaticNavigation;
    public Transform[] PlayerTankAdditionals;

    [SerializeField]
    private Light worldLight;

    /// <summary>
    /// These static lists are replaced in Awake each time a world loads and are shared with the
    /// rest of the game.
    /// </summary>
    public static List<CollisionTree> CollisionTreeList = null;
    public static List<Building> BuildingsList = null;
    public static List<BuildingPart> BuildingsPartsList = null;
    public static List<Vehicle> VehiclesList = null;
    public static List<TankDuelist> TankDuelistList = null;
    public static List<MapActiveObject> TankDuelistMapActiveList = null;
    public static Light WorldLight = null;
    /// <summary>
    /// PlayerTargets holds what the player side attacks and EnemyTargets what the opposing side
    /// attacks; FillTargets rebuilds both.
    /// </summary>
    public static List<MapActiveObject> PlayerTargets = null;
    public static List<MapActiveObject> EnemyTargets = null;

    public static MapActiveObject PlayerMachine = null;
    public static Collider[] Ground;

    [HideInInspector]
    public BulletController BulletController = null;
    [HideInInspector]
    public ExplosionController ExplosionController = null;
    [HideInInspector]
    public CollectableItemsController CollectableItemsController = null;
    [HideInInspector]
    public static FightUI.FightUI FightUi;
    [HideInInspector]
    public MachineCameraPoint CameraTransform = null;
    [HideInInspector]
    public GameController GameController = null;

    public static List<Tree> TreeList = null;
    TutorialController _tutorial = null;

    private Mission _currentMission;

    static int matchCount = 0;

    private void Awake()
    {
        Resources.UnloadUnusedAssets();

        _currentMission = MissionData.Missions[StaticData.CurrentMission];
        // Game time is frozen here, and nothing in this class sets it back.
        Time.timeScale = 0;
        QualityWindow.QualityInit(false);

        // Camera init
        CameraTransform = FindObjectOfType<MachineCameraPoint>();

        _tutorial = FindObjectOfType<TutorialController>();
        if (_tutorial != null)
        {
            _tutorial.Init();
        }

        // Other statics init
        Ground = GroundColliders;

        WorldLight = worldLight;
        if (WorldLight == null)
        {
            WorldLight = FindObjectOfType<Light>();
        }

        // Uses the first TankController in the scene marked CurrentPlayer; if there is none, the
        // player's tank prefab is instantiated from the saved TankID.
        TankController[] find = FindObjectsOfType<TankController>();
        
        for (int i = 0; i < find.Length; i++)
        {
            if (find[i].Type == DestroybleObject.ObjectType.CurrentPlayer)
            {
                PlayerMachine = find[i];
                break;
            }
        }

        if (PlayerMachine == null)
        {
            PlayerMachine = Instantiate(TankParamsList.GetTank(StaticData.PlayerParams.TankID).Prefab).GetComponent<TankController>();
        }

        PlayerMachine.Name = StaticData.PlayerParams.Name;
        PlayerMachine.ClanName = StaticData.PlayerParams.ClanName;
        

        // Only a WorldAim camera point is kept; any other is destroyed and replaced by the
        // TankCamera prefab.
        if (CameraTransform != null && CameraTransform.Type != MachineCameraPoint.CameraType.WorldAim)
        {
            Destroy(CameraTransform.gameObject);
            CameraTransform = null;
        }

        if (CameraTransform == null)
        {
            CameraTransform = (Instantiate(Resources.Load("Prefab/Game/TankCamera")) as GameObject).GetComponent<MachineCameraPoint>();
        }

        StaticController.PlaceCamera(CameraTransform.CameraPosition, _currentMission.ColorCorrect);


        if (PlayerTankAdditionals != null)
        {
            // Extra objects are parented to the player tank with zero local position and rotation,
            // so they follow it.
            for (int i = 0; i < PlayerTankAdditionals.Length; i++)
            {
                PlayerTankAdditionals[i].parent = PlayerMachine.transform;
                PlayerTankAdditionals[i].localPosition = Vector3.zero;
                PlayerTankAdditionals[i].localEulerAngles = Vector3.zero;
            }
        }

        PlayerMachine.isTarget = true;

        GameController = FindObjectOfType<GameController>();
        if (GameController == null)
        {
            GameController = gameObject.AddComponent<GameController>();
        }

        GameController.Init(this);

        // Gunner UI init
        BulletController = StaticController.BulletController;
        ExplosionController = StaticController.ExplosionController;
        CollectableItemsController = StaticController.CollectableItemsController;

        FightUi = FindObjectOfType<FightUI.FightUI>();
        if (FightUi == null)
        {
            FightUi = (Instantiate(Resources.Load("Prefab/Game/FightUI"), null) as GameObject).GetComponentInChildren<FightUI.FightUI>();
        }

        // The true argument includes inactive children, so disabled objects are also listed and
        // later initialised in StartLevel.
        TreeList = TreeParent.GetComponentsInChildren<Tree>(true).ToList();
        CollisionTreeList = TreeParent.GetComponentsInChildren<CollisionTree>(true).ToList();
        BuildingsList = BuildingsParent.GetComponentsInChildren<Building>(true).ToList();
        BuildingsPartsList = BuildingsParent.GetComponentsInChildren<BuildingPart>(true).ToList();
        VehiclesList = VehiclesParent.GetComponentsInChildren<Vehicle>(true).ToList();
        TankDuelistList = VehiclesParent.GetComponentsInChildren<TankDuelist>(true).ToList();


        if (_tutorial != null && _tutorial.Active)
        {
            // Tutorial

            // Rename
            if(TankDuelistList.Count > 0)
            {
                // Splits the fake names into equal slices so each tutorial duelist draws from its
                // own slice and no two share an entry: 20 names and 4 duelists give a block of 5,
                // so duelist 1 picks from indices 5..9. Each duelist gets five zero technology
                // levels, default difficulty, no bot flag and faction None.
                int block = TankDuelistNames.Instant.FakePlayerParams.Length / TankDuelistList.Count;

                for (int i = 0; i < TankDuelistList.Count; i++)
                {
                    TankDuelistList[i].Init(TankDuelistNames.Instant.FakePlayerParams[Random.Range(block * i, block*(i+1))], new int[5], new BotDifficultyParams(), StaticNavigation, false, DestroybleObject.Faction.None);
                }
            }
        }
        else
        {
            matchCount++;

            DuelistsInit();
        }

        // Built in TankDuelistList order, so index i in both lists is the same duelist. In
        // Deathmatch every faction is set to None, which overrides the alternating factions from
        // DuelistsInit.
        TankDuelistMapActiveList = new List<MapActiveObject>();

        for (int i = 0; i < TankDuelistList.Count; i++)
        {
            TankDuelistMapActiveList.Add(TankDuelistList[i].MapActiveObject);

            if (_currentMission.Type == Mission.MissionType.Deathmatch)
            {
                TankDuelistMapActiveList[i].MyFaction = DestroybleObject.Faction.None;
            }
        }

        PlayerTargets = new List<MapActiveObject>();
        EnemyTargets = new List<MapActiveObject>();

        // Collectable drops start only if this object carries a WorldCollectableDrop.
        WorldCollectableDrop drop = GetComponent<WorldCollectableDrop>();

        if (drop != null)
        {
            drop.Init();
        }
    }

    /// <summary>
    /// Must run after Awake, because it reads the lists and controllers that Awake filled.
    /// </summary>
    public void StartLevel()
    {
        // Init other world object
        for (int i = 0; i < BuildingsList.Count; i++)
        {
            BuildingsList[i].Init();
        }

        for (int i = 0; i < VehiclesList.Count; i++)
        {
            VehiclesList[i].Init();
        }

        for (int i = 0; i < TreeList.Count; i++)
        {
            TreeList[i].Init();
        }

        for (int i = 0; i < CollisionTreeList.Count; i++)
        {
            CollisionTreeList[i].Init();
        }

        FillTargets();

        // Init controller
        ExplosionController.Init();
        BulletController.Init(ExplosionController);
        CollectableItemsController.Init(CollectableItems);
        FightUi.Init(this, CameraTransform.transform);

        //Init player position
        Transform startPosition = StartPosition;


        // startPosition refers to the StartPosition transform itself. Outside the polygon
        // tutorial, the respawn point's pose is therefore written into that scene object before
        // the tank is moved there.
        if (!PolygonTutorial.isActive)
        {
            DuelRespController duelRespController = GetComponent<DuelRespController>();
            Transform respPoint = duelRespController.GetPoint(PlayerMachine);
            startPosition.position = respPoint.position;
            startPosition.eulerAngles = respPoint.eulerAngles;
        }

        PlayerMachine.transform.position = startPosition.position;
        PlayerMachine.transform.eulerAngles = startPosition.eulerAngles;
        // At spawn the camera faces the same way as the tank.
        CameraTransform.transform.forward = PlayerMachine.transform.forward;

        if (TankDuelistList.Count > 0)
        {
            // Tutorial duelists are hidden; otherwise each one is placed through the
            // DuelRespController.
            if (_tutorial != null && _tutorial.Active)
            {
                for (int i = 0; i < TankDuelistMapActiveList.Count; i++)
                {
                    TankDuelistMapActiveList[i].Hide();
                }
            }
            else
            {
                DuelRespController duelRespController = GetComponent<DuelRespController>();

                for (int i = 0; i < TankDuelistMapActiveList.Count; i++)
                {
                    duelRespController.Resp(TankDuelistMapActiveList[i], 0, null);
                }
            }
        }

        if (_tutorial != null && _tutorial.Active)
        {
            _tutorial.StartTutorial();
        }
    }

    /// <summary>
    /// Rebuilds both target lists from scratch. The player tank is always an EnemyTargets entry.
    /// Enemy building parts and vehicles go to PlayerTargets and friendly ones to EnemyTargets.
    /// Duelists with faction None land in both lists.
    /// </summary>
    public void FillTargets()
    {
        PlayerTargets.Clear();
        EnemyTargets.Clear();

        EnemyTargets.Add(PlayerMachine);

        // Building parts are considered only when at least one Building exists.
        if (BuildingsList.Count > 0)
        {
            for (int i = 0; i < BuildingsPartsList.Count; i++)
            {
                if (BuildingsPartsList[i].faction == DestroybleObject.Faction.Enemy)
                {
                    PlayerTargets.Add(BuildingsPartsList[i]);
                }

                if (BuildingsPartsList[i].faction == DestroybleObject.Faction.Friend)
                {
                    EnemyTargets.Add(BuildingsPartsList[i]);
                }
            }
        }

        if (VehiclesList.Count > 0)
        {
            for (int i = 0; i < VehiclesList.Count; i++)
            {
                if (VehiclesList[i].faction == DestroybleObject.Faction.Enemy)
                {
                    PlayerTargets.Add(VehiclesList[i]);
                }

                if (VehiclesList[i].faction == DestroybleObject.Faction.Friend)
                {
                    EnemyTargets.Add(VehiclesList[i]);
                }
            }
        }

        if (TankDuelistList.Count > 0)
        {
            for (int i = 0; i < TankDuelistList.Count; i++)
            {
                if (TankDuelistList[i].MapActiveObject.faction != DestroybleObject.Faction.Friend)
                {
                    PlayerTargets.Add(TankDuelistList[i].MapActiveObject);
                }

                if (TankDuelistList[i].MapActiveObject.faction != DestroybleObject.Faction.Enemy)
                {
                    EnemyTargets.Add(TankDuelistList[i].MapActiveObject);
                }
            }
        }
    }

    void DuelistsInit()
    {
        // One opponent fewer than the mission's Value.
        int opponentsNumber = (int)MissionData.Missions[StaticData.CurrentMission].Value - 1;

        List<BotDifficultyParams> thisDifficulty = BotDifficulty.InitializeBotDifficulty(opponentsNumber);

        List<PlayerParams> fakePlayerParams = TankDuelistNames.Instant.FakePlayerParams.ToList();

        PlayerParams[] botParams = new PlayerParams[opponentsNumber];
        bool[] boBot = new bool[opponentsNumber];

        List<PlayerParams> botPlayerParams = new List<PlayerParams>();

        // Real bots from the database, excluding the player's own entry, are used first, each at
        // most once; when they run out, fake players are taken without repeats.
        for (int i = 0; i < DataBaseManager.BotsParams.Count; i++)
        {
            if (GameCenterManager.PlayerID == DataBaseManager.BotsParams[i].ID) continue;
            botPlayerParams.Add(DataBaseManager.BotsParams[i].PlayerParams);
        }

        for (int i = 0; i < opponentsNumber; i++)
        {
            if (botPlayerParams.Count > 0)
            {
                int botIndex = Random.Range(0, botPlayerParams.Count);

                botParams[i] = botPlayerParams[botIndex];
                botPlayerParams.RemoveAt(botIndex);
                boBot[i] = true;
            }
            else
            {
                int fakePlayerIndex = Random.Range(0, fakePlayerParams.Count);

                botParams[i] = fakePlayerParams[fakePlayerIndex];
                fakePlayerParams.RemoveAt(fakePlayerIndex);
                boBot[i] = false;

                // Fake players get a level in [max(1, level - 2), level): a player at level 5
                // yields 3 or 4, because the int Random.Range excludes its upper bound.
                int startLevel = StaticData.PlayerParams.Level - 2;

                if (startLevel < 1)
                {
                    startLevel = 1;
                }

                botParams[i].Level = Random.Range(startLevel, StaticData.PlayerParams.Level);
            }
        }

        int[][] tanks = SetDuelistsTanks(botParams, thisDifficulty);

        for (int i = 0; i < opponentsNumber; i++)
        {
            // When the scene has fewer duelists than opponents, a new one is created from the
            // bot's tank prefab; since i grows by one each step, at most one duelist is added per
            // step.
            if (i == TankDuelistList.Count)
            {
                TankDuelistList.Add(Instantiate(TankParamsList.Instant.TankParams[botParams[i].TankID].Prefab).AddComponent<TankDuelist>());
            }

            // Factions alternate by index: even indices are Enemy and odd indices are Friend.
            TankDuelistList[i].Init(botParams[i], tanks[i], thisDifficulty[i], StaticNavigation, boBot[i], i % 2 == 0 ? DestroybleObject.Faction.Enemy : DestroybleObject.Faction.Friend);
        }
    }

    int[][] SetDuelistsTanks(PlayerParams[] players, List<BotDifficultyParams> difficulty)
    {
        if (players.Length < 1)
        {
            return new int[0][];
        }

        int[][] tanksSkils = new int[players.Length][];
        float battleCoef = BotDifficulty.GetBattleCoef();
        TankParams playerTank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);

        for (int j = 0; j < players.Length; j++)
        {
            // The difficulty strength, floored at zero, is a budget split between the tank and its
            // technologies.
            int strenght = (int)difficulty[j].Strenght;
            if (strenght < 0) strenght = 0;

            //выбор подходящих по силе танков
            List<TankParams> thisList = null;

            // Alpha bots take the class of the tank matching their strength, capped at 3. They
            // keep every tank of that class whose maximum strength reaches the budget, but the
            // last remaining tank is never removed.
            if (difficulty[j].Alpha)
            {
                int classTank = TankParamsList.GetTankByStrenght(strenght).Class;

                if (classTank > 3)
                {
                    classTank = 3;
                }

                thisList = TankParamsList.Instant.TankParams.Where(x => x.Class == classTank).ToList();

                for (int k = 0; k < thisList.Count; k++)
                {
                    if (thisList.Count > 1 && TankParamsList.GetMaxTankStrenght(thisList[k].ID) < strenght)
                    {
                        thisList.RemoveAt(k);
                        k--;
                    }
                }
            }
            else
            {
                // Otherwise the range runs from the weakest tank in the main tank's class up to
                // the higher of the player's tank strength and the budget. That upper bound is
                // shifted by (battleCoef - 0.5) * 25 and kept at least 5 above the minimum:
                // battleCoef 0.7 adds 5 and 0.3 subtracts 5.
                TankParams mainTank = playerTank.Strenght < strenght ? playerTank : TankParamsList.GetTankByStrenght(strenght);

                float minStrenght = mainTank.Strenght;

                for (int i = 0; i < TankParamsList.Instant.TankParams.Length; i++)
                {

                    if (TankParamsList.Instant.TankParams[i].Class == mainTank.Class && TankParamsList.Instant.TankParams[i].Strenght < minStrenght)
                    {
                        minStrenght = TankParamsList.Instant.TankParams[i].Strenght;
                    }
                }

                float maxStrenght = playerTank.Strenght < strenght ? strenght : playerTank.Strenght;
                maxStrenght += (battleCoef - 0.5f) * 25f;

                if (maxStrenght < minStrenght + 5)
                {
                    maxStrenght = minStrenght + 5;
                }

                thisList = TankParamsList.GetTanksByStrenght(minStrenght, maxStrenght);
            }

            //выбор конкретного танка
            TankParams thisTank = thisList[Random.Range(0, thisList.Count)];
            players[j].TankID = thisTank.ID;

            // The budget left after the tank's own strength sets the technology levels.
            strenght -= (int)thisTank.Strenght;

            //выбор конкретных технологий
            int[] tempList = new int[TechnologiesList.Instance.Technologies.Length];
            // The base level is the leftover budget divided by 5; each technology varies by -1, 0
            // or +1 and is clamped to the class's level count. A leftover of 15 gives a base of 3,
            // so levels fall in 2..4. Integer division truncates toward zero, so a leftover of -7
            // gives -1 and every level ends at 0.
            int tempStrenght = strenght / 5;

            for (int i = 0; i < tempList.Length; i++)
            {
                tempList[i] = tempStrenght + Random.Range(-1, 2);
                if (tempList[i] < 0) tempList[i] = 0;
                if (tempList[i] >= TechnologiesList.Instance.Technologies[i].TankClass[thisTank.Class].Levels.Length)
                    tempList[i] = TechnologiesList.Instance.Technologies[i].TankClass[thisTank.Class].Levels.Length - 1;
            }

            tanksSkils[j] = tempList;

        }

        return tanksSkils;
    }

    private void OnDestroy()
    {
        // Hide
        StaticController.Hide();
    }

    /// <summary>
    /// Compares by reference against the Ground array set in Awake, scanning it linearly.
    /// </summary>
    public static bool IsGroundCollider(Collider collider)
    {
        for (int i = 0; i < Ground.Length; i++)
        {
            if(Ground[i] == collider)
            {
                return true;
            }
        }

        return false;
    }
}
