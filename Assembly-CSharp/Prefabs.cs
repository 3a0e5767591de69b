/*
 * Holds prefab references for other scripts to instantiate through the static current, such as
 * PlayerScript's hit effects and muzzle flash; current is set in Awake, and again in Start.
 */
using UnityEngine;

public class Prefabs : MonoBehaviour
{
    public static Prefabs current;

    public GameObject flyingText;
    public GameObject gateMarker;
    public GameObject zombieSpawner;
    public GameObject zombieSpawnerSpecial;
    public GameObject zombie_Ball;
    public GameObject effects_zombieHitSplash;
    public GameObject effects_playerHitSplash;
    public GameObject effects_gunBurst;
    public GameObject effects_pharaoBurst;
    public GameObject effects_electroShock;
    public GameObject lootbox_quest;
    public GameObject npc;

    public GameObject[] zombies;

    void Awake ()
    {
        current = this;
    }


    // Use this for initialization
    void Start () {
        current = this;
    }
	
}
