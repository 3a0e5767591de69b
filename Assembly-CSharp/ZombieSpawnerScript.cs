using UnityEngine;

public class ZombieSpawnerScript : MonoBehaviour
{
    public ZombieSpawnerTypes spawnerType; //basic mixes in special zombies by player level, soldier spawns only soldiers, others spawn only special types

    public int getID()
    {
        // Packs the rounded spawner position and the local network index into one key, e.g. x=12,
        // z=34, index 2 gives 1200000+340+2 = 1200342.
        return Mathf.RoundToInt(transform.position.x) * 100000 + Mathf.RoundToInt(transform.position.z) * 10 + NetworkScript.current.playerNetworkIndex;
    }

    private void Update()
    {
        if (Vector3.Distance(transform.position, PlayerScript.current.transform.position) < 45)
                {
            if (Random.Range(0, 10) < 5) //50% chance to spawn a zombie - more spread and still not predictable
            {
                spawnZombie();
            }
            // The spawner is destroyed after a single roll, so each spot gets only one 50% chance.
            Destroy(gameObject);
        }
    }

    private void spawnZombie()
    {

        int prefabIndex = Random.Range(0, 10);
        if (spawnerType == ZombieSpawnerTypes.Basic) //default spawners have minimum levels for the special types
        {
            // Each special branch below rolls its own 1-in-15 chance in order, so a later type is
            // only reached when every earlier roll misses.
            if (PlayerProfile.current.playerLevel < 2)
            {
                prefabIndex = Random.Range(0, 10); //only normal zombies - the special types are "hidden" for the 1st level
            }
            else if (Random.Range(0, 15) == 5 && PlayerProfile.current.playerLevel > 1)
            {
                prefabIndex = 10; //the Clown
            }
            else if (Random.Range(0, 15) == 5 && PlayerProfile.current.playerLevel > 4)
            {
                prefabIndex = 11; //the Athlete
            }
            else if (Random.Range(0, 15) == 5 && PlayerProfile.current.playerLevel > 9)
            {
                prefabIndex = 12; //the Chainsaw
            }
            else if (Random.Range(0, 15) == 5 && PlayerProfile.current.playerLevel > 14)
            {
                prefabIndex = 13; //the Pharao
            }
        }
        else if (spawnerType == ZombieSpawnerTypes.Soldier) //soldier always spawns Russian zombies
        {
            prefabIndex = 14;
        }
        else //special zombie spawner
        {
            // The integer upper bound is exclusive, giving 10 to 13, so the soldier prefab at 14
            // never comes from here.
            prefabIndex = Random.Range(10, 14); //only special types
        }
        Vector3 offset = Vector3.zero;
        if (NetworkScript.current.networkEnabled)
        {
            // Each player index gets a different diagonal offset, so zombies spawned at one spot
            // by different players don't overlap.
            if (NetworkScript.current.playerNetworkIndex == 1)
                offset = new Vector3(0.6f, 0, 0.6f);
            else if (NetworkScript.current.playerNetworkIndex == 2)
                offset = new Vector3(-0.6f, 0, 0.6f);
            else if (NetworkScript.current.playerNetworkIndex == 3)
                offset = new Vector3(0.6f, 0, -0.6f);
            else
                offset = new Vector3(-0.6f, 0, -0.6f);
        }
        bool closeToPlayer = false;
        int playerIndex = 0;
        foreach (var playerData in NetworkScript.current.playerData)
        { //checks distance to the other players so there are no spawns nearby
            // playerIndex follows the list position, so the local player's own entry is skipped.
            if (playerData.enabled && playerData.level == PlayerProfile.current.worldLevel && playerIndex != NetworkScript.current.playerNetworkIndex && Vector3.Distance(transform.position, playerData.position) < 40)
            {
                closeToPlayer = true;
                break;
            }
            playerIndex++;
        }
        if (closeToPlayer == false && GameScript.currentLevelZombies.ContainsKey(getID()) == false) //not too close to player and not marked as spawned already
        {
            GameObject zombieGO = Instantiate(Prefabs.current.zombies[prefabIndex], transform.parent); //each zombie is child of the spawner's parent
            zombieGO.transform.position = transform.position + offset;
            zombieGO.transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
            ZombieScript zombie = zombieGO.GetComponent<ZombieScript>();
            // Range(0, 3) yields 0 to 2 extra levels.
            zombie.level = PlayerProfile.current.playerLevel + Random.Range(0, 3); //randomly generated zombie level - +0 to +2 to player
            zombie.id = getID();
            GameScript.currentLevelZombies.Add(zombie.id, zombie); //registers this new zombie - we'll need it for multiplayer and respawn prevention
        }
    }

    public static int GetPrefabIndexByType(ZombieTypes type)
    {
        if (type == ZombieTypes.Clown)
            return 10;
        if (type == ZombieTypes.Athlete)
            return 11;
        if (type == ZombieTypes.Chainsaw)
            return 12;
        if (type == ZombieTypes.Pharao)
            return 13;
        if (type == ZombieTypes.Soldier)
            return 14;
        // Types without their own prefab get a random normal zombie from 0 to 9.
        return Random.Range(0, 10);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 1);
    }
}
