// The map scenes of the start program: built in code with the objects and fields a Unity scene would
// hold, in the order a map needs them (GameManager first, so its Start runs before the others', but
// for the upgrade shop, whose own Start must come before it).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathFinder2D.Unity.Components;

namespace Host
{
    /// <summary>
    /// Builds each map by creating GameObjects and components in code. It then fills their fields
    /// with the values a saved scene would carry. BuildFreeAllIce, BuildFreeAllDesert and BuildDota
    /// each reach buildCommon first and then add their own content under new root objects. Every
    /// root is collected in a list, and the list is handed to Make.Serialize one root at a time at
    /// the very end, in the order the roots were added.
    /// </summary>
    public static class MapScenes
    {
        #region Layouts
        /// <summary>
        /// A block of wall: centre x, z and size x, z on the ground.
        /// </summary>
        private struct Block
        {
            /// <summary>
            /// Used twice by wall: as the GameObject's name and as the art name passed to
            /// Make.Sprite, so each block name must match a sprite.
            /// </summary>
            public string Name;
            /// <summary>
            /// Centre of the block on the ground; wall places the object at (X, 0, Z).
            /// </summary>
            public float X;
            public float Z;
            /// <summary>
            /// W and D become the BoxCollider's x and z size; the height is fixed at 2 by wall, not
            /// stored here.
            /// </summary>
            public float W;
            public float D;

            public Block(string name, float x, float z, float w, float d)
            {
                Name = name;
                X = x;
                Z = z;
                W = w;
                D = d;
            }
        }

        /// <summary>
        /// Half the width of the walled play field; the floor grid covers -27 to 27.
        /// </summary>
        private const float FieldHalf = 20.0f;

        /// <summary>
        /// Half the width of the Dota field, a little larger to hold the two bases.
        /// </summary>
        private const float DotaHalf = 22.0f;

        /// <summary>
        /// Six free-for-all spawn points, made in this order as SpawnPoint1 to SpawnPoint6, each
        /// with radius 1.5 and TeamID -1.
        /// </summary>
        private static readonly Vector3[] freeAllSpawns =
        {
            new Vector3(-15.0f, 0.0f, -15.0f), new Vector3(15.0f, 0.0f, -15.0f), new Vector3(-15.0f, 0.0f, 15.0f),
            new Vector3(15.0f, 0.0f, 15.0f), new Vector3(0.0f, 0.0f, -16.0f), new Vector3(0.0f, 0.0f, 16.0f)
        };

        /// <summary>
        /// Ten patrol points; buildFreeAll gives point i the group i % 4, so groups 0 to 3 repeat,
        /// e.g. index 9 (17, 0, 0) lands in group 1.
        /// </summary>
        private static readonly Vector3[] freeAllWaypoints =
        {
            new Vector3(-12.0f, 0.0f, -4.0f), new Vector3(-12.0f, 0.0f, 12.0f), new Vector3(0.0f, 0.0f, 5.0f),
            new Vector3(12.0f, 0.0f, -12.0f), new Vector3(12.0f, 0.0f, 4.0f), new Vector3(-4.0f, 0.0f, -14.0f),
            new Vector3(4.0f, 0.0f, 14.0f), new Vector3(0.0f, 0.0f, -5.0f), new Vector3(-17.0f, 0.0f, 0.0f),
            new Vector3(17.0f, 0.0f, 0.0f)
        };
        #endregion

        #region Scenes
        /// <summary>
        /// Ice layout: four 5 by 1 wall bars set diagonally around the centre and a 2 by 2 rock in
        /// the middle; everything else comes from buildFreeAll.
        /// </summary>
        public static void BuildFreeAllIce()
        {
            Block[] blocks =
            {
                new Block("IceWall_SW", -8.0f, -8.0f, 5.0f, 1.0f), new Block("IceWall_NE", 8.0f, 8.0f, 5.0f, 1.0f),
                new Block("IceWall_NW", -8.0f, 8.0f, 1.0f, 5.0f), new Block("IceWall_SE", 8.0f, -8.0f, 1.0f, 5.0f),
                new Block("IceRock", 0.0f, 0.0f, 2.0f, 2.0f)
            };
            // The crate goes in separately from the other blocks because buildFreeAll adds a
            // Destructible to it alone.
            buildFreeAll(blocks, new Block("Crate", 6.0f, 0.0f, 1.0f, 1.0f));
        }

        /// <summary>
        /// Desert layout: four 6-long dunes, one on each side of the centre at distance 10, plus
        /// two 1 by 1 cacti on the diagonal.
        /// </summary>
        public static void BuildFreeAllDesert()
        {
            Block[] blocks =
            {
                new Block("Dune_W", -10.0f, 0.0f, 1.0f, 6.0f), new Block("Dune_E", 10.0f, 0.0f, 1.0f, 6.0f),
                new Block("Dune_N", 0.0f, 10.0f, 6.0f, 1.0f), new Block("Dune_S", 0.0f, -10.0f, 6.0f, 1.0f),
                new Block("Cactus_SW", -5.0f, -5.0f, 1.0f, 1.0f), new Block("Cactus_NE", 5.0f, 5.0f, 1.0f, 1.0f)
            };
            buildFreeAll(blocks, new Block("Crate", -6.0f, 3.0f, 1.0f, 1.0f));
        }

        /// <summary>
        /// Public entry for the Dota map; all of the work happens in buildDota.
        /// </summary>
        public static void BuildDota()
        {
            buildDota();
        }
        #endregion

        #region Every map
        /// <summary>
        /// What every map begins with, in this order: the game manager with its mode and the cheat
        /// keys, the level loader, the HUD, navigation, the camera and the walls' border. The
        /// upgrade shop's object is made first, so that its Start (which hooks the offer buttons
        /// and hides the shop) runs before GameManager's Start hides the HUD, as the shop's Start
        /// expects.
        /// </summary>
        private static T buildCommon<T>(Prefabs p, List<GameObject> roots, bool dota, float half, out GameObject walls) where T : GameMode
        {
            // The shop object is not added to roots; buildUpgradeRegion later moves it under
            // GameHUD, so it goes out as part of that root.
            GameObject upgrades = Make.Root("UpgradeRegion", Vector3.zero);
            // GameManager is the first root in the list and is serialized first.
            GameObject manager = Make.Root("GameManager", Vector3.zero);
            roots.Add(manager);
            manager.AddComponent<GameManager>();
            // The mode component is returned typed, so the caller can set its map-specific fields
            // before serialization.
            T mode = manager.AddComponent<T>();
            manager.AddComponent<CheatManager>();

            // Each part builder returns its root, and the list order here is the order
            // Make.Serialize sees.
            roots.Add(buildLevelLoader(p));
            roots.Add(buildHud(p, dota, upgrades));
            roots.Add(buildNavigation());
            roots.Add(buildCamera());

            // Walls is handed back through out, so the caller can add the map's own blocks under
            // the same root as the border.
            walls = Make.Root("Walls", Vector3.zero);
            roots.Add(walls);
            buildBorder(walls, half);
            return mode;
        }
        #endregion

        #region Free for all
        /// <summary>
        /// A free-for-all map: walls (the border, the map's blocks and a crate), six spawn points,
        /// waypoints, pickups, a coin burst and a supply drop.
        /// </summary>
        private static void buildFreeAll(Block[] blocks, Block crateBlock)
        {
            // Each map builds its own Prefabs set; the HUD, towers and pickups below all draw from
            // this one instance.
            Prefabs p = Prefabs.Build();
            List<GameObject> roots = new List<GameObject>();

            GameObject walls;
            // FieldHalf 20 puts the border walls' inner faces at ±20.
            GameMode_FreeAll mode = buildCommon<GameMode_FreeAll>(p, roots, false, FieldHalf, out walls);
            // Free-for-all has no teams; the player is team 0, and spawn points use -1 as no team.
            mode.bTeamGame = false;
            mode.PlayerTeam = 0;
            mode.bShouldDropHealth = true;
            mode.MaxEnemiesNums = 31;
            mode.InitialEnemiesNums = 4;
            mode.RegenerationTime = 5.0f;
            // Blocks go under the walls root after the four border walls that buildCommon already
            // made there.
            foreach (Block b in blocks)
            {
                wall(walls, b);
            }
            // A crate that stands in the way; nothing breaks it.
            GameObject crate = wall(walls, crateBlock);
            crate.AddComponent<Destructible>();

            GameObject spawns = Make.Root("SpawnPoints", Vector3.zero);
            roots.Add(spawns);
            // Each spawn point is a child of one SpawnPoints root, placed at its array position.
            for (int i = 0; i < freeAllSpawns.Length; i++)
            {
                GameObject sp = Make.Child(spawns, "SpawnPoint" + (i + 1), freeAllSpawns[i]);
                SpawnPoint point = sp.AddComponent<SpawnPoint>();
                point.Radius = 1.5f;
                point.TeamID = -1;
            }

            GameObject waypoints = Make.Root("Waypoints", Vector3.zero);
            roots.Add(waypoints);
            for (int i = 0; i < freeAllWaypoints.Length; i++)
            {
                // The group cycles 0, 1, 2, 3 over the ten points, so groups 0 and 1 get three
                // points and groups 2 and 3 get two.
                Make.Child(waypoints, "Waypos" + (i + 1), freeAllWaypoints[i]).AddComponent<Waypos>().CurrGroups = i % 4;
            }

            GameObject pickups = Make.Root("Pickups", Vector3.zero);
            roots.Add(pickups);
            // Pickups are prefab copies under one root, set out roughly point-symmetric about the
            // centre: health at (±5, ∓5), ammo at (∓15, ∓5 / 5).
            place(pickups, p.HealthPack, "HealthPack1", new Vector3(-5.0f, 0.0f, 5.0f));
            place(pickups, p.HealthPack, "HealthPack2", new Vector3(5.0f, 0.0f, -5.0f));
            place(pickups, p.BigHealthPack, "BigHealthPack", new Vector3(0.0f, 0.0f, 13.0f));
            place(pickups, p.AmmoBox, "AmmoBox1", new Vector3(-15.0f, 0.0f, -5.0f));
            place(pickups, p.AmmoBox, "AmmoBox2", new Vector3(15.0f, 0.0f, 5.0f));
            place(pickups, p.WeaponCrate, "WeaponCrate", new Vector3(0.0f, 0.0f, -13.0f));

            // Coins burst out of the middle of the map at the first physics step.
            GameObject bloom = Make.Root("CoinBurst", new Vector3(0.0f, 0.0f, 3.0f));
            roots.Add(bloom);
            BloomMoney coins = bloom.AddComponent<BloomMoney>();
            // The coin prefab comes from the same Prefabs set as the pickups.
            coins.goMoney = p.Coin;
            coins.isOn = true;

            // The drop starts 3 units up at (-14, 14) and lands at (-10, 0, 10); the returned root
            // is the landing target.
            roots.Add(buildSupplyDrop(new Vector3(-14.0f, 3.0f, 14.0f), new Vector3(-10.0f, 0.0f, 10.0f)));

            // Pawns get an empty container root, passed to the mode through AllPawnContainer.
            GameObject pawnContainer = Make.Root("Pawns", Vector3.zero);
            roots.Add(pawnContainer);
            mode.AllPawnContainer = pawnContainer;

            // Serialization runs after every field of every root is set. A field assigned after
            // this loop would not appear in what was serialized.
            foreach (GameObject root in roots)
            {
                Make.Serialize(root);
            }
        }
        #endregion

        #region Dota
        /// <summary>
        /// The lanes, west to east: the battle-front routes from the blue base (south, team 0) to
        /// the red base (north, team 1). Route i has EdgeID i, the battle-front ID of its spawners.
        /// </summary>
        private static readonly Vector3[][] dotaLanes =
        {
            new Vector3[] { new Vector3(-10.0f, 0.0f, -19.0f), new Vector3(-17.0f, 0.0f, -12.0f), new Vector3(-17.0f, 0.0f, 0.0f), new Vector3(-17.0f, 0.0f, 12.0f), new Vector3(-10.0f, 0.0f, 19.0f) },
            new Vector3[] { new Vector3(0.0f, 0.0f, -13.0f), new Vector3(0.0f, 0.0f, -6.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 6.0f), new Vector3(0.0f, 0.0f, 13.0f) },
            new Vector3[] { new Vector3(10.0f, 0.0f, -19.0f), new Vector3(17.0f, 0.0f, -12.0f), new Vector3(17.0f, 0.0f, 0.0f), new Vector3(17.0f, 0.0f, 12.0f), new Vector3(10.0f, 0.0f, 19.0f) }
        };

        /// <summary>
        /// Index-matched with dotaLanes and with the tower positions in buildTeamTowers; index 0 is
        /// West, 1 Mid, 2 East.
        /// </summary>
        private static readonly string[] laneNames = { "West", "Mid", "East" };

        /// <summary>
        /// Eight Dota patrol points, grouped as i % 4 like the free-for-all ones, e.g. index 5 (12,
        /// 0, -15) gets group 1.
        /// </summary>
        private static readonly Vector3[] dotaWaypoints =
        {
            new Vector3(-12.0f, 0.0f, -15.0f), new Vector3(-13.0f, 0.0f, 0.0f), new Vector3(-12.0f, 0.0f, 15.0f),
            new Vector3(-4.0f, 0.0f, -4.0f), new Vector3(4.0f, 0.0f, 4.0f), new Vector3(12.0f, 0.0f, -15.0f),
            new Vector3(13.0f, 0.0f, 0.0f), new Vector3(12.0f, 0.0f, 15.0f)
        };

        /// <summary>
        /// Builds the Dota map: two team bases at the south and north ends, three lanes joining
        /// them, towers and lane spawners for each team, and a jungle with field and boss spawners
        /// between the lanes.
        /// </summary>
        private static void buildDota()
        {
            Prefabs p = Prefabs.Build();
            List<GameObject> roots = new List<GameObject>();

            GameObject walls;
            // DotaHalf 22 places the border at ±22.5 with walls 46 long, leaving room for the
            // bases at z = ±20.
            GameMode_Dota mode = buildCommon<GameMode_Dota>(p, roots, true, DotaHalf, out walls);
            mode.bTeamGame = true;
            mode.PlayerTeam = 0;
            // Blue is PlayerTeam 0 and red is RedTeam 1; spawn points, towers and spawners below
            // take their team IDs from these two fields.
            mode.RedTeam = 1;
            mode.TeamInitNums = 5;
            mode.TeamMaxNums = 10;
            mode.bShouldDropHealth = true;
            mode.RegenerationTime = 5.0f;
            // Four jungle blocks, set in pairs mirrored through the centre.
            wall(walls, new Block("Jungle_SW", -8.0f, -7.0f, 2.0f, 4.0f));
            wall(walls, new Block("Jungle_NE", 8.0f, 7.0f, 2.0f, 4.0f));
            wall(walls, new Block("Jungle_NW", -8.0f, 8.0f, 4.0f, 1.0f));
            wall(walls, new Block("Jungle_SE", 8.0f, -8.0f, 4.0f, 1.0f));

            // Each team's spawn point, in its base.
            GameObject spawns = Make.Root("SpawnPoints", Vector3.zero);
            roots.Add(spawns);
            // Blue spawns at z -20 in the south base and red at z 20 in the north; both lie inside
            // the ±22.5 border.
            SpawnPoint blue = Make.Child(spawns, "SpawnBlue", new Vector3(-4.0f, 0.0f, -20.0f)).AddComponent<SpawnPoint>();
            blue.Radius = 1.5f;
            blue.TeamID = mode.PlayerTeam;
            SpawnPoint red = Make.Child(spawns, "SpawnRed", new Vector3(4.0f, 0.0f, 20.0f)).AddComponent<SpawnPoint>();
            red.Radius = 1.5f;
            red.TeamID = mode.RedTeam;

            GameObject waypoints = Make.Root("Waypoints", Vector3.zero);
            roots.Add(waypoints);
            for (int i = 0; i < dotaWaypoints.Length; i++)
            {
                Make.Child(waypoints, "Waypos" + (i + 1), dotaWaypoints[i]).AddComponent<Waypos>().CurrGroups = i % 4;
            }

            // The battle-front routes, nodes in order from the blue base to the red one.
            GameObject routes = Make.Root("NavigationRoutes", Vector3.zero);
            roots.Add(routes);
            for (int lane = 0; lane < dotaLanes.Length; lane++)
            {
                // The route object sits at its lane's first node, the blue end.
                GameObject go = Make.Child(routes, "Route" + laneNames[lane], dotaLanes[lane][0]);
                NavigationRoute route = go.AddComponent<NavigationRoute>();
                route.EdgeID = lane;
                route.AllWaypos = new List<NavigationNode>();
                route.AllReversed = new List<NavigationNode>();
                // Nodes are chained forward only: each node's Next is set when the following node
                // is made, and the last node's Next is never assigned here.
                NavigationNode prev = null;
                for (int n = 0; n < dotaLanes[lane].Length; n++)
                {
                    // The node is made without a position and then moved to the lane point in
                    // world space.
                    GameObject nodeGO = Make.Child(go, "Node" + (n + 1));
                    nodeGO.transform.position = dotaLanes[lane][n];
                    NavigationNode node = nodeGO.AddComponent<NavigationNode>();
                    node.Parent = route;
                    // GroupID equals the lane index, the same number as the route's EdgeID.
                    node.GroupID = lane;
                    if (null != prev)
                    {
                        prev.Next = node;
                    }
                    prev = node;
                    route.AllWaypos.Add(node);
                }
                // AllReversed holds the same node objects as AllWaypos in the opposite order, e.g.
                // Node5, Node4 … Node1, for walking from the red end.
                for (int n = route.AllWaypos.Count - 1; n >= 0; n--)
                {
                    route.AllReversed.Add(route.AllWaypos[n]);
                }
            }

            // Towers: one per lane and team, and a primary one in each base that stays
            // invincible until one of its team's lane towers falls.
            GameObject towers = Make.Root("Towers", Vector3.zero);
            roots.Add(towers);
            // Red towers mirror blue ones through the centre: the flank towers at (±15, ∓8) and
            // the mid towers at (2, -9) and (-2, 9).
            Vector3[] blueTowers = { new Vector3(-15.0f, 0.0f, -8.0f), new Vector3(2.0f, 0.0f, -9.0f), new Vector3(15.0f, 0.0f, -8.0f) };
            Vector3[] redTowers = { new Vector3(-15.0f, 0.0f, 8.0f), new Vector3(-2.0f, 0.0f, 9.0f), new Vector3(15.0f, 0.0f, 8.0f) };
            // Primary towers sit on the centre line, at z -17 in the blue base and 17 in the red
            // one.
            buildTeamTowers(p, towers, "Blue", mode.PlayerTeam, blueTowers, new Vector3(0.0f, 0.0f, -17.0f));
            buildTeamTowers(p, towers, "Red", mode.RedTeam, redTowers, new Vector3(0.0f, 0.0f, 17.0f));

            // Lane spawners: each team sends foot soldiers along each lane, blue along the
            // route's nodes, red along them reversed.
            GameObject spawners = Make.Root("Spawners", Vector3.zero);
            roots.Add(spawners);
            // Each lane gets two spawners, so six in total: blue at the lane's first node walking
            // forward, red at its last node walking reversed.
            for (int lane = 0; lane < dotaLanes.Length; lane++)
            {
                Vector3[] nodes = dotaLanes[lane];
                spawner(spawners, "Spawner" + laneNames[lane] + "Blue", nodes[0], lane, false, mode.PlayerTeam);
                spawner(spawners, "Spawner" + laneNames[lane] + "Red", nodes[nodes.Length - 1], lane, true, mode.RedTeam);
            }
            // Field monsters of neither team roam the jungle.
            spawner(spawners, "SpawnerField", new Vector3(9.0f, 0.0f, 0.0f), -1, false, 2);

            // The boss spawner is a child of the Spawners root, not a root of its own, so it is
            // serialized with that root.
            GameObject bossGO = Make.Child(spawners, "SpawnerBoss", new Vector3(-9.0f, 0.0f, 0.0f));
            AISpawner_Boss boss = bossGO.AddComponent<AISpawner_Boss>();
            // A single monster ID and limitSpawn 1, set apart from the lane spawners' IDs 0 to 2
            // and limit 2.
            boss.monsterList = new int[] { 3 };
            boss.spawnTimer = 15.0f;
            boss.limitSpawn = 1;
            boss.areaRadius = 1.5f;
            boss.ShowArea = false;
            boss.areaColor = Color.red;
            // Team 2 is shared with the field spawner.
            boss.IDTeam = 2;

            // Each base gets one health pack near its spawn, and the big pack, ammo and weapon
            // crate go in the jungle.
            GameObject pickups = Make.Root("Pickups", Vector3.zero);
            roots.Add(pickups);
            place(pickups, p.HealthPack, "HealthPackBlue", new Vector3(-6.0f, 0.0f, -17.0f));
            place(pickups, p.HealthPack, "HealthPackRed", new Vector3(6.0f, 0.0f, 17.0f));
            place(pickups, p.BigHealthPack, "BigHealthPack", new Vector3(-4.0f, 0.0f, 2.0f));
            place(pickups, p.AmmoBox, "AmmoBoxWest", new Vector3(-12.0f, 0.0f, -3.0f));
            place(pickups, p.AmmoBox, "AmmoBoxEast", new Vector3(12.0f, 0.0f, 3.0f));
            place(pickups, p.WeaponCrate, "WeaponCrate", new Vector3(4.0f, 0.0f, -2.0f));

            GameObject pawnContainer = Make.Root("Pawns", Vector3.zero);
            roots.Add(pawnContainer);
            mode.AllPawnContainer = pawnContainer;

            // Serialized last, as in buildFreeAll; the Dota mode's fields are all set by this
            // point.
            foreach (GameObject root in roots)
            {
                Make.Serialize(root);
            }
        }

        /// <summary>
        /// Makes one lane tower for each lanePos entry, naming it by team and laneNames[lane], then
        /// the team's primary. It hands the primary the list of lane towers as PrevTowers, which
        /// links the primary to its lane towers.
        /// </summary>
        private static void buildTeamTowers(Prefabs p, GameObject parent, string team, int teamID, Vector3[] lanePos, Vector3 primaryPos)
        {
            List<AITower> laneTowers = new List<AITower>();
            for (int lane = 0; lane < lanePos.Length; lane++)
            {
                AITower t = tower(p, parent, "Tower" + team + laneNames[lane], lanePos[lane], teamID, lane, false);
                laneTowers.Add(t);
            }
            // The primary takes battle front 1, the Mid index in laneNames, and 500 instead of 300
            // as the third argument to p.Tower.
            AITower primary = tower(p, parent, "Tower" + team + "Primary", primaryPos, teamID, 1, true);
            primary.PrevTowers = laneTowers;
        }

        /// <summary>
        /// A tower of a team: its ATargetable body, gun, radar and health bar (see
        /// Prefabs.Tower); PrevTowers stays empty unless set after.
        /// </summary>
        private static AITower tower(Prefabs p, GameObject parent, string name, Vector3 pos, int teamID, int lane, bool primary)
        {
            // The tower's object is placed at pos under the Towers root, and its ATargetable is
            // added before p.Tower gets it.
            GameObject go = Make.Child(parent, name, pos);
            ATargetable body = go.AddComponent<ATargetable>();
            p.Tower(go, body, primary ? 500 : 300, 6.0f);
            // Relies on p.Tower having added an AITower to go; Unity's GetComponent returns null
            // otherwise, and the next assignment would then throw.
            AITower t = go.GetComponent<AITower>();
            t.TeamIndex = teamID;
            t.IDBattleFront = lane;
            // These two fields are set by name through Make.Set instead of by plain assignment.
            Make.Set(t, "isPrimer", primary);
            Make.Set(t, "NeedResetAiming", true);
            return t;
        }

        /// <summary>
        /// A monster spawner: lane foot soldiers (battle front lane, walking the route in order or
        /// reversed) or, with lane -1, field monsters.
        /// </summary>
        private static AISpawner spawner(GameObject parent, string name, Vector3 pos, int lane, bool reversed, int team)
        {
            // Every spawner made here shares the same monster list, timer, limit and radius; only
            // its position, reversal, battle front and team differ.
            AISpawner s = Make.Child(parent, name, pos).AddComponent<AISpawner>();
            s.monsterList = new int[] { 0, 1, 2 };
            s.spawnTimer = 8.0f;
            s.limitSpawn = 2;
            s.areaRadius = 1.0f;
            s.ShowArea = false;
            s.areaColor = Color.yellow;
            // Blue lane spawners pass false and red ones pass true, so red soldiers follow the
            // route's reversed list.
            s.IDReversed = reversed;
            s.spawnRD1 = 3;
            s.spawnRD2 = 10;
            // For lane spawners this is the lane index, matching the route's EdgeID; the field
            // spawner passes -1.
            s.IDBattleFront = lane;
            s.IDTeam = team;
            return s;
        }
        #endregion

        #region Parts
        /// <summary>
        /// LevelLoader, whose Awake copies the SpawnPool prefab (factories and managers) into the
        /// map.
        /// </summary>
        private static GameObject buildLevelLoader(Prefabs p)
        {
            // LevelLoader's spawnPoolPrefab field is set by name through Make.Set to the shared
            // SpawnPool prefab.
            GameObject go = Make.Root("LevelLoader", Vector3.zero);
            LevelLoader loader = go.AddComponent<LevelLoader>();
            Make.Set(loader, "spawnPoolPrefab", p.SpawnPool);
            return go;
        }

        private static GameObject buildNavigation()
        {
            // The nav floor spans -27 to 27 on both axes (origin -27, size 54). That covers the
            // Dota border's outer faces at ±23 with 4 units to spare.
            GameObject go = Make.Root("NavigationManager", Vector3.zero);
            FloorComponent floor = go.AddComponent<FloorComponent>();
            floor.OriginX = -27.0f;
            floor.OriginZ = -27.0f;
            floor.SizeX = 54.0f;
            floor.SizeZ = 54.0f;
            // The mask pairs with wall, which puts each block on MapLayers.Wall, so the floor can
            // detect the blocks.
            floor.WallLayers = MapLayers.WallMask;
            go.AddComponent<NavigationManager>().FloorObject = floor;
            return go;
        }

        /// <summary>
        /// The top-down camera: follows the player while a round runs, grey while it does not.
        /// </summary>
        private static GameObject buildCamera()
        {
            // The camera sits 20 units above the centre; Euler (90, 0, 0) turns its forward axis
            // from +z to straight down, with +z at the top of the screen.
            GameObject go = Make.Root("MainCamera", new Vector3(0.0f, 20.0f, 0.0f));
            // The MainCamera tag is what Unity's Camera.main looks up.
            go.tag = "MainCamera";
            go.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            go.AddComponent<Camera>();
            SmoothFollow2D follow = go.AddComponent<SmoothFollow2D>();
            // smoothTime is set by name through Make.Set instead of by direct assignment.
            Make.Set(follow, "smoothTime", 0.3f);
            // The grayscale effect starts disabled.
            go.AddComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = false;
            return go;
        }

        /// <summary>
        /// A wall block: solid, on the wall layer, world geometry that stops shots.
        /// </summary>
        private static GameObject wall(GameObject parent, Block b)
        {
            // The block sits at ground height 0; the default-centred 2-high collider spans y -1 to
            // 1.
            GameObject go = Make.Child(parent, b.Name, new Vector3(b.X, 0.0f, b.Z));
            go.layer = MapLayers.Wall;
            // The collider takes the block's W and D, e.g. a 5 by 1 ice bar becomes a 5 × 2 × 1
            // box.
            BoxCollider col = go.AddComponent<BoxCollider>();
            col.size = new Vector3(b.W, 2.0f, b.D);
            Obstacle ob = go.AddComponent<Obstacle>();
            ob.IsWorldGeometry = true;
            ob.IsProjectileTarget = true;
            // bCanBeDamaged false leaves walls undamageable.
            ob.bCanBeDamaged = false;
            // The visible art is a child named Sprite, looked up by the block's name.
            Make.Sprite(Make.Child(go, "Sprite"), b.Name);
            return go;
        }

        /// <summary>
        /// The four walls around a square field of half width half.
        /// </summary>
        private static void buildBorder(GameObject walls, float half)
        {
            // Worked for half 20: len 42 and at 20.5, so each 1-thick wall spans 20 to 21 with its
            // inner face on the field edge. The 42 length runs from -21 to 21 and closes the
            // corners.
            float len = half * 2.0f + 2.0f;
            float at = half + 0.5f;
            wall(walls, new Block("Wall_North", 0.0f, at, len, 1.0f));
            wall(walls, new Block("Wall_South", 0.0f, -at, len, 1.0f));
            wall(walls, new Block("Wall_East", at, 0.0f, 1.0f, len));
            wall(walls, new Block("Wall_West", -at, 0.0f, 1.0f, len));
        }

        /// <summary>
        /// A copy of a pickup prefab lying in the map; it respawns after it is taken.
        /// </summary>
        private static GameObject place(GameObject parent, GameObject prefab, string name, Vector3 pos)
        {
            // The copy is placed in world space at pos, and SetParent with true keeps that world
            // position under the parent.
            GameObject go = (GameObject)Object.Instantiate(prefab, pos, Quaternion.identity);
            go.name = name;
            go.transform.SetParent(parent.transform, true);
            return go;
        }

        /// <summary>
        /// A supply parachute that glides down in an arc onto the map and shrinks as it lands.
        /// </summary>
        private static GameObject buildSupplyDrop(Vector3 from, Vector3 to)
        {
            // The landing target is the root that gets added to roots, with the visible drop as
            // its child; the target's transform is what ParabolaObject flies toward.
            GameObject target = Make.Root("SupplyDropTarget", to);
            GameObject go = Make.Child(target, "SupplyDrop");
            // The start point is set in world space after parenting, so the child begins at from,
            // not at the target's position.
            go.transform.position = from;
            Make.Sprite(go, "SupplyDrop");
            ParabolaObject arc = go.AddComponent<ParabolaObject>();
            arc.target = target.transform;
            // MaxH 2 is the arc height passed to ParabolaObject.
            arc.MaxH = 2.0f;
            AutoFollowYAxisUpdateScaling scale = go.AddComponent<AutoFollowYAxisUpdateScaling>();
            // The Y range 0 to 4 holds the free-for-all drop's start height of 3.
            scale.MinY = 0.0f;
            scale.MaxY = 4.0f;
            scale.MinScale = 1.0f;
            scale.MaxScale = 2.0f;
            return target;
        }
        #endregion

        #region HUD
        /// <summary>
        /// The image's sprite is the art named after the object, so every stick name must match an
        /// art asset.
        /// </summary>
        private static ETCJoystick stick(GameObject parent, string name)
        {
            GameObject go = Make.Child(parent, name);
            go.AddComponent<Image>().sprite = Make.Art(name);
            return go.AddComponent<ETCJoystick>();
        }

        /// <summary>
        /// Built like stick, but with an ETCButton instead of a joystick.
        /// </summary>
        private static ETCButton touchButton(GameObject parent, string name)
        {
            GameObject go = Make.Child(parent, name);
            go.AddComponent<Image>().sprite = Make.Art(name);
            return go.AddComponent<ETCButton>();
        }

        /// <summary>
        /// The in-game HUD: the layer the bars go in, money and score, the sticks, the aim toggle,
        /// the upgrade button, the mode's panel, the warning panel and the skill, weapon and
        /// upgrade regions.
        /// </summary>
        private static GameObject buildHud(Prefabs p, bool dota, GameObject upgrades)
        {
            // GameHUD goes on the UI layer; buildUpgradeRegion copies this layer onto the shop
            // object it moves under the HUD.
            GameObject go = Make.Root("GameHUD", Vector3.zero);
            go.layer = MapLayers.UI;
            GameHUD hud = go.AddComponent<GameHUD>();

            // The bars' prefabs and their parent layer both go to the HUD, which keeps them
            // together.
            hud.UILayer = Make.Child(go, "UILayer");
            hud.healthBarPrefab = p.HealthBars;
            hud.reloadingBarPrefab = p.ReloadingBar;
            hud.bonusBarPrefab = p.BonusBar;

            // Money and score labels start at "0 $" and "0" under one region with a coin icon.
            hud.hudMoneyRegion = Make.Child(go, "MoneyRegion");
            Make.Picture(hud.hudMoneyRegion, "CoinIcon");
            hud.textCoin = Make.Label(hud.hudMoneyRegion, "Money", "0 $");
            hud.textScore = Make.Label(hud.hudMoneyRegion, "Score", "0");

            // Two joysticks, one to move and one to aim, are made by the same helper and differ
            // only in name and art.
            hud.etcJoyMove = stick(go, "StickMove");
            hud.etcJoyRotation = stick(go, "StickAim");
            GameObject aim = Make.Child(go, "AutoAim");
            aim.AddComponent<Image>().sprite = Make.Art("AutoAim");
            hud.etcJoyAim = aim.AddComponent<Toggle>();
            // A toggle made in Unity's UI starts on.
            hud.etcJoyAim.isOn = true;

            hud.btnModified = touchButton(go, "BtnUpgrade");
            // The upgrade button gets a ping-pong fade and a ping-pong grow, both added disabled,
            // so neither runs until something enables them.
            TweenAlpha pulseAlpha = hud.btnModified.gameObject.AddComponent<TweenAlpha>();
            pulseAlpha.style = UITweener.Style.PingPong;
            pulseAlpha.duration = 0.5f;
            pulseAlpha.from = 1.0f;
            pulseAlpha.to = 0.4f;
            pulseAlpha.enabled = false;
            TweenScale pulseScale = hud.btnModified.gameObject.AddComponent<TweenScale>();
            pulseScale.style = UITweener.Style.PingPong;
            pulseScale.duration = 0.5f;
            pulseScale.from = Vector3.one;
            pulseScale.to = Vector3.one * 1.2f;
            pulseScale.enabled = false;

            // Only one mode panel is made; the other mode's panel field stays unset.
            if (dota)
            {
                hud.PanelModeDota = buildDotaPanel(go);
            }
            else
            {
                hud.PanelModeFreeAll = buildFreeAllPanel(go);
            }

            // The warning panel is a translucent red overlay carrying the LOW HEALTH label.
            hud.PanelWarning = Make.Child(go, "PanelWarning");
            hud.PanelWarning.AddComponent<Image>().color = new Color(1.0f, 0.0f, 0.0f, 0.3f);
            Make.Label(hud.PanelWarning, "Warning", "LOW HEALTH");

            hud.hudSkillRegion = buildSkillRegion(go);
            hud.hudWeaponRegion = buildWeaponRegion(go, p);
            // The shop object made first in buildCommon is passed in here and parented under the
            // HUD.
            hud.hudWeaponModifier = buildUpgradeRegion(go, upgrades);
            return go;
        }

        /// <summary>
        /// The 3-2-1 countdown: one image per number, each with its number as text.
        /// </summary>
        private static Image[] countdown(GameObject panel, out GameObject timed)
        {
            // The holder and every number image start inactive. nums[0] is Count3 showing "3" and
            // nums[2] is Count1 showing "1", so the array runs in countdown order.
            timed = Make.Child(panel, "Countdown");
            Image[] nums = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                nums[i] = Make.Picture(timed, "Count" + (3 - i));
                Make.Label(nums[i].gameObject, "CountNum", (3 - i).ToString());
                nums[i].gameObject.SetActive(false);
            }
            timed.SetActive(false);
            return nums;
        }

        /// <summary>
        /// The over screen of both modes: score, best, kills, survival time, the new-record badge
        /// and the restart button.
        /// </summary>
        private static GameObject overScreen(GameObject panel, out Text score, out Text best, out Text killed,
            out Text survival, out Image newRecord, out Button restart)
        {
            // Each out parameter receives the label or image made for it, and the caller passes
            // its panel fields directly.
            GameObject over = Make.Child(panel, "OverPanel");
            Make.Label(over, "GameOver", "GAME OVER");
            score = Make.Label(over, "OverScore", "0");
            best = Make.Label(over, "OverBest", "BEST: 0");
            killed = Make.Label(over, "OverKilled", " x 0");
            survival = Make.Label(over, "OverTime", " 00 : 00");
            newRecord = Make.Picture(over, "NewRecord");
            Make.Label(newRecord.gameObject, "NewRecordText", "NEW RECORD!");
            restart = Make.Press(over, "BtnRestart");
            return over;
        }

        private static UIPanel_ModeFreeAll buildFreeAllPanel(GameObject hud)
        {
            GameObject go = Make.Child(hud, "PanelModeFreeAll");
            UIPanel_ModeFreeAll panel = go.AddComponent<UIPanel_ModeFreeAll>();

            // The over screen's parts are written straight into the panel's fields through out
            // arguments.
            panel.goUIOver = overScreen(go, out panel.TextCurrentScore, out panel.TextBestScore, out panel.textKilled,
                out panel.textSurvival, out panel.imgNewRecord, out panel.BtnRestart);
            // Only the free-for-all panel has a rating button, made inside the over screen next to
            // restart.
            panel.BtnRating = Make.Press(panel.goUIOver, "BtnRating");
            // Both buttons are wired to the panel's handlers in code, since no scene file carries
            // the listeners.
            panel.BtnRestart.onClick.AddListener(panel.OnBtnRestart);
            panel.BtnRating.onClick.AddListener(panel.OnBtnRating);
            panel.goUIOver.SetActive(false);

            // The character cards: each shows one of the pawns, by pawn ID.
            panel.goUISelect = Make.Child(go, "CardSelect");
            Make.Label(panel.goUISelect, "CardTitle", "CHOOSE YOUR HERO");
            HUDCharacterSelect select = panel.goUISelect.AddComponent<HUDCharacterSelect>();
            panel.hudSelect = select;
            // Three cards, each holding one inactive label for every entry in Prefabs.SkillNames.
            HUDCharacterSelect.HUDRoleInfo[] cards = new HUDCharacterSelect.HUDRoleInfo[3];
            for (int c = 0; c < 3; c++)
            {
                Button card = Make.Press(panel.goUISelect, "Card" + (c + 1));
                cards[c] = new HUDCharacterSelect.HUDRoleInfo();
                cards[c].GO = card.gameObject;
                cards[c].GPawns = new GameObject[Prefabs.SkillNames.Length];
                for (int k = 0; k < Prefabs.SkillNames.Length; k++)
                {
                    // Each label shows a skill name as its text; all labels on a card share the
                    // object name Card<n>Pawn.
                    cards[c].GPawns[k] = Make.Label(card.gameObject, "Card" + (c + 1) + "Pawn", Prefabs.SkillNames[k]).gameObject;
                    cards[c].GPawns[k].SetActive(false);
                }
            }
            // One pawn ID per skill name, counting from 0, e.g. four names give IDs 0, 1, 2, 3.
            List<int> ids = new List<int>();
            for (int k = 0; k < Prefabs.SkillNames.Length; k++)
            {
                ids.Add(k);
            }
            // The cards and IDs are set by field name through Make.Set.
            Make.Set(select, "hudList", cards);
            Make.Set(select, "hudPawnIDS", ids);
            panel.goUISelect.SetActive(false);

            GameObject timed;
            panel.imgTimeNums = countdown(go, out timed);
            panel.goUITimed = timed;
            return panel;
        }

        /// <summary>
        /// Same over screen and countdown as the free-for-all panel, but with no rating button and
        /// no character select.
        /// </summary>
        private static UIPanel_ModeDota buildDotaPanel(GameObject hud)
        {
            GameObject go = Make.Child(hud, "PanelModeDota");
            UIPanel_ModeDota panel = go.AddComponent<UIPanel_ModeDota>();

            panel.goUIOver = overScreen(go, out panel.TextCurrentScore, out panel.TextBestScore, out panel.textKilled,
                out panel.textSurvival, out panel.imgNewRecord, out panel.BtnRestart);
            panel.BtnRestart.onClick.AddListener(panel.OnBtnRestart);
            panel.goUIOver.SetActive(false);

            GameObject timed;
            panel.imgTimeNums = countdown(go, out timed);
            panel.goUITimed = timed;
            return panel;
        }

        private static HUDSkillRegion buildSkillRegion(GameObject hud)
        {
            GameObject go = Make.Child(hud, "SkillRegion");
            // Unlike the upgrade button's tweens, this pulse is left enabled when it is added.
            TweenScale pulse = go.AddComponent<TweenScale>();
            pulse.style = UITweener.Style.PingPong;
            pulse.duration = 0.4f;
            pulse.from = Vector3.one;
            pulse.to = Vector3.one * 1.1f;
            HUDSkillRegion region = go.AddComponent<HUDSkillRegion>();
            region.SkillFire = Make.Press(go, "BtnSkill");
            region.SkillIcon = Make.Picture(go, "SkillIcon");
            GameObject charge = Make.Child(go, "SkillCharge");
            charge.AddComponent<Image>().color = Color.green;
            // The radial progress behaviour sits on the green charge image.
            region.SkillExprFilled = charge.AddComponent<ProgressBar.ProgressRadialBehaviour>();
            return region;
        }

        private static HUDWeaponRegion buildWeaponRegion(GameObject hud, Prefabs p)
        {
            GameObject go = Make.Child(hud, "WeaponRegion");
            HUDWeaponRegion region = go.AddComponent<HUDWeaponRegion>();
            // Releasing the weapon button switches to the next weapon.
            region.WeaponFire = touchButton(go, "BtnWeapon");
            // Both fields point to the one button, so firing and switching share a single control.
            region.WeaponSwitch = region.WeaponFire;
            region.WeaponIcon = Make.Picture(go, "WeaponIcon");
            region.WeaponNextIcon = Make.Picture(go, "WeaponNextIcon");
            region.WeaponAmmoIcon = Make.Picture(go, "WeaponAmmoIcon");
            // The ammo label starts empty.
            region.WeaponAmmo = Make.Label(go, "WeaponAmmo", "");
            region.WeaponMore_00 = Make.Picture(go, "WeaponMore1");
            region.WeaponMore_01 = Make.Picture(go, "WeaponMore2");

            // The magazine strip: one icon per round, stacked under its top piece.
            GameObject mag = Make.Child(go, "WeaponMag");
            mag.AddComponent<HUDWeaponMag>();
            GameObject bag = Make.Child(mag, "BulletBag");
            UIBulletBag bullets = bag.AddComponent<UIBulletBag>();
            bullets.top = Make.Picture(bag, "BagTop").gameObject;
            // The bag gets a single bullet icon prefab and a top piece image.
            bullets.bullets = new GameObject[] { p.BulletIcon };
            return region;
        }

        /// <summary>
        /// The upgrade shop: three offers, each a button with its icon, count, price, description,
        /// lock and grey mask.
        /// </summary>
        private static HUDWeaponModifier buildUpgradeRegion(GameObject hud, GameObject go)
        {
            // The shop object takes the HUD's layer. SetParent with false keeps its local pose,
            // which is zero because it was made at the origin.
            go.layer = hud.layer;
            go.transform.SetParent(hud.transform, false);
            HUDWeaponModifier region = go.AddComponent<HUDWeaponModifier>();
            region.WeaponIcon = Make.Picture(go, "UpgradeWeaponIcon");
            // Three offer slots, each built from a button and its child parts.
            region.hudList = new HUDWeaponModifier.HUDManufacturer[3];
            for (int i = 0; i < 3; i++)
            {
                string n = "Upgrade" + (i + 1);
                Button offer = Make.Press(go, n);
                // The TypedName on each offer carries the same name as the button itself, Upgrade1
                // to Upgrade3.
                offer.gameObject.AddComponent<TypedName>().Name = n;
                HUDWeaponModifier.HUDManufacturer slot = new HUDWeaponModifier.HUDManufacturer();
                slot.GO = offer.gameObject;
                slot.Icon = Make.Picture(offer.gameObject, n + "Icon");
                slot.Count = Make.Label(offer.gameObject, n + "Count", "");
                // The currency symbol is fixed at "$"; the count, price and info labels start
                // empty.
                slot.Symbol = Make.Label(offer.gameObject, n + "Symbol", "$");
                slot.Money = Make.Label(offer.gameObject, n + "Price", "");
                slot.PropInfo = Make.Label(offer.gameObject, n + "Info", "");
                slot.Locked = Make.Picture(offer.gameObject, n + "Locked");
                slot.MaskGray = Make.Picture(offer.gameObject, n + "Gray");
                region.hudList[i] = slot;
            }
            return region;
        }
        #endregion
    }
}
