/*
 * Builds a 100 by 100 grid of city chunks and streams them in and out around the player.
 * initChunks seeds Random with 0, so every run draws the same grid. For each cell it picks a chunk
 * prefab, four field prefabs, soldiers, and a church or water type. It records safehouse, subway
 * and apartment fields as sub-levels under a numeric ID. Each frame, Update instantiates chunks
 * within one cell of the player's 60-unit cell and destroys chunks two cells away, first taking
 * their zombies out of GameScript.currentLevelZombies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChunkedCityScript : MonoBehaviour
{
    /// <summary>
    /// Edge length of the square chunk grid; byte loop counters work because 100 is below 256.
    /// </summary>
    public const byte SIZE = 100;

    /// <summary>
    /// Indices into fieldPrefabs that checkFieldLevel turns into enterable sub-levels.
    /// </summary>
    public const int FIELD_SAFEHOUSE = 5;
    public const int FIELD_SUBWAY = 6;
    public const int FIELD_APPARTMENTS = 1;

    /// <summary>
    /// Chunk-local positions; Update fills each with a random car with 7 in 10 odds.
    /// </summary>
    static Vector3[] carSlots = {
        new Vector3(5, 0, 25),
        new Vector3(35, 0, 55),
        new Vector3(27, 0, 27),
        new Vector3(35, 0, 32),
        new Vector3(30, 0, 20),
        new Vector3(25, 0, 5),
        new Vector3(57, 0, 32),
    };

    /// <summary>
    /// Chunk-local box positions, each filled with 7 in 10 odds and turned in 90-degree steps.
    /// </summary>
    static Vector3[] boxSlots = {
        new Vector3(3, 0, 24),
        new Vector3(3, 0, 36),
        new Vector3(57, 0, 24),
        new Vector3(57, 0, 36),
        new Vector3(24, 0, 15),
        new Vector3(36, 0, 55),
        new Vector3(24, 0, 55),
        new Vector3(36, 0, 15),
        new Vector3(38, 0, 22),
    };

    /// <summary>
    /// Chunk-local positions that get a zombie spawner each time a default chunk is loaded.
    /// </summary>
    static Vector3[] zombieSlots = {
        new Vector3(10, 0, 37),
        new Vector3(15, 0, 30),
        new Vector3(12, 0, 22),
        new Vector3(22, 0, 52),
        new Vector3(22, 0, 37),
        new Vector3(22, 0, 12),
        new Vector3(32, 0, 50),
        new Vector3(30, 0, 35),
        new Vector3(32, 0, 25),
        new Vector3(30, 0, 15),
        new Vector3(37, 0, 45),
        new Vector3(37, 0, 37),
        new Vector3(37, 0, 10),
        new Vector3(47, 0, 37),
        new Vector3(50, 0, 30),
        new Vector3(52, 0, 27)
    };


    public GameObject levelGatePrefabs;
    public GameObject levelGate_ChurchFinal;

    public GameObject specialchunkPrefab_Water;
    public GameObject specialchunkPrefab_Church;

    public GameObject[] chunkPrefabs;
    public GameObject[] fieldPrefabs;
    public GameObject[] carPrefabs;
    public GameObject[] boxPrefabs;

    public Texture2D cityIndex;

    public Light worldLight;


    /// <summary>
    /// Sub-levels keyed by the ID from checkFieldLevel; chunks is indexed [x, z] with both in 0 to
    /// 99.
    /// </summary>
    Dictionary<int, SubLevel> subLevels;
    Chunk[,] chunks;

    /// <summary>
    /// Builds the grid on first use if it is still null, so a caller gets the dictionary whether or
    /// not Awake has run yet.
    /// </summary>
    public Dictionary<int, SubLevel> getSubLevels() {
        if (subLevels == null) {
            initChunks();
        }

        return subLevels;
    }

    /// <summary>
    /// No bounds check: x and z must be 0 to 99, and initChunks must have run.
    /// </summary>
    public Chunk getChunk(int x, int z) {
        return chunks[x, z];
    }


    /// <summary>
    /// initChunks returns at once when chunks already exists, so the calls from Awake, Start and
    /// GameScript.Start build the grid only once.
    /// </summary>
    void Awake() {
        initChunks();
    }


    public void initChunks() {
        if (chunks == null) {
            chunks = new Chunk[SIZE, SIZE];
            subLevels = new Dictionary<int, SubLevel>();

            // Fixed seed, so the layout, field types and sub-level IDs repeat every session;
            // adding, removing or reordering any Random call below reshuffles the whole city.
            Random.InitState(0);
            for (byte x = 0; x < SIZE; x++) {
                for (byte z = 0; z < SIZE; z++) {
                    // Red pixels draw field types from indices 0 to Length-5 with a 1 in 100
                    // soldier chance. Other pixels draw from the last five indices with a 1 in 50
                    // chance.
                    bool isRed = (cityIndex.GetPixel(x, z).r > 0.5f);
                    if (isRed) {
                        chunks[x, z] = new Chunk {
                            x = x,
                            z = z,
                            chunkType = (byte)Random.Range(0, chunkPrefabs.Length),
                            fieldType1 = (byte)Random.Range(0, fieldPrefabs.Length - 4),
                            fieldType2 = (byte)Random.Range(0, fieldPrefabs.Length - 4),
                            fieldType3 = (byte)Random.Range(0, fieldPrefabs.Length - 4),
                            fieldType4 = (byte)Random.Range(0, fieldPrefabs.Length - 4),
                            hasSoldiers = (Random.Range(0, 100) == 20)
                        };
                    } else {
                        chunks[x, z] = new Chunk {
                            x = x,
                            z = z,
                            chunkType = (byte)Random.Range(0, chunkPrefabs.Length),
                            fieldType1 = (byte)Random.Range(fieldPrefabs.Length - 5, fieldPrefabs.Length),
                            fieldType2 = (byte)Random.Range(fieldPrefabs.Length - 5, fieldPrefabs.Length),
                            fieldType3 = (byte)Random.Range(fieldPrefabs.Length - 5, fieldPrefabs.Length),
                            fieldType4 = (byte)Random.Range(fieldPrefabs.Length - 5, fieldPrefabs.Length),
                            hasSoldiers = (Random.Range(0, 50) == 20)
                        };
                    }

                    Chunk c = chunks[x, z];

                    // Story can force soldiers; this runs after the random draw, so it can only
                    // switch soldiers on.
                    if (Story.ChunkMustHaveSoldiers(x, z)) {
                        c.hasSoldiers = true;
                    }

                    // The first Random.Range is drawn even at (60, 60), keeping the draw sequence
                    // the same there. Only default chunks register sub-levels; church and water
                    // chunks keep field types that are never used.
                    if (Random.Range(0, 100) == 20 || (x == 60 && z == 60)) {
                        c.type = ChunkType.Church;
                    } else if (Random.Range(0, 100) == 20) {
                        c.type = ChunkType.Water;
                    } else {
                        checkFieldLevel(c, x, z, 0, c.fieldType1);
                        checkFieldLevel(c, x, z, 1, c.fieldType2);
                        checkFieldLevel(c, x, z, 2, c.fieldType3);
                        checkFieldLevel(c, x, z, 3, c.fieldType4);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a sub-level when fieldType is one of the three enterable constants, with ID cx*1000 +
    /// cz*10 + fieldIdx. For example, chunk (12, 34) field 2 gives 12342. Since cz*10 + fieldIdx
    /// stays at or below 993, IDs never collide. Dictionary.Add would throw on a repeat, which
    /// cannot happen while the grid is built once. The formula matches Chunk.GetFieldID and the IDs
    /// Update gives each FieldScript.
    /// </summary>
    void checkFieldLevel(Chunk chunk, byte cx, byte cz, int fieldIdx, int fieldType) {
        if (fieldType == FIELD_SAFEHOUSE) {
            int fieldID = cx * 1000 + cz * 10 + fieldIdx;
            SubLevel sl = new SubLevel {
                cX = cx,
                cZ = cz,
                cF = (byte)fieldIdx,
                id = fieldID,
                type = LevelTypes.SafeHouse
            };
            subLevels.Add(fieldID, sl);
        } else if (fieldType == FIELD_SUBWAY) {
            int fieldID = cx * 1000 + cz * 10 + fieldIdx;
            SubLevel sl = new SubLevel {
                cX = cx,
                cZ = cz,
                cF = (byte)fieldIdx,
                id = fieldID,
                type = LevelTypes.Subway
            };
            subLevels.Add(fieldID, sl);
        } else if (fieldType == FIELD_APPARTMENTS) {
            int fieldID = cx * 1000 + cz * 10 + fieldIdx;
            SubLevel sl = new SubLevel {
                cX = cx,
                cZ = cz,
                cF = (byte)fieldIdx,
                id = fieldID,
                type = LevelTypes.Appartment
            };
            subLevels.Add(fieldID, sl);
        }
    }


    void Start()
    {
        initChunks();
    }


    /// <summary>
    /// Tints the light by player position: x = 600 gives t_x = 1, so red becomes 201/255 and blue
    /// 209/255. Ambient light is half the light colour.
    /// </summary>
    void Update()
    {
        float t_x = PlayerScript.current.transform.position.x / 600f;
        float t_z = PlayerScript.current.transform.position.z / 600f;
        worldLight.color = new Color((200 + t_x) / 255, (200 + t_z) / 255, (210 - t_x) / 255);
        RenderSettings.ambientLight = new Color(worldLight.color.r * 0.5f, worldLight.color.g * 0.5f, worldLight.color.b * 0.5f);


        // Converts world position to chunk cell; for example x = 125 falls in cell 2.
        int px = (int)Mathf.Floor(PlayerScript.current.transform.position.x / 60);
        int pz = (int)Mathf.Floor(PlayerScript.current.transform.position.z / 60);

        // Scans the 5 by 5 block around the player. The inner 3 by 3 block is kept loaded and the
        // outer ring is unloaded.
        for (int cx = px - 2; cx < px + 3; cx++) {
            for (int cz = pz - 2; cz < pz + 3; cz++) {
                if (cx >= 0 && cx < SIZE && cz >= 0 && cz < SIZE) {
                    int dx = Mathf.Abs(px - cx);
                    int dz = Mathf.Abs(pz - cz);

                    Chunk c = chunks[cx, cz];

                    if (dx < 2 && dz < 2) {
                        if (c.instance == null) {
                            GameObject go;
                            if (c.type == ChunkType.Water) {
                                go = Instantiate(specialchunkPrefab_Water, transform);
                            } else if (c.type == ChunkType.Church) {
                                go = Instantiate(specialchunkPrefab_Church, transform);
                            } else {
                                go = Instantiate(chunkPrefabs[c.chunkType], transform);
                            }

                            // Chunk prefabs have their origin at a corner, so cell (cx, cz) sits
                            // at cx*60, cz*60.
                            go.transform.position = new Vector3(cx * 60, 0, cz * 60);

                            int baseFieldID = cx * 1000 + cz * 10;

                            if (c.type == ChunkType.Default) {

                                // The four fields sit at the corners (10,10), (10,50), (50,50) and
                                // (50,10), turned 0, 90, 180 and -90 degrees. Their IDs +0 to +3
                                // follow the same field order as fieldType1 to fieldType4 in
                                // initChunks.
                                GameObject f1 = Instantiate(fieldPrefabs[c.fieldType1], go.transform);
                                f1.transform.localPosition = new Vector3(10, 0, 10);
                                f1.transform.localRotation = Quaternion.Euler(0, 0 * 90, 0);
                                f1.GetComponent<FieldScript>().setLevelID(baseFieldID);


                                GameObject f2 = Instantiate(fieldPrefabs[c.fieldType2], go.transform);
                                f2.transform.localPosition = new Vector3(10, 0, 50);
                                f2.transform.localRotation = Quaternion.Euler(0, 90, 0);
                                f2.GetComponent<FieldScript>().setLevelID(baseFieldID + 1);

                                GameObject f3 = Instantiate(fieldPrefabs[c.fieldType3], go.transform);
                                f3.transform.localPosition = new Vector3(50, 0, 50);
                                f3.transform.localRotation = Quaternion.Euler(0, 2 * 90, 0);
                                f3.GetComponent<FieldScript>().setLevelID(baseFieldID + 2);

                                GameObject f4 = Instantiate(fieldPrefabs[c.fieldType4], go.transform);
                                f4.transform.localPosition = new Vector3(50, 0, 10);
                                f4.transform.localRotation = Quaternion.Euler(0, -90, 0);
                                f4.GetComponent<FieldScript>().setLevelID(baseFieldID + 3);


                                // Per-chunk seed, so cars and boxes come back the same each time
                                // the chunk reloads; for example chunk (3, 7) uses seed 3007.
                                Random.InitState(cx * 1000 + cz);

                                foreach (Vector3 p in carSlots) {
                                    if (Random.Range(0, 10) < 7) {
                                        GameObject o = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)], go.transform);
                                        o.transform.localPosition = p;
                                        o.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
                                    }
                                }

                                foreach (Vector3 p in boxSlots) {
                                    if (Random.Range(0, 10) < 7) {
                                        GameObject o = Instantiate(boxPrefabs[Random.Range(0, boxPrefabs.Length)], go.transform);
                                        o.transform.localPosition = p;
                                        o.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 4) * 90, 0);
                                    }
                                }

                                // Reseeds from the clock so later Random draws do not follow the
                                // chunk seed; the sum only ranges from 0 to 1117.
                                Random.InitState(DateTime.Now.Millisecond + DateTime.Now.Second + DateTime.Now.Minute);

                                foreach (Vector3 p in zombieSlots) {
                                    GameObject s = Instantiate(Prefabs.current.zombieSpawner, go.transform);
                                    s.transform.localPosition = p;
                                    if (c.hasSoldiers) {
                                        s.GetComponent<ZombieSpawnerScript>().spawnerType = ZombieSpawnerTypes.Soldier;
                                    }
                                }
                            }

                            c.instance = go;
                        }
                    } else {
                        if (c.instance != null) {
                            // Drops the zombies from the static registry before destroying the
                            // chunk, so it holds no destroyed objects.
                            ZombieScript[] zombies = c.instance.GetComponentsInChildren<ZombieScript>();
                            foreach (ZombieScript z in zombies) {
                                if (GameScript.currentLevelZombies.ContainsKey(z.id)) {
                                    GameScript.currentLevelZombies.Remove(z.id);
                                }
                            }

                            Destroy(c.instance);
                            c.instance = null;
                        }
                    }
                }
            }
        }


        // Stores the player's city position in the profile every frame.
        PlayerProfile.current.cityPosition = PlayerScript.current.transform.position;
    }


    /// <summary>
    /// Unloads every loaded chunk with the same zombie cleanup as Update; the next Update reloads
    /// the chunks near the player.
    /// </summary>
    public void UnloadAllChunks() {
        for (byte x = 0; x < SIZE; x++) {
            for (byte z = 0; z < SIZE; z++) {
                Chunk c = chunks[x, z];

                if (c.instance != null) {
                    ZombieScript[] zombies = c.instance.GetComponentsInChildren<ZombieScript>();
                    foreach (ZombieScript zombie in zombies) {
                        if (GameScript.currentLevelZombies.ContainsKey(zombie.id)) {
                            GameScript.currentLevelZombies.Remove(zombie.id);
                        }
                    }

                    Destroy(c.instance);
                    c.instance = null;
                }
            }
        }
    }

}



/// <summary>
/// Per-cell data from initChunks; instance is null while the chunk is not in the scene.
/// </summary>
public class Chunk {
    public byte x, z;
    public byte chunkType;
    public byte fieldType1, fieldType2, fieldType3, fieldType4;
    public bool hasSoldiers;
    public GameObject instance;
    public ChunkType type;

    /// <summary>
    /// Same ID formula as checkFieldLevel and Update.
    /// </summary>
    public int GetFieldID(int fieldIndex) {
        return x * 1000 + z * 10 + fieldIndex;
    }
    /// <summary>
    /// Returns the ID of the first field with this type, or -1 when none has it. Church and water
    /// chunks always give -1, as they register no sub-levels.
    /// </summary>
    public int GetFieldIDByType(int fieldType) {
        if (type != ChunkType.Default)
            return -1;
        // Checks fields in order 0 to 3, so when several match, the lowest index is returned.
        if (fieldType1 == fieldType) {
            return GetFieldID(0);
        }
        if (fieldType2 == fieldType) {
            return GetFieldID(1);
        }
        if (fieldType3 == fieldType) {
            return GetFieldID(2);
        }
        if (fieldType4 == fieldType) {
            return GetFieldID(3);
        }

        return -1;
    }
}
