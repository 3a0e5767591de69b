// Builds GameScene in code, as the Unity scene of that name holds it: the profile, story and
// prefab holders, the network players, the game object with the LAN lobby, the player, the main
// camera, the light, the levels (the streamed city, the safehouse, the subway and apartment
// builders, the church) and the canvas (GameSceneUI.cs). Art is a blank placeholder; floors,
// buildings, walls and cars carry colliders, so that clicks hit the ground and walls stop a walk.
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>Heads and bodies of each gender: the story's characters use body 46 and head 40.</summary>
        const int Heads = 50, Bodies = 50;

        /// <summary>
        /// Weapon models for slots 0 to 23, each named after the Weapons value of its index. Every
        /// character model from BuildModel gets this same array, so it must be filled before any
        /// NPC, player or network player is built.
        /// </summary>
        static GameObject[] weaponModels;

        /// <summary>
        /// The build order matters here. weaponModels is filled before BuildPrefabs and the
        /// characters, because BuildModel hands that array to each model. The city comes before the
        /// subway and apartment, which reuse its boxPrefabs. The canvas comes last because it wires
        /// buttons to the game, LAN, player, light and city objects made above.
        /// </summary>
        public static void Build()
        {
            var profile = Go("PlayerProfile");
            profile.AddComponent<PlayerProfileScript>();
            profile.AddComponent<BackgroundWorker>();
            Go("Story").AddComponent<Story>();
            var prefabs = Go("Prefabs").AddComponent<Prefabs>();
            var light = Go("Directional Light").AddComponent<Light>();
            light.shadows = LightShadows.Soft;

            weaponModels = new GameObject[24];
            // Casting the index to Weapons gives the model its enum name. An index with no
            // matching Weapons value would give its digits instead.
            for (int i = 0; i < weaponModels.Length; i++) weaponModels[i] = Engine.MakeAsset(Go(((Weapons)i).ToString()));
            BuildPrefabs(prefabs);

            var network = Go("Network").AddComponent<NetworkScript>();
            // Makes one network player per slot up to NetworkScript.MAXPLAYERS; BuildNetworkPlayer
            // stores the slot as networkIndex and leaves each one inactive.
            network.networkPlayers = new NetworkPlayerScript[NetworkScript.MAXPLAYERS];
            for (int i = 0; i < NetworkScript.MAXPLAYERS; i++) network.networkPlayers[i] = BuildNetworkPlayer(i);

            var gameObject = Go("Game");
            var game = gameObject.AddComponent<GameScript>();
            var lan = gameObject.AddComponent<LANMultiplayerScript>();

            var player = BuildPlayer();
            // Worked numbers: 49 * 60 + 30 = 2970 and 49 * 60 - 40 = 2900. The camera therefore
            // starts 17 units up and 70 units toward -z from the player at (2970, 0, 2970).
            var camera = Go("Main Camera", null, 49 * 60 + 30, 17, 49 * 60 - 40);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var cameraScript = camera.AddComponent<CameraScript>();
            cameraScript.mode = CameraPositioningMode.Follow;
            // The compass is a child of the camera, 2 units down and 4 ahead in the camera's local
            // space, so it moves with the view. CameraScript and GameScript both hold it.
            var compass = Go("Compass", camera.transform, 0, -2, 4);
            cameraScript.compass = compass.transform;
            game.hud_compass = compass;

            // The city is kept as its script, not as a GameObject, so its boxPrefabs can be passed
            // to the subway and apartment builders.
            var city = BuildCity(light, prefabs);
            game.level_city = city.gameObject;
            // The safehouse, subway, apartment and church builders each return their root already
            // deactivated; GameScript holds them.
            game.level_safehouse = BuildSafeHouse(light);
            game.level_subway = BuildSubway(light, city.boxPrefabs);
            game.level_appartment = BuildApartment(light, city.boxPrefabs);
            game.level_churchfinal = BuildChurch(light);

            BuildCanvas(game, lan, player, light, city);
        }

        /// <summary>A plain object, placed in its parent.</summary>
        static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            // Passing false to SetParent keeps local values rather than the world pose, so the x,
            // y and z given apply relative to the parent. With no parent they are world
            // coordinates.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Makes count children named prefix plus index, returned in index order so array slot i is
        /// part i. For example, prefix body_ and count 3 give body_0, body_1 and body_2.
        /// </summary>
        static GameObject[] Parts(Transform parent, string prefix, int count)
        {
            var parts = new GameObject[count];
            for (int i = 0; i < count; i++) parts[i] = Go(prefix + i, parent);
            return parts;
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
        {
            // Each call adds another BoxCollider, so one object can carry several, as the
            // apartment doorway does.
            var box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            return box;
        }

        /// <summary>A ground of that size around the object's origin, its top at y = 0.</summary>
        static GameObject Floor(string name, Transform parent, float size, float x = 0, float z = 0)
        {
            var go = Go(name, parent);
            // A height of 1 with the centre half a unit down puts the top face at y = 0. A 60-unit
            // chunk built with x = z = 30 spans 0 to 60, so the chunk's origin is its corner, not
            // its middle.
            Box(go, new Vector3(x, -0.5f, z), new Vector3(size, 1, size));
            return go;
        }

        /// <summary>A wall on the +z side of a 10-unit cell whose middle is the object's origin.</summary>
        static GameObject Wall(string name)
        {
            var go = Go(name);
            // Centre (0, 2, 4.9) with size (10, 4, 0.2) spans x -5 to 5, y 0 to 4 and z 4.8 to
            // 5.0. That is the cell's +z edge, from the floor to 4 units up.
            Box(go, new Vector3(0, 2, 4.9f), new Vector3(10, 4, 0.2f));
            return Engine.MakeAsset(go);
        }

        static void Capsule(GameObject go, float radius, bool trigger)
        {
            var capsule = go.AddComponent<CapsuleCollider>();
            // The centre is raised to y = 1 so the capsule stands over the object's feet. A
            // trigger capsule only reports overlaps, while a solid one blocks.
            capsule.center = new Vector3(0, 1, 0);
            capsule.radius = radius;
            capsule.isTrigger = trigger;
        }

        static void Sphere(GameObject go, float radius, float y, bool trigger)
        {
            var sphere = go.AddComponent<SphereCollider>();
            // Only the height of the sphere's centre varies between callers. Loot boxes use 0.5,
            // while NPCs and zombies use 1.
            sphere.center = new Vector3(0, y, 0);
            sphere.radius = radius;
            sphere.isTrigger = trigger;
        }

        static LootBoxScript LootBox(string name, Transform parent, LootBoxType type)
        {
            var go = Go(name, parent);
            // Loot boxes get a solid sphere of radius 0.6 centred at y = 0.5, unlike the trigger
            // spheres of gates, NPCs and zombies.
            go.tag = "LootBox";
            Sphere(go, 0.6f, 0.5f, false);
            var box = go.AddComponent<LootBoxScript>();
            box.type = type;
            return box;
        }

        /// <summary>A level gate: clicking it walks there and changes to its level.</summary>
        static LevelGateScript Gate(string name, Transform parent, int levelID, float x, float z)
        {
            var go = Go(name, parent, x, 0, z);
            // Gates share the LootBox tag with loot boxes and NPCs. Their radius-1 sphere is a
            // trigger, so it never blocks movement.
            go.tag = "LootBox";
            Sphere(go, 1, 0.5f, true);
            var gate = go.AddComponent<LevelGateScript>();
            gate.levelID = levelID;
            return gate;
        }

        static CharacterModelScript BuildModel(Transform parent)
        {
            // Both gender roots are built the same way under one Model object; the model script
            // holds each gender root and its parts separately.
            var model = Go("Model", parent).AddComponent<CharacterModelScript>();
            model.model_male = Go("Male", model.transform);
            model.model_female = Go("Female", model.transform);
            foreach (var gender in new[] { model.model_male, model.model_female })
            {
                gender.AddComponent<Animator>();
                // The two glasses objects start hidden on each gender.
                Go("head_add_glasses_A", gender.transform).SetActive(false);
                Go("head_add_glasses_C", gender.transform).SetActive(false);
            }
            // With Bodies and Heads at 50, each gender gets body_0 to body_49 and head_0 to
            // head_49. Any body or head index from 0 to 49 therefore has a part.
            model.bodies_male = Parts(model.model_male.transform, "body_", Bodies);
            model.heads_male = Parts(model.model_male.transform, "head_", Heads);
            model.bodies_female = Parts(model.model_female.transform, "body_", Bodies);
            model.heads_female = Parts(model.model_female.transform, "head_", Heads);
            // Each gender's weapon slot sits 0.3 to the side, 1 up and 0.3 ahead of its root.
            model.weaponSlot_Male = Go("WeaponSlot", model.model_male.transform, 0.3f, 1, 0.3f).transform;
            model.weaponSlot_Female = Go("WeaponSlot", model.model_female.transform, 0.3f, 1, 0.3f).transform;
            model.weaponPrefabs = weaponModels;
            return model;
        }

        static NpcScript BuildNpc(string name, Transform parent, NpcTypes type, int npcIndex, float x = 0, float z = 0)
        {
            var go = Go(name, parent, x, 0, z);
            go.tag = "LootBox";
            // Turning 180 degrees about y makes the NPC face -z.
            go.transform.rotation = Quaternion.Euler(0, 180, 0);
            // A solid capsule of radius 0.4 handles collisions, and a wider trigger sphere of
            // radius 1 around y = 1 surrounds it.
            Capsule(go, 0.4f, false);
            Sphere(go, 1, 1, true);
            var npc = go.AddComponent<NpcScript>();
            npc.npcType = type;
            npc.npcIndex = npcIndex;
            // The marker hangs 2.3 units above the NPC's origin.
            npc.marker = Go("Marker", go.transform, 0, 2.3f, 0).transform;
            npc.model = BuildModel(go.transform);
            return npc;
        }

        static GameObject Zombie(string name, ZombieTypes type)
        {
            var go = Go(name);
            go.tag = "Zombie";
            go.layer = 9;
            go.AddComponent<Rigidbody>();
            Capsule(go, 0.4f, false);
            Sphere(go, 1, 1, true);
            var zombie = go.AddComponent<ZombieScript>();
            zombie.type = type;
            zombie.presentation = Go("Presentation", go.transform);
            // Default and Soldier zombies get an Animator. Clown, Athlete, Chainsaw and Pharao get
            // the Animation component instead.
            if (type == ZombieTypes.Default || type == ZombieTypes.Soldier) zombie.presentation.AddComponent<Animator>();
            else zombie.presentation.AddComponent<Animation>();
            // Each zombie prefab has three body and three head parts under its presentation
            // object.
            zombie.presentation_bodies = Parts(zombie.presentation.transform, "body_", 3);
            zombie.presentation_heads = Parts(zombie.presentation.transform, "head_", 3);
            // Attention, attack and death each get their own AudioSource on the zombie.
            zombie.audio_attention = go.AddComponent<AudioSource>();
            zombie.audio_attack = go.AddComponent<AudioSource>();
            zombie.audio_death = go.AddComponent<AudioSource>();
            return Engine.MakeAsset(go);
        }

        static void BuildPrefabs(Prefabs prefabs)
        {
            var text = Go("FlyingText");
            text.AddComponent<TextMesh>();
            text.AddComponent<FlyingTextScript>();
            prefabs.flyingText = Engine.MakeAsset(text);
            var marker = Go("GateMarker");
            marker.AddComponent<GateMarkerScript>();
            prefabs.gateMarker = Engine.MakeAsset(marker);
            var spawner = Go("ZombieSpawner");
            // The two spawner prefabs differ only in spawnerType: Basic here and Special below.
            spawner.AddComponent<ZombieSpawnerScript>().spawnerType = ZombieSpawnerTypes.Basic;
            prefabs.zombieSpawner = Engine.MakeAsset(spawner);
            var special = Go("ZombieSpawnerSpecial");
            special.AddComponent<ZombieSpawnerScript>().spawnerType = ZombieSpawnerTypes.Special;
            prefabs.zombieSpawnerSpecial = Engine.MakeAsset(special);
            var ball = Go("Ball");
            ball.AddComponent<BasketballScript>();
            prefabs.zombie_Ball = Engine.MakeAsset(ball);
            prefabs.effects_zombieHitSplash = Engine.MakeAsset(Go("ZombieHitSplash"));
            prefabs.effects_playerHitSplash = Engine.MakeAsset(Go("PlayerHitSplash"));
            prefabs.effects_gunBurst = Engine.MakeAsset(Go("GunBurst"));
            prefabs.effects_pharaoBurst = Engine.MakeAsset(Go("PharaoBurst"));
            prefabs.effects_electroShock = Engine.MakeAsset(Go("ElectroShock"));
            prefabs.lootbox_quest = Engine.MakeAsset(LootBox("QuestBox", null, LootBoxType.Default).gameObject);
            // The NPC prefab is a quest NPC with npcIndex 0 and a full character model. It relies
            // on weaponModels already being set.
            prefabs.npc = Engine.MakeAsset(BuildNpc("Npc", null, NpcTypes.Quest, 0).gameObject);

            // The order of ZombieSpawnerScript.GetPrefabIndexByType: 0-9 Default, then the special types.
            prefabs.zombies = new GameObject[15];
            // Slots 0 to 9 all hold Default zombies, differing only in name.
            for (int i = 0; i < 10; i++) prefabs.zombies[i] = Zombie("Zombie " + i, ZombieTypes.Default);
            // Worked indices: i = 1 puts Clown in slot 10, and i = 5 puts Soldier in slot 14,
            // which fills all 15 slots.
            for (int i = 1; i <= 5; i++) prefabs.zombies[9 + i] = Zombie("Zombie " + (ZombieTypes)i, (ZombieTypes)i);
        }

        /// <summary>What the player and the network players share: tag and layer Player, a body,
        /// a collider, the character model and the two lights.</summary>
        static void Character(GameObject go, out GameObject flashlight, out GameObject lighter)
        {
            go.tag = "Player";
            go.layer = 8;
            go.AddComponent<Rigidbody>();
            Capsule(go, 0.5f, false);
            // BuildModel's result is not kept here; the model simply stays a child of the
            // character.
            BuildModel(go.transform);
            // The flashlight sits 1.5 up and 0.3 ahead. The lighter sits 0.3 to the side, 1 up and
            // 0.3 ahead, the same offset as the weapon slots.
            flashlight = Go("Flashlight", go.transform, 0, 1.5f, 0.3f);
            flashlight.AddComponent<Light>();
            lighter = Go("Lighter", go.transform, 0.3f, 1, 0.3f);
            lighter.AddComponent<Light>();
        }

        static NetworkPlayerScript BuildNetworkPlayer(int index)
        {
            var go = Go("NetworkPlayer " + index);
            Character(go, out var flashlight, out var lighter);
            var player = go.AddComponent<NetworkPlayerScript>();
            player.networkIndex = index;
            // Footsteps and each weapon class get a separate AudioSource. The local player adds
            // one more for loot.
            player.audio_Footsteps = go.AddComponent<AudioSource>();
            player.audio_Blade = go.AddComponent<AudioSource>();
            player.audio_Bat = go.AddComponent<AudioSource>();
            player.audio_Pistol = go.AddComponent<AudioSource>();
            player.audio_Shotgun = go.AddComponent<AudioSource>();
            player.audio_Rifle = go.AddComponent<AudioSource>();
            player.flashlight = flashlight;
            player.lighter = lighter;
            // Network players start inactive.
            go.SetActive(false);
            return player;
        }

        static PlayerScript BuildPlayer()
        {
            // The middle of chunk (49, 49).
            var go = Go("Player", null, 49 * 60 + 30, 0, 49 * 60 + 30);
            // The local player is built with the same Character setup as the network players, so
            // the two share tag, layer, body, collider, model and lights.
            Character(go, out var flashlight, out var lighter);
            var player = go.AddComponent<PlayerScript>();
            player.audio_Footsteps = go.AddComponent<AudioSource>();
            player.audio_Blade = go.AddComponent<AudioSource>();
            player.audio_Bat = go.AddComponent<AudioSource>();
            player.audio_Pistol = go.AddComponent<AudioSource>();
            player.audio_Shotgun = go.AddComponent<AudioSource>();
            player.audio_Rifle = go.AddComponent<AudioSource>();
            player.audio_Loot = go.AddComponent<AudioSource>();
            player.flashlight = flashlight;
            player.lighter = lighter;
            // Five quest direction markers sit 0.1 above the player's feet. The same count of five
            // is used for the inventory quest buttons and the map quest markers.
            player.quest_dir_markers = new GameObject[5];
            for (int i = 0; i < 5; i++) player.quest_dir_markers[i] = Go("QuestMarker " + i, go.transform, 0, 0.1f, 0);
            // The markers stand where the player aims, so they are not the player's children.
            player.attackMarker = Go("AttackMarker");
            // Move and loot markers are also root objects at the origin, like the attack marker.
            player.moveMarker = Go("MoveMarker");
            player.lootMarker = Go("LootMarker");
            return player;
        }

        static ChunkedCityScript BuildCity(Light light, Prefabs prefabs)
        {
            var go = Go("City");
            var city = go.AddComponent<ChunkedCityScript>();
            city.worldLight = light;
            city.cityIndex = new Texture2D(ChunkedCityScript.SIZE, ChunkedCityScript.SIZE) { name = "cityIndex" };
            // Pixels with x below 50 are red and the rest black. For example, column 49 is red and
            // column 50 black in every row.
            for (int x = 0; x < ChunkedCityScript.SIZE; x++)
                for (int z = 0; z < ChunkedCityScript.SIZE; z++)
                    city.cityIndex.SetPixel(x, z, x < 50 ? Color.red : new Color(0, 0, 0));

            city.chunkPrefabs = new GameObject[4];
            // The four plain chunks and the water chunk are the same 60-unit floor, with its
            // corner at the origin.
            for (int i = 0; i < city.chunkPrefabs.Length; i++)
                city.chunkPrefabs[i] = Engine.MakeAsset(Floor("Chunk " + i, null, 60, 30, 30));
            city.specialchunkPrefab_Water = Engine.MakeAsset(Floor("WaterChunk", null, 60, 30, 30));
            var church = Floor("ChurchChunk", null, 60, 30, 30);
            // The church box is centred at (30, 4, 30) with size 20 by 8 by 30. Within the chunk
            // it covers x 20 to 40, y 0 to 8 and z 15 to 45.
            Box(Go("Church", church.transform), new Vector3(30, 4, 30), new Vector3(20, 8, 30));
            city.specialchunkPrefab_Church = Engine.MakeAsset(church);

            // Fields 1, 5 and 6 hold the gates of the apartments, the safehouse and the subway, in front
            // of the doors where LevelGateScript.worldPositionByLevelID puts the player back.
            city.fieldPrefabs = new GameObject[10];
            for (int i = 0; i < city.fieldPrefabs.Length; i++)
            {
                var field = Go("Field " + i);
                var script = field.AddComponent<FieldScript>();
                // Every field gets the same building, 14 by 4 by 10, centred at (0, 2, -3). Its
                // front face is at z = 2, so the gates at z 4 to 8 stand 2 to 6 units in front of
                // it.
                Box(Go("Building", field.transform), new Vector3(0, 2, -3), new Vector3(14, 4, 10));
                // The three field type constants pick which fields get a gate. Each field gets at
                // most one, and the rest keep levelGate unset.
                if (i == ChunkedCityScript.FIELD_APPARTMENTS) script.levelGate = Gate("ApartmentGate", field.transform, 0, 5.1f, 8);
                if (i == ChunkedCityScript.FIELD_SAFEHOUSE) script.levelGate = Gate("SafeHouseGate", field.transform, 0, 0, 4);
                if (i == ChunkedCityScript.FIELD_SUBWAY) script.levelGate = Gate("SubwayGate", field.transform, 0, 2.4f, 7);
                city.fieldPrefabs[i] = Engine.MakeAsset(field);
            }
            // A general gate prefab at the origin with levelID 0, separate from the per-field
            // gates above.
            city.levelGatePrefabs = Engine.MakeAsset(Gate("Gate", null, 0, 0, 0).gameObject);

            city.carPrefabs = new GameObject[3];
            for (int i = 0; i < city.carPrefabs.Length; i++)
            {
                var car = Go("Car " + i);
                // A car is 2 wide, 1.5 high and 4.5 long. Raising its centre by half the height
                // makes it stand on y = 0.
                Box(car, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4.5f));
                city.carPrefabs[i] = Engine.MakeAsset(car);
            }
            // Index 0 is a Default box and index 1 a Postbox. The subway and apartment reuse this
            // same array.
            city.boxPrefabs = new[]
            {
                Engine.MakeAsset(LootBox("Box", null, LootBoxType.Default).gameObject),
                Engine.MakeAsset(LootBox("Postbox", null, LootBoxType.Postbox).gameObject),
            };

            // The church door of chunk (60, 60); shown while the story leads to the church.
            city.levelGate_ChurchFinal = Gate("ChurchGate", go.transform, 666, 3630, 3647).gameObject;
            // Worked numbers for the gate above: 60 * 60 = 3600, so 3630 is the middle of the
            // chunk in x. 3647 lies 2 units past the church building's +z face at 3600 + 45. The
            // gate starts inactive.
            city.levelGate_ChurchFinal.SetActive(false);
            return city;
        }

        static GameObject BuildSafeHouse(Light light)
        {
            var go = Go("SafeHouse");
            go.AddComponent<SafeHouseScript>().worldLight = light;
            // The 30-unit floor spans -15 to 15. The exit at z = -9 stands across the room from
            // the traders at z 3 to 4.
            Floor("Floor", go.transform, 30);
            Gate("Exit", go.transform, 0, 0, -9);
            // The trader and medic take npcIndex 1 to 3, and the residents take 0, 4 and 5, so
            // each index from 0 to 5 is used once.
            BuildNpc("WeaponTrader", go.transform, NpcTypes.Weapons, 1, -4, 3);
            BuildNpc("Trader", go.transform, NpcTypes.Trade, 2, 0, 4);
            BuildNpc("Medic", go.transform, NpcTypes.Medic, 3, 4, 3);
            BuildNpc("Resident 0", go.transform, NpcTypes.Default, 0, -5, -2);
            BuildNpc("Resident 4", go.transform, NpcTypes.Default, 4, 5, -2);
            BuildNpc("Resident 5", go.transform, NpcTypes.Default, 5, 6, 1);
            go.SetActive(false);
            return go;
        }

        static GameObject FlickeringLight()
        {
            // Each call makes a separate light asset, so the subway and apartment get one each.
            var go = Go("FlickeringLight");
            go.AddComponent<Light>();
            go.AddComponent<FlickeringLightScript>();
            return Engine.MakeAsset(go);
        }

        static GameObject BuildSubway(Light light, GameObject[] boxPrefabs)
        {
            var go = Go("Subway");
            var subway = go.AddComponent<SubwayLevelScript>();
            subway.worldLight = light;
            // The entrance is a 10-unit cell like the platform floors. Its exit gate sits 3 units
            // toward -z from the cell's middle.
            var entrance = Floor("Entrance", null, 10);
            Gate("Exit", entrance.transform, 0, 0, -3);
            subway.prefab_Entrance = Engine.MakeAsset(entrance);
            subway.prefab_Floor = Engine.MakeAsset(Floor("Platform", null, 10));
            subway.prefab_Wall = Wall("SubwayWall");
            subway.prefab_FlickeringLight = FlickeringLight();
            subway.boxPrefabs = boxPrefabs;
            subway.decoPrefabs = new[] { Engine.MakeAsset(Go("Bench")), Engine.MakeAsset(Go("Poster")) };
            go.SetActive(false);
            return go;
        }

        static GameObject BuildApartment(Light light, GameObject[] boxPrefabs)
        {
            var go = Go("Apartment");
            var flat = go.AddComponent<FlatLevelScript>();
            flat.worldLight = light;
            flat.prefab_Floor = Engine.MakeAsset(Floor("Room", null, 10));
            var doorway = Go("Doorway");
            // Two 3-unit pieces centred at x = -3.5 and 3.5 cover -5 to -2 and 2 to 5 along the +z
            // edge that the closed Wall fills. This leaves a 4-unit opening from -2 to 2.
            Box(doorway, new Vector3(-3.5f, 2, 4.9f), new Vector3(3, 4, 0.2f));
            Box(doorway, new Vector3(3.5f, 2, 4.9f), new Vector3(3, 4, 0.2f));
            flat.prefab_Wall_Open = Engine.MakeAsset(doorway);
            flat.prefab_Wall_Closed = Wall("FlatWall");
            flat.prefab_FlickeringLight = FlickeringLight();
            flat.prefabs_WallDeco = new[] { Engine.MakeAsset(Go("Picture")), Engine.MakeAsset(Go("Shelf")) };
            flat.boxPrefabs = boxPrefabs;
            // The entrance room (3, 0) is open to -z: the way out.
            Gate("Exit", go.transform, 0, 0, -4);
            go.SetActive(false);
            return go;
        }

        static GameObject BuildChurch(Light light)
        {
            var go = Go("ChurchFinal");
            go.AddComponent<ChurchFinalScript>().worldLight = light;
            Floor("Floor", go.transform, 40);
            // The transponder is a Default loot box moved 15 units toward +z. That is inside the
            // 40-unit floor, which reaches to 20. Its questID is set to 0.
            var transponder = LootBox("Transponder", go.transform, LootBoxType.Default);
            transponder.transform.localPosition = new Vector3(0, 0, 15);
            transponder.questID = 0;
            Gate("Exit", go.transform, 0, 0, -3);
            go.SetActive(false);
            return go;
        }
    }
}
