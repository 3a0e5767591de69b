/*
 * Builds a subway level from a seeded random walk over an 8 by 8 grid. ReloadLevel seeds Unity's
 * random generator with the profile's world level, walks a path of cells from the bottom middle to
 * the top row, then places a floor for each path cell, with walls, decor and zombie spawners added
 * through createWallIfRequired and hasWall. The top-row room then receives the objects for active
 * quests aimed at this level. Every random call follows the same seed in a fixed order, so a level
 * rebuilds identically unless prefab counts or the call order change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubwayLevelScript : MonoBehaviour
{
    public const int SIZE = 8;
    public const int MIDDLE = 4;

    GameObject instance;

    public GameObject prefab_Entrance;
    public GameObject prefab_Floor;
    public GameObject prefab_Wall;
    public GameObject prefab_FlickeringLight;
    public Light worldLight;

    public GameObject[] boxPrefabs;
    public GameObject[] decoPrefabs;

    /// <summary>
    /// Local offsets inside each room where a spawner is placed; every room gets one spawner per
    /// slot.
    /// </summary>
    static Vector3[] zombieSlots = new Vector3[] { new Vector3(2, 0, 2), new Vector3(-2, 0, -2) };

    public void ReloadLevel()
    {
        // Replaces the previous level; Destroy takes effect at the end of the frame, so the old
        // hierarchy briefly exists alongside the new one.
        if (instance != null)
            Destroy(instance);

        // Seeding with the world level makes the layout, decor and quest placement repeat for the
        // same level.
        Random.InitState(PlayerProfile.current.worldLevel);
        instance = Instantiate(prefab_Entrance, transform);
        instance.transform.position = Vector3.zero;

        bool[,] cells = new bool[SIZE, SIZE];
        int cx = MIDDLE, cy = 0;
        cells[cx, cy] = true;
        // Each pass picks up, left or right; a pick into a visited cell or off the edge does
        // nothing and the loop tries again. Up never fails because the walk never moves down, so
        // the row above is always unvisited, and the loop stops once the top row is reached.
        while (cy < SIZE - 1)
        {
            int direction = Random.Range(0, 3);
            if (direction == 0)
            {
                if (cells[cx, cy + 1] == false)
                {
                    cy++;
                    cells[cx, cy] = true;
                }
            }
            else if (direction == 1 && cx > 0)
            {
                if (cells[cx - 1, cy] == false)
                {
                    cx--;
                    cells[cx, cy] = true;
                }
            }
            else if (direction == 2 && cx < (SIZE - 1))
            {
                if (cells[cx + 1, cy] == false)
                {
                    cx++;
                    cells[cx, cy] = true;
                }
            }
        }

        GameObject specialRoom = null;
        // The walk ends on its first cell in the top row, so that row holds a single room: the
        // special room.
        for (int x = 0; x < SIZE; x++)
        {
            for (int y = 0; y < SIZE; y++)
            {
                if (!cells[x, y])
                    continue;

                GameObject room = Instantiate(prefab_Floor, instance.transform);
                room.transform.position = getCellPos(x, y);

                // The angles follow the grid: -90 and 90 face the x neighbours, 0 faces the next
                // row (+z) and 180 the previous one.
                createWallIfRequired(room, cells, x - 1, y, -90);
                createWallIfRequired(room, cells, x + 1, y, 90);
                createWallIfRequired(room, cells, x, y + 1, 0);
                createWallIfRequired(room, cells, x, y - 1, 180);

                foreach(var slot in zombieSlots)
                {
                    // The top row's single room gets the special spawner type instead of the
                    // normal one.
                    if (y == SIZE - 1)
                    {
                        Instantiate(Prefabs.current.zombieSpawnerSpecial, room.transform).transform.localPosition = slot;
                    }
                    else
                    {
                        Instantiate(Prefabs.current.zombieSpawner, room.transform).transform.localPosition = slot;
                    }
                }

                if (y == SIZE - 1)
                    specialRoom = room;
            }
        }

        if (specialRoom != null)
        {
            foreach (var quest in PlayerProfile.current.activeQuests)
            {
                // Only quests that target this world level and are still at their first step spawn
                // anything.
                if (quest.targetLevel == PlayerProfile.current.worldLevel && quest.questStep == 0)
                {
                    if (quest.type == QuestType.FindPerson || quest.type == QuestType.BringItem)
                    {
                        GameObject goNPC = Instantiate(Prefabs.current.npc, specialRoom.transform);
                        goNPC.transform.localPosition = new Vector3(Random.Range(-1.5f, 1.5f), 0, Random.Range(-3f, 3f));
                        // Turns the NPC to face -z, back toward the entrance side.
                        goNPC.transform.rotation = Quaternion.Euler(0, 180, 0);
                        NpcScript script = goNPC.GetComponent<NpcScript>();
                        script.SetID(quest.id);
                        script.npcType = NpcTypes.Quest;
                    }
                    else if (quest.type == QuestType.KillZombie)
                    {
                        GameObject goZombie;
                        // A zero parameter draws from zombie prefabs 0 to 4 and any other value
                        // from 5 to 9, so the array needs at least ten entries.
                        if(quest.questParameterInt == 0)
                            goZombie = Instantiate(Prefabs.current.zombies[Random.Range(0, 5)], specialRoom.transform);
                        else
                            goZombie = Instantiate(Prefabs.current.zombies[Random.Range(5, 10)], specialRoom.transform);
                        goZombie.transform.localPosition = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
                        goZombie.transform.localRotation = Quaternion.identity;
                        goZombie.GetComponent<ZombieScript>().questID = quest.id;
                        goZombie.GetComponent<ZombieScript>().level = PlayerProfile.current.playerLevel;
                    }
                    else if (quest.type == QuestType.FindItem)
                    {
                        GameObject goLootbox = Instantiate(Prefabs.current.lootbox_quest, specialRoom.transform);
                        goLootbox.transform.localPosition = new Vector3(Random.Range(-2.5f, 2.5f), 0, Random.Range(-2.5f, 2.5f));
                        goLootbox.transform.localRotation = Quaternion.identity;
                        goLootbox.GetComponent<LootBoxScript>().questID = quest.id;
                    }
                }
            }
        }
    }

    void createWallIfRequired(GameObject cell, bool[,] map, int wx, int wy, float angle)
    {
        if (!hasWall(map, wx, wy))
            return;

        GameObject wall = Instantiate(prefab_Wall, cell.transform);
        wall.transform.rotation = Quaternion.Euler(0, angle, 0);
        // Range(0, 5) returns 1 one time in five; the decor roll below returns 1 one time in two.
        // The offsets along the wall's local z put these items on the side chosen by the rotation
        // set above.
        if (Random.Range(0, 5) == 1)
        {
            Instantiate(prefab_FlickeringLight, wall.transform).transform.localPosition = new Vector3(0, 4, 4);
        }
        if (Random.Range(0, 5) == 1)
        {
            GameObject goBox = Instantiate(boxPrefabs[Random.Range(0, boxPrefabs.Length)], wall.transform);
            goBox.transform.localPosition = new Vector3(0, 0, 4);
            goBox.transform.localRotation = Quaternion.identity;
        }

        if (Random.Range(0, 2) == 1)
        {
            GameObject goDeco = Instantiate(decoPrefabs[Random.Range(0, decoPrefabs.Length)], wall.transform);
            goDeco.transform.localPosition = Vector3.zero;
            goDeco.transform.localRotation = Quaternion.identity;
        }
    }

    bool hasWall(bool[,] map, int x, int y)
    {
        if (x < 0 || x >= SIZE || y >= SIZE) // outside the map
            return true;

        if (y < 0)
            return x != MIDDLE; // False on entrance, True on rest of the map
        // Inside the grid, a wall separates the room from any cell the walk did not visit.
        return !map[x, y];
    }

    Vector3 getCellPos(int x, int y)
    {
        // Cells are 10 units apart and centred on x, so column 4 sits at x 0, and each row is
        // shifted one step forward from the entrance at the origin: cell (4, 0) maps to (0, 0, 10)
        // and cell (0, 7) to (-40, 0, 80).
        return new Vector3((x - MIDDLE) * 10, 0, (y + 1) * 10);
    }

    void Update()
    {
        // Both values are reapplied every frame, so any other change to this light's colour or to
        // the ambient light is overwritten.
        worldLight.color = new Color(15f / 255, 12f / 255, 10f / 255);
        RenderSettings.ambientLight = Color.black;
    }
}
