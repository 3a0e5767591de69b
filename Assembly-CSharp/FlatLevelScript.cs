/*
 * Generates a small indoor level on a 6 by 6 cell grid. The Random seed is the profile's
 * worldLevel, so a given level number always gets the same layout, decoration and quest positions.
 * ReloadLevel marks cells in a bool map that grows from the entrance cell (MIDDLE, 0). It then
 * builds a floor, walls, decorations and zombie spawners for each marked cell. Finally it places
 * the targets of active quests for this level in the last cell built. hasWall decides whether a
 * side is closed, and createWallIfRequired places a closed wall, an open wall or nothing.
 */
using UnityEngine;

public class FlatLevelScript : MonoBehaviour
{
    /// <summary>
    /// MIDDLE is the entrance column and the x origin for getCellPos.
    /// </summary>
    public const int SIZE = 6;
    public const int MIDDLE = 3;

    /// <summary>
    /// Cell-local spawner positions; every floor cell gets both.
    /// </summary>
    private static Vector3[] zombieSlots = {
        new Vector3( 2, 0,  2),
        new Vector3(-2, 0, -2),
    };

    GameObject instance;

    public Light worldLight;

    public GameObject prefab_Floor;
    public GameObject prefab_Wall_Open;
    public GameObject prefab_Wall_Closed;
    public GameObject prefab_FlickeringLight;
    public GameObject[] prefabs_WallDeco;
    public GameObject[] boxPrefabs;


    /// <summary>
    /// Sets a dim yellowish light and half-strength ambient light every frame.
    /// </summary>
    void Update()
    {
        worldLight.color = new Color(100f / 255f, 100f / 255f, 80f / 255f);
        RenderSettings.ambientLight = new Color(50f / 255f, 50f / 255f, 40f / 255f);
    }



    public void ReloadLevel() {
        if (instance != null) {
            Destroy(instance);
        }
        // Every Random call after this consumes the seeded sequence, so changing their count or
        // order changes the layouts of existing levels.
        Random.InitState(PlayerProfile.current.worldLevel);

        instance = new GameObject();
        instance.transform.parent = transform;
        instance.transform.position = Vector3.zero;

        bool[,] map = new bool[SIZE, SIZE];

        map[MIDDLE, 0] = true;

        // 2 to 5 rows, since the int upper bound is exclusive. Each row has its centre cell plus 0
        // or 1 cell on each side. For example, rowCount 3 with left 1 and right 0 in row 0 marks
        // (2,0) and (3,0).
        int rowCount = Random.Range(2, 6);
        for (int i = 0; i < rowCount; i++) {
            map[MIDDLE, i] = true;

            int left = Random.Range(0, 2);
            int right = Random.Range(0, 2);
            for (int j = 1; j <= left; j++) {
                map[MIDDLE - j, i] = true;
            }
            for (int j = 1; j <= right; j++) {
                map[MIDDLE + j, i] = true;
            }
        }

        // Ends up as the last marked cell in x-then-y order, which is the farthest row of the
        // rightmost column used.
        GameObject spawnCell = null;

        for (int fx = 0; fx < SIZE; fx++) {
            for (int fy = 0; fy < SIZE; fy++) {
                if (map[fx, fy]) {
                    GameObject cell = Instantiate(prefab_Floor, instance.transform);
                    cell.transform.position = getCellPos(fx, fy);

                    // Left and top sides may get an open wall, but right and bottom sides may not.
                    // A shared side between two cells therefore gets exactly one open-wall piece.
                    createWallIfRequired(cell, map, fx - 1, fy,   -90, true);
                    createWallIfRequired(cell, map, fx + 1, fy,    90, false);

                    createWallIfRequired(cell, map, fx,     fy + 1,   0, true);
                    // The entrance cell's bottom side gets no piece, so the level stays open
                    // toward negative y.
                    if (fx != MIDDLE || fy != 0) {
                        createWallIfRequired(cell, map, fx,     fy - 1, 180, false);
                    }

                    foreach (Vector3 zsp in zombieSlots) {
                        Instantiate(Prefabs.current.zombieSpawner, cell.transform).transform.localPosition = zsp;
                    }

                    spawnCell = cell;
                }
            }
        }

        // Only quests aimed at this worldLevel and still at step 0 get a target.
        if (spawnCell != null) {
            foreach (Quest q in PlayerProfile.current.activeQuests) {
                if (q.targetLevel == PlayerProfile.current.worldLevel) {
                    if (q.questStep == 0) {
                        if (q.type == QuestType.FindPerson || q.type == QuestType.BringItem) {
                            GameObject questTarget = Instantiate(Prefabs.current.npc, spawnCell.transform);

                            questTarget.transform.localPosition = new Vector3(Random.Range(-1.5f, 1.5f), 0f, Random.Range(-3f, 3f));
                            questTarget.transform.rotation = Quaternion.Euler(0, 180, 0);

                            NpcScript npcScript = questTarget.GetComponent<NpcScript>();
                            npcScript.SetID(q.id);
                            npcScript.npcType = NpcTypes.Quest;

                        } else if (q.type == QuestType.KillZombie) {
                            GameObject questTarget;
                            // questParameterInt 0 picks zombie prefabs 0 to 4 and any other value
                            // picks 5 to 9, so Prefabs.current.zombies needs at least ten entries.
                            if (q.questParameterInt == 0) {
                                questTarget = Instantiate(Prefabs.current.zombies[Random.Range(0, 5)], spawnCell.transform);
                            } else {
                                questTarget = Instantiate(Prefabs.current.zombies[Random.Range(5, 10)], spawnCell.transform);
                            }

                            questTarget.transform.localPosition = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
                            questTarget.transform.localRotation = Quaternion.identity;

                            questTarget.GetComponent<ZombieScript>().questID = q.id;
                            // The quest zombie is scaled to the player's current level.
                            questTarget.GetComponent<ZombieScript>().level = PlayerProfile.current.playerLevel;

                        } else if (q.type == QuestType.FindItem) {
                            // FindItem quests get a quest loot box tagged with the quest ID.
                            GameObject questTarget = Instantiate(Prefabs.current.lootbox_quest, spawnCell.transform);

                            questTarget.transform.localPosition = new Vector3(Random.Range(-2.5f, 2.5f), 0, Random.Range(-2.5f, 2.5f));
                            questTarget.transform.localRotation = Quaternion.identity;

                            questTarget.GetComponent<LootBoxScript>().questID = q.id;
                        
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// A closed wall has 1 in 5 odds of a flickering light, 1 in 5 odds of a box and 8 in 10 odds
    /// of decoration. The three draws happen in that order, whatever the earlier results.
    /// </summary>
    void createWallIfRequired(GameObject cell, bool[,] map, int wx, int wy, float angle, bool allowDoor) {
        if (hasWall(map, wx, wy)) {
            GameObject wall = Instantiate(prefab_Wall_Closed, cell.transform);
            wall.transform.rotation = Quaternion.Euler(0, angle, 0);
            
            if (Random.Range(0, 5) == 1) {
                GameObject fl = Instantiate(prefab_FlickeringLight, wall.transform);
                fl.transform.localPosition = new Vector3(0f, 4f, 4f);
            }

            if (Random.Range(0, 5) == 1) {
                GameObject bx = Instantiate(boxPrefabs[Random.Range(0, boxPrefabs.Length)], wall.transform);
                bx.transform.localPosition = new Vector3(0f, 0f, 4f);
                bx.transform.localRotation = Quaternion.identity;
            }

            if (Random.Range(0, 10) < 8) {
                GameObject wd = Instantiate(prefabs_WallDeco[Random.Range(0, prefabs_WallDeco.Length)], wall.transform);
                wd.transform.localPosition = Vector3.zero;
                wd.transform.localRotation = Quaternion.identity;
            }

        } else if (allowDoor) {
            GameObject wall = Instantiate(prefab_Wall_Open, cell.transform);
            wall.transform.rotation = Quaternion.Euler(0, angle, 0);
        }
    }
    /// <summary>
    /// Sides beyond the left, right or top edge are closed. Below row 0, only the MIDDLE column is
    /// open, as the entrance. Inside the grid, a side is closed where the neighbour cell is
    /// unmarked.
    /// </summary>
    bool hasWall(bool[,] map, int x, int y) {
        if (x < 0 || x >= SIZE || y >= SIZE) {
            return true;
        }

        if (y < 0) {
            return (x != MIDDLE);
        }

        return !map[x, y];
    }
    /// <summary>
    /// Cells are 10 units wide and centred on the MIDDLE column; for example (5, 2) maps to (20, 0,
    /// 20).
    /// </summary>
    Vector3 getCellPos(int x, int y) {
        return new Vector3((x - MIDDLE) * 10 , 0, y * 10);
    }
}
