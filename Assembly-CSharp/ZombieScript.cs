/*
 * Drives one zombie enemy: it picks a random head and body, wanders near its spawn point, notices
 * players by distance and view cone, chases and attacks them, and reacts to damage until it dies.
 * Update runs each frame, refreshes the target, then hands off to one of three per-type movement
 * routines. Those routines share the attack, idle, walk and blocked timers and write the Rigidbody
 * velocity. Attacks start coroutines that deal delayed damage through IPlayer.hit. The two hit
 * overloads lower health, stun, or run the death sequence, which gives XP, loot and quest
 * progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZombieScript : MonoBehaviour
{
    /// <summary>
    /// Selects the health table, the movement routine, the attack coroutine and the animation
    /// backend (Animator or legacy Animation).
    /// </summary>
    public ZombieTypes type;
    /// <summary>
    /// A negative value means killing this zombie advances no quest; otherwise it is matched
    /// against PlayerProfile active quest ids.
    /// </summary>
    public int questID = -1;
    /// <summary>
    /// When set, weapon hits are forwarded through NetworkScript instead of lowering local health,
    /// and the wander timer is pinned each frame.
    /// </summary>
    public bool isNetworkControlled;
    /// <summary>
    /// Key of this zombie in GameScript.currentLevelZombies; it is also sent with network hits.
    /// </summary>
    public int id = -1;
    /// <summary>
    /// Index into NetworkScript.current.playerData for the player that owns this zombie on the
    /// network.
    /// </summary>
    public int networkPlayerID = -1;
    public float health = 100f;
    public float maxHealth = 100f;
    /// <summary>
    /// Scales max health, every damage roll and the XP granted on death.
    /// </summary>
    public int level = 1;
    /// <summary>
    /// Shown only while the local player is within 60 units; Start reads its Animator or Animation
    /// component from it.
    /// </summary>
    public GameObject presentation;
    /// <summary>
    /// Start keeps one random entry of each of these arrays and destroys the rest.
    /// </summary>
    public GameObject[] presentation_bodies;
    public GameObject[] presentation_heads;
    private Rigidbody rb;
    public AudioSource audio_attention;
    public AudioSource audio_attack;
    public AudioSource audio_death;
    /// <summary>
    /// While positive, the zombie is mid-attack or cooling down; each attack sets it to 1 (default
    /// routine) or 3 (other routines).
    /// </summary>
    private float attackTimer;
    /// <summary>
    /// Seconds to stand still before picking a new wander point; it is drawn from 1..19 because int
    /// Random.Range excludes the upper bound.
    /// </summary>
    private float idleTimer;
    /// <summary>
    /// Upper limit on how long the zombie walks toward a wander point, so it gives up on points it
    /// cannot reach.
    /// </summary>
    private float walkTimer;
    /// <summary>
    /// Stun time set by a numbing or knock-out hit; while positive the zombie does not move or
    /// attack.
    /// </summary>
    private float blockedTimer;
    /// <summary>
    /// Anchor for wandering: new idle targets are chosen within ±2 units of it on x and z.
    /// </summary>
    private Vector3 spawnPosition;
    private IPlayer targetPlayer;
    /// <summary>
    /// Wander destination, used when there is no target player.
    /// </summary>
    private Vector3 targetIdle;
    /// <summary>
    /// Last animation actually started; setAnimation compares against it so repeated per-frame
    /// calls don't restart the clip.
    /// </summary>
    private ZombieAnimation lastAnimation;
    public ZombieAnimation currentAnimation;
    private Animator anim;
    private UnityEngine.Animation animSpecial;

    /// <summary>
    /// Zero health counts as dead, which makes Update return early.
    /// </summary>
    public bool isDead() => health <= 0;

    public IPlayer getTargetPlayer() => targetPlayer;

    public void setTargetPlayer(IPlayer player) => targetPlayer = player;

    public Vector3 getTargetPosition()
    {
        // Returns the chased player's position, or the wander point when nothing is targeted.
        return targetPlayer != null
            ? targetPlayer.getPosition()
            : targetIdle;
    }

    public void setTargetPosition(Vector3 position) => targetIdle = position;

    public void ResetHealth()
    {
        // Max health is level times a per-type factor: 25 by default, 100 for Clown and Soldier,
        // 150 Athlete, 200 Chainsaw, 500 Pharao. For example, a level 3 Clown gets 300 and a level
        // 2 Chainsaw gets 400.
        maxHealth = level * 25;
        if (type == ZombieTypes.Clown)
            maxHealth = level * 100;
        else if (type == ZombieTypes.Athlete)
            maxHealth = level * 150;
        else if (type == ZombieTypes.Chainsaw)
            maxHealth = level * 200;
        else if (type == ZombieTypes.Pharao)
            maxHealth = level * 500;
        else if (type == ZombieTypes.Soldier)
            maxHealth = level * 100;
        health = maxHealth;
        // Also moves the wander anchor to the current position, so a reset zombie wanders around
        // where it stands now.
        spawnPosition = transform.position;
    }

    private void Start()
    {
        // Default and Soldier models use an Animator with numbered states; the other types use the
        // legacy Animation component, and setAnimation branches on which one is set.
        if (type == ZombieTypes.Default || type == ZombieTypes.Soldier)
            anim = presentation.GetComponent<Animator>();
        else
            animSpecial = presentation.GetComponent<UnityEngine.Animation>();
        rb = GetComponent<Rigidbody>();
        spawnPosition = transform.position;
        targetIdle = spawnPosition;
        // Random start delay (1..19 s) so zombies spawned together don't all begin wandering at
        // once.
        idleTimer = UnityEngine.Random.Range(1, 20);
        // Same per-type table as ResetHealth.
        maxHealth = level * 25;
        if (type == ZombieTypes.Clown)
            maxHealth = level * 100;
        else if (type == ZombieTypes.Athlete)
            maxHealth = level * 150;
        else if (type == ZombieTypes.Chainsaw)
            maxHealth = level * 200;
        else if (type == ZombieTypes.Pharao)
            maxHealth = level * 500;
        else if (type == ZombieTypes.Soldier)
            maxHealth = level * 100;
        health = maxHealth;
        // int Random.Range gives 0..Length-1; with an empty array it returns 0 and the loop below
        // does nothing.
        int headIndex = UnityEngine.Random.Range(0, presentation_heads.Length);
        for (int index = 0; index < presentation_heads.Length; ++index)
        {
            if (index == headIndex)
            {
                presentation_heads[index].SetActive(true);
            }
            else
            {
                presentation_heads[index].SetActive(false);
                // Unselected variants are destroyed, not just hidden, so only one head stays in
                // the hierarchy.
                UnityEngine.Object.Destroy(presentation_heads[index]);
            }
        }
        // Body choice is independent of the head choice.
        int bodyIndex = UnityEngine.Random.Range(0, presentation_bodies.Length);
        for (int index = 0; index < presentation_bodies.Length; ++index)
        {
            if (index == bodyIndex)
            {
                presentation_bodies[index].SetActive(true);
            }
            else
            {
                presentation_bodies[index].SetActive(false);
                UnityEngine.Object.Destroy(presentation_bodies[index]);
            }
        }
    }

    private IPlayer findTargetPlayer()
    {
        IPlayer player = null;
        // Every enabled network player is checked, then the local player. A later match overwrites
        // an earlier one, so the local player wins whenever it qualifies; otherwise the last
        // qualifying network player wins.
        foreach (IPlayer networkPlayer in NetworkScript.current.networkPlayers)
        {
            if (networkPlayer.isEnabled())
            {
                Vector3 offset = networkPlayer.getPosition() - transform.position;
                float distance = offset.magnitude;
                float angle = Vector3.Angle(transform.forward, Vector3.Normalize(offset));
                // Non-default types notice anyone within 10 units in any direction. Default
                // zombies need the player within 3 units, or within 10 units and inside a 45° cone
                // around their facing.
                if (distance < 10f && type != ZombieTypes.Default)
                {
                    player = networkPlayer;
                }
                else if (distance < 3f || distance < 10f && angle < 45f)
                {
                    player = networkPlayer;
                }
            }
        }
        if (PlayerScript.current.isEnabled())
        {
            IPlayer localPlayer = PlayerScript.current;
            Vector3 offset = localPlayer.getPosition() - transform.position;
            float distance = offset.magnitude;
            float angle = Vector3.Angle(transform.forward, Vector3.Normalize(offset));
            if (distance < 10f && type != ZombieTypes.Default)
            {
                player = localPlayer;
            }
            else if (distance < 3f || distance < 10f && angle < 45f)
            {
                player = localPlayer;
            }
        }
        // The attention sound plays each time a target is found.
        if (player != null)
            audio_attention.Play();
        return player;
    }

    private void Update()
    {
        // Dead zombies skip all logic; this also matters because the death sequence destroys the
        // Rigidbody that the movement routines use.
        if (health <= 0)
            return;
        if (isNetworkControlled)
            idleTimer = 10f;
        // Hides the model beyond 60 units from the local player; the logic below still runs.
        presentation.SetActive(Vector3.Distance(PlayerScript.current.transform.position, transform.position) < 60f);
        // Targets are found within 10 units but dropped only beyond 12. The gap keeps a player
        // near the edge from being found and lost every frame.
        if (targetPlayer == null)
            targetPlayer = findTargetPlayer();
        else if (!targetPlayer.isEnabled() || Vector3.Distance(targetPlayer.getPosition(), transform.position) > 12f)
            targetPlayer = null;
        // Clown, Chainsaw and Default zombies use update_Default.
        if (type == ZombieTypes.Pharao || type == ZombieTypes.Athlete)
            update_Pharao_Athlete();
        else if (type == ZombieTypes.Soldier)
            update_Soldier();
        else
            update_Default();
    }

    private void update_Default()
    {
        // The vertical speed is kept and written back at the end, so gravity and falling still
        // work while x/z are set directly.
        float velocityY = rb.velocity.y;
        Vector3 move = Vector3.zero;
        // Priority order: stunned, then chasing, then standing idle, then walking to the wander
        // point.
        if (blockedTimer > 0f)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float distance = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 lookTarget = targetPlayer.getPosition();
            lookTarget.y = transform.position.y;
            // The look target is flattened to the zombie's own height so it turns only around the
            // vertical axis.
            transform.LookAt(lookTarget, Vector3.up);
            // Runs only when out of reach and not in an attack. Once attackTimer is set to 1, the
            // zombie stays in place for that second even if the player steps away.
            if (distance > 1.2 && attackTimer <= 0f)
            {
                move = transform.forward * (type == ZombieTypes.Chainsaw ? 2.5f : 3f);
                setAnimation(ZombieAnimation.Run, false);
            }
            else
            {
                if (attackTimer <= 0f)
                {
                    // A new attack restarts the clip and starts the delayed damage coroutine;
                    // later frames of the same attack only keep the clip playing.
                    setAnimation(ZombieAnimation.Attack, true);
                    attackTimer = 1f;
                    StartCoroutine(hitPlayer(targetPlayer));
                    audio_attack.Play();
                }
                else
                    setAnimation(ZombieAnimation.Attack, false);
                // Counted down only in this branch, so if the target is lost mid-attack the timer
                // holds its value until a target is found again.
                attackTimer -= Time.deltaTime;
            }
        }
        else if (Vector3.Distance(targetIdle, transform.position) < 0.2f || walkTimer <= 0f)
        {
            if (idleTimer <= 0f)
            {
                idleTimer = UnityEngine.Random.Range(1, 20);
                // Picks a new point within ±2 units of the spawn on x and z, then allows up to 5 s
                // to walk there.
                targetIdle = spawnPosition + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0.0f, UnityEngine.Random.Range(-2f, 2f));
                walkTimer = 5f;
            }
            else
                idleTimer -= Time.deltaTime;
            setAnimation(ZombieAnimation.Idle, false);
        }
        else
        {
            Vector3 idleTarget = targetIdle;
            idleTarget.y = transform.position.y;
            transform.LookAt(idleTarget, Vector3.up);
            // transform.forward has length 1, so wandering moves at 1 unit per second, slower than
            // chasing.
            move = transform.forward;
            setAnimation(ZombieAnimation.Walk, false);
            walkTimer -= Time.deltaTime;
        }
        move.y = velocityY;
        rb.velocity = move;
    }

    private void update_Pharao_Athlete()
    {
        float velocityY = rb.velocity.y;
        Vector3 move = Vector3.zero;
        if (blockedTimer > 0f)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float distance = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 lookTarget = targetPlayer.getPosition();
            lookTarget.y = transform.position.y;
            transform.LookAt(lookTarget, Vector3.up);
            // The zombie runs while the player is farther than 7, or during the cooldown once
            // attackTimer falls below 2.5, to close to 1.2. For example, after an attack sets the
            // timer to 3 it stands for about 0.5 s, then runs in until the timer reaches 0, then
            // attacks again if the player is within 7.
            if (distance > 7f || attackTimer < 2.5f && distance > 1.2f && attackTimer > 0f)
            {
                move = transform.forward * 2.5f;
                setAnimation(ZombieAnimation.Run, false);
            }
            else if (attackTimer <= 0f)
            {
                setAnimation(ZombieAnimation.Attack, true);
                // A 3 s cycle; the Athlete melee coroutine may shorten it to 0.7.
                attackTimer = 3f;
                if (type == ZombieTypes.Pharao)
                    StartCoroutine(hitPlayer_pharao(targetPlayer));
                else if (type == ZombieTypes.Athlete)
                    StartCoroutine(hitPlayer_athlete(targetPlayer));
                else
                    StartCoroutine(hitPlayer(targetPlayer));
                audio_attack.Play();
            }
            else
                setAnimation(ZombieAnimation.Attack, false);
            // Unlike update_Default, the timer counts down on every chase frame, running frames
            // included.
            attackTimer -= Time.deltaTime;
        }
        else if (Vector3.Distance(targetIdle, transform.position) < 0.2f || walkTimer <= 0f)
        {
            if (idleTimer <= 0f)
            {
                idleTimer = UnityEngine.Random.Range(1, 20);
                targetIdle = spawnPosition + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0.0f, UnityEngine.Random.Range(-2f, 2f));
                walkTimer = 5f;
            }
            else
                idleTimer -= Time.deltaTime;
            setAnimation(ZombieAnimation.Idle, false);
        }
        else
        {
            Vector3 idleTarget = targetIdle;
            idleTarget.y = transform.position.y;
            transform.LookAt(idleTarget, Vector3.up);
            move = transform.forward;
            setAnimation(ZombieAnimation.Walk, false);
            walkTimer -= Time.deltaTime;
        }
        move.y = velocityY;
        rb.velocity = move;
    }

    private void update_Soldier()
    {
        float velocityY = rb.velocity.y;
        Vector3 move = Vector3.zero;
        if (blockedTimer > 0f)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float distance = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 lookTarget = targetPlayer.getPosition();
            lookTarget.y = transform.position.y;
            transform.LookAt(lookTarget, Vector3.up);
            // Same scheme as update_Pharao_Athlete, but during cooldown the soldier stops at 5
            // units instead of 1.2, so it keeps its distance and fires from up to 7 units.
            if (distance > 7f || attackTimer < 2.5f && distance > 5f && attackTimer > 0f)
            {
                move = transform.forward * 2.5f;
                setAnimation(ZombieAnimation.Run, false);
            }
            else if (attackTimer <= 0f)
            {
                setAnimation(ZombieAnimation.Attack, true);
                attackTimer = 3f;
                // Damage is dealt after 0.1 s with no range or line-of-sight check.
                StartCoroutine(hitPlayer_Soldier(targetPlayer));
                audio_attack.Play();
            }
            else
                setAnimation(ZombieAnimation.Attack, false);
            attackTimer -= Time.deltaTime;
        }
        else if (Vector3.Distance(targetIdle, transform.position) < 0.2f || walkTimer <= 0f)
        {
            if (idleTimer <= 0f)
            {
                idleTimer = UnityEngine.Random.Range(1, 20);
                targetIdle = spawnPosition + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0.0f, UnityEngine.Random.Range(-2f, 2f));
                walkTimer = 5f;
            }
            else
                idleTimer -= Time.deltaTime;
            setAnimation(ZombieAnimation.Idle, false);
        }
        else
        {
            Vector3 idleTarget = targetIdle;
            idleTarget.y = transform.position.y;
            transform.LookAt(idleTarget, Vector3.up);
            move = transform.forward;
            setAnimation(ZombieAnimation.Walk, false);
            walkTimer -= Time.deltaTime;
        }
        move.y = velocityY;
        rb.velocity = move;
    }

    private IEnumerator hitPlayer(IPlayer player)
    {
        // The damage lands 0.3 s after the swing starts, with no second range check, so a player
        // who has stepped away is still hit.
        yield return new WaitForSeconds(0.3f);
        Debug.Log("HIT!");
        if (type == ZombieTypes.Clown)
        {
            bool shock = UnityEngine.Random.Range(0, 2) == 0;
            // Rolls are exclusive at the top: a level 2 Clown deals 0..19 and shocks half the time
            // (Range(0, 2) yields 0 or 1).
            player.hit(UnityEngine.Random.Range(0, level * 5 * 2), shock);
            if (shock)
                UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(Prefabs.current.effects_electroShock, player.getPosition() + Vector3.up, Quaternion.identity), 2f);
        }
        else if (type == ZombieTypes.Athlete)
            player.hit(UnityEngine.Random.Range(0, level * 5 * 2), false);
        else if (type == ZombieTypes.Chainsaw)
            player.hit(UnityEngine.Random.Range(0, level * 5 * 4), false);
        else if (type == ZombieTypes.Pharao)
            player.hit(UnityEngine.Random.Range(0, level * 5), false);
        else
            player.hit(UnityEngine.Random.Range(0, level * 5), false);
    }

    private IEnumerator hitPlayer_Soldier(IPlayer player)
    {
        yield return new WaitForSeconds(0.1f);
        player.hit(UnityEngine.Random.Range(0, level * 5), false);
        // The muzzle effect appears one unit ahead of and above the soldier and is removed after
        // 0.5 s.
        GameObject burst = UnityEngine.Object.Instantiate(Prefabs.current.effects_gunBurst, transform.position + transform.forward + transform.up, transform.rotation);
        UnityEngine.Object.Destroy(burst, 0.5f);
    }

    private IEnumerator hitPlayer_pharao(IPlayer player)
    {
        yield return new WaitForSeconds(0.3f);
        // Checks the current targetPlayer field, not the argument, so the attack is skipped if the
        // target was dropped during the wind-up.
        if (targetPlayer != null)
        {
            GameObject burst = UnityEngine.Object.Instantiate(Prefabs.current.effects_pharaoBurst);
            burst.transform.position = transform.position + Vector3.up;
            burst.transform.rotation = transform.rotation;
            UnityEngine.Object.Destroy(burst, 2f);
            // The ray is fixed at chest height along the current facing. hitPlayer_pharao_hit uses
            // it 0.3 s later, so a player who leaves that line is missed.
            Ray ray = new Ray(transform.position + Vector3.up, transform.forward);
            StartCoroutine(hitPlayer_pharao_hit(targetPlayer, ray));
        }
    }

    private IEnumerator hitPlayer_athlete(IPlayer player)
    {
        yield return new WaitForSeconds(0.3f);
        if (targetPlayer != null)
        {
            // Within melee range the Athlete strikes directly and sets attackTimer to 0.7, which
            // shortens the cycle from about 2.7 s left to 0.7 s. Farther away it throws a ball
            // instead.
            if (Vector3.Distance(targetPlayer.getPosition(), transform.position) < 1.2f)
            {
                player.hit(UnityEngine.Random.Range(0, level * 5 * 2), false);
                attackTimer = 0.7f;
            }
            else
            {
                BasketballScript ball = UnityEngine.Object.Instantiate(Prefabs.current.zombie_Ball).GetComponent<BasketballScript>();
                // The ball starts half a unit to the right at chest height and carries its own
                // pre-rolled damage (0..level*10-1) and target.
                ball.Setup(transform.position + Vector3.up + transform.right * 0.5f, player, UnityEngine.Random.Range(0, level * 5 * 2));
            }
        }
    }

    private IEnumerator hitPlayer_pharao_hit(IPlayer player, Ray ray)
    {
        yield return new WaitForSeconds(0.3f);
        RaycastHit hit;
        // The beam reaches 12 units and is stopped by the first collider on the Default or Player
        // layer. Damage applies only if that collider is tagged Player, so walls block it. Damage
        // is 0..level*15-1.
        if (Physics.Raycast(ray, out hit, 12f, LayerMask.GetMask("Default", "Player")) && hit.collider.gameObject.tag == "Player")
            player.hit(UnityEngine.Random.Range(0, level * 5 * 3), false);
    }

    /// <summary>
    /// Applies a hit whose damage, stun and critical flags were decided elsewhere. A critical hit
    /// kills outright whatever the damage; the numb flag stuns only if the zombie survives.
    /// </summary>
    public void hit(float damage, bool numb, bool critical)
    {
        FlyingTextScript.Show("-" + damage.ToString(), Color.red, transform.position + new Vector3(0.0f, 2f, 0.0f));
        health -= damage;
        if (critical)
        {
            FlyingTextScript.Show("critical", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
            health = 0.0f;
        }
        if (health <= 0)
        {
            // Disabling both colliders and destroying the Rigidbody stops further physics hits and
            // movement on the corpse.
            gameObject.GetComponent<CapsuleCollider>().enabled = false;
            gameObject.GetComponent<SphereCollider>().enabled = false;
            UnityEngine.Object.Destroy(rb);
            audio_death.Play();
            setAnimation(ZombieAnimation.Death, true);
            // This path only adds XP to the shared multiplayer pool; it grants no loot, profile XP
            // or quest progress.
            lock (LANMultiplayerScript.SharedXPLock) LANMultiplayerScript.SharedXP += level;
            if (GameScript.currentLevelZombies.ContainsKey(id))
                GameScript.currentLevelZombies.Remove(id);
            // Destroyed after 5 s so the death animation and sound can finish.
            UnityEngine.Object.Destroy(gameObject, 5f);
        }
        else
        {
            if (!numb)
                return;
            // A 2 s stun: the movement routines play Damage and stand still until blockedTimer
            // runs out.
            blockedTimer = 2f;
            setAnimation(ZombieAnimation.Damage, true);
            FlyingTextScript.Show("numbed", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        }
    }

    public void hit(Weapon weapon)
    {
        // Each skill point adds 5 % damage: a weapon doing 10 with gun skill 4 deals 10 × 1.2 =
        // 12.
        float damage = weapon.GetDamage();
        if (weapon.isGun)
            damage *= (float) (1.0 + PlayerProfile.current.skill_guns * 0.05000000074505806);
        else
            damage *= (float) (1.0 + PlayerProfile.current.skill_melee * 0.05000000074505806);
        // The int Random.Range is 1..100 inclusive, so a chance of 0 never procs and 100 always
        // does.
        bool knockOut = UnityEngine.Random.Range(1, 101) <= weapon.GetChance_KnockOut();
        bool isCritical = UnityEngine.Random.Range(1, 101) <= weapon.GetChance_Critical();
        // The damage number and the critical or numbed label show right away on every machine,
        // even though a network-controlled zombie's health is not changed here.
        FlyingTextScript.Show("-" + damage.ToString(), Color.red, transform.position + new Vector3(0.0f, 2f, 0.0f));
        if (isCritical)
            FlyingTextScript.Show("critical", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        else if (knockOut)
            FlyingTextScript.Show("numbed", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        if (isNetworkControlled)
        {
            // When this machine's network index is 0, the hit is queued as incoming on the owning
            // player's data. Otherwise it is recorded on this machine's own player data through
            // AddHit. Neither path changes local health.
            if (NetworkScript.current.playerNetworkIndex == 0)
            {
                NetworkPlayerData networkPlayerData = NetworkScript.current.playerData[networkPlayerID];
                NetworkZombieHit networkZombieHit = new NetworkZombieHit();
                networkZombieHit.zombieID = id;
                networkZombieHit.ownerID = networkPlayerID;
                networkZombieHit.damage = damage;
                networkZombieHit.critical = isCritical;
                networkZombieHit.numb = knockOut;
                networkPlayerData.AddIncomingHit(networkZombieHit);
            }
            else
            {
                NetworkPlayerData playerData = NetworkScript.current.playerData[NetworkScript.current.playerNetworkIndex];
                playerData.AddHit(id, networkPlayerID, damage, knockOut, isCritical);
            }
        }
        else
        {
            health -= damage;
            if (isCritical)
                health = 0.0f;
            if (health <= 0)
            {
                gameObject.GetComponent<CapsuleCollider>().enabled = false;
                gameObject.GetComponent<SphereCollider>().enabled = false;
                UnityEngine.Object.Destroy(rb);
                audio_death.Play();
                setAnimation(ZombieAnimation.Death, true);
                // Loot and quest updates happen only on this local path, not in the other hit
                // overload.
                LootBoxScript.LootZombie(transform.position);
                // In multiplayer the level goes to the shared XP pool under its lock. In single
                // player it goes to the profile, and AddXP returning true shows the level-up
                // alert.
                if (LANMultiplayerScript.IsMultiplayer)
                    lock (LANMultiplayerScript.SharedXPLock) LANMultiplayerScript.SharedXP += level;
                else if (PlayerProfile.current.AddXP(level))
                    GuiScript.current.ShowAlert("LEVEL UP!");
                if (questID >= 0)
                {
                    Quest quest = null;
                    // No break: if several active quests share the id, the last one is used.
                    foreach (Quest activeQuest in PlayerProfile.current.activeQuests)
                    {
                        if (activeQuest.id == questID)
                            quest = activeQuest;
                    }
                    // Progress happens only at quest step 0, so later kills for the same quest do
                    // nothing. Quest 0 advances the story; other quests move to their next step.
                    if (quest != null && quest.questStep == 0)
                    {
                        if (quest.id == 0)
                        {
                            Story.current.NextQuest();
                            GuiScript.current.ShowAlert(quest.title);
                        }
                        else
                        {
                            ++quest.questStep;
                            GuiScript.current.ShowAlert(Localizer.msg_questsolved);
                        }
                    }
                }
                if (GameScript.currentLevelZombies.ContainsKey(id))
                    GameScript.currentLevelZombies.Remove(id);
                UnityEngine.Object.Destroy(gameObject, 5f);
            }
            else
            {
                // A surviving target is stunned only when the knock-out roll succeeded.
                if (!knockOut)
                    return;
                blockedTimer = 2f;
                setAnimation(ZombieAnimation.Damage, true);
            }
        }
    }

    /// <summary>
    /// Depth-first search that checks the node itself before its children in order, and returns the
    /// first transform whose name matches, or null if none does.
    /// </summary>
    public static Transform Search(Transform target, string name)
    {
        if (target.name == name)
            return target;
        for (int index = 0; index < target.childCount; ++index)
        {
            Transform found = Search(target.GetChild(index), name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Sets currentAnimation on every call. Without forceRestart, a call repeating the last
    /// animation does nothing, so the movement routines can call it every frame.
    /// </summary>
    public void setAnimation(ZombieAnimation charAnim, bool forceRestart = false)
    {
        currentAnimation = charAnim;
        if (anim != null)
        {
            if (forceRestart)
            {
                // Animator state names are the lowercase enum name plus a random variant:
                // attack1..2, or death1..3 and idle1..3, because int Random.Range excludes the
                // upper bound. Forcing uses layer 0 at normalized time 0, so the state restarts
                // even if it is already playing.
                if (currentAnimation == ZombieAnimation.Attack)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 3), 0.001f, 0, 0f);
                else if (currentAnimation == ZombieAnimation.Death)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 4), 0.001f, 0, 0f);
                else if (currentAnimation == ZombieAnimation.Idle)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 4), 0.001f, 0, 0f);
                else
                    anim.CrossFade(currentAnimation.ToString().ToLower(), 0.001f, 0, 0f);
                lastAnimation = currentAnimation;
            }
            else
            {
                if (lastAnimation == currentAnimation)
                    return;
                // Same naming as above, but the crossfade keeps the state's current playback time.
                if (currentAnimation == ZombieAnimation.Attack)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 3), 0.001f);
                else if (currentAnimation == ZombieAnimation.Death)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 4), 0.001f);
                else if (currentAnimation == ZombieAnimation.Idle)
                    anim.CrossFade(currentAnimation.ToString().ToLower() + UnityEngine.Random.Range(1, 4), 0.001f);
                else
                    anim.CrossFade(currentAnimation.ToString().ToLower(), 0.001f);
                lastAnimation = currentAnimation;
            }
        }
        else if (forceRestart)
        {
            // Legacy clips are named differently: Death plays "die1" and Run reuses "walk". The
            // forced branch does not update lastAnimation, so the next unforced call with the same
            // value crossfades once more and then records it.
            if (currentAnimation == ZombieAnimation.Death)
                animSpecial.CrossFade("die1", 0.1f, PlayMode.StopAll);
            else if (currentAnimation == ZombieAnimation.Run)
                animSpecial.CrossFade("walk", 0.1f, PlayMode.StopAll);
            else
                animSpecial.CrossFade(currentAnimation.ToString().ToLower(), 0.1f, PlayMode.StopAll);
        }
        else
        {
            if (lastAnimation == currentAnimation)
                return;
            // The same clip mapping is used for unforced changes on the legacy Animation
            // component.
            if (currentAnimation == ZombieAnimation.Death)
                animSpecial.CrossFade("die1", 0.1f, PlayMode.StopAll);
            else if (currentAnimation == ZombieAnimation.Run)
                animSpecial.CrossFade("walk", 0.1f, PlayMode.StopAll);
            else
                animSpecial.CrossFade(currentAnimation.ToString().ToLower(), 0.1f, PlayMode.StopAll);
            lastAnimation = currentAnimation;
        }
    }
}
