using System;
using System.Collections;
using UnityEngine;

public class ZombieScript : MonoBehaviour
{
    public ZombieTypes type;
    public int questID = -1;
    public bool isNetworkControlled;
    public int id = -1;
    public int networkPlayerID = -1;
    public float health = 100f;
    public float maxHealth = 100f;
    public int level = 1;
    public GameObject presentation;
    public GameObject[] presentation_bodies;
    public GameObject[] presentation_heads;
    private Rigidbody rb;
    public AudioSource audio_attention;
    public AudioSource audio_attack;
    public AudioSource audio_death;
    private float attackTimer;
    private float idleTimer;
    private float walkTimer;
    private float blockedTimer;
    private Vector3 spawnPosition;
    private IPlayer targetPlayer;
    private Vector3 targetIdle;
    private ZombieAnimation lastAnimation;
    public ZombieAnimation currentAnimation;
    private Animator anim;
    private UnityEngine.Animation animSpecial;

    /// <summary>
    /// Any health at or below 0 counts as dead, including the exact 0 set by a critical.
    /// </summary>
    public bool isDead() => health <= 0.0;

    public IPlayer getTargetPlayer() => targetPlayer;

    public void setTargetPlayer(IPlayer t) => targetPlayer = t;

    public Vector3 getTargetPosition()
    {
        return targetPlayer != null
            ? targetPlayer.getPosition()
            : targetIdle;
    }

    public void setTargetPosition(Vector3 p) => targetIdle = p;

    public void ResetHealth()
    {
        // Base health is 25 per level, with per-type multipliers. For example, a level 3 Clown
        // gets 300 and a level 2 Pharao gets 1000.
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
        // The spawn point moves to the current position, so wandering re-centres here.
        spawnPosition = transform.position;
    }

    private void Start()
    {
        if (type == ZombieTypes.Default || type == ZombieTypes.Soldier)
            anim = presentation.GetComponent<Animator>();
        else
            animSpecial = presentation.GetComponent<UnityEngine.Animation>();
        rb = ((Component) this).GetComponent<Rigidbody>();
        spawnPosition = ((Component) this).transform.position;
        targetIdle = spawnPosition;
        // The int Random.Range gives 1..19 seconds of initial idle, which staggers zombies spawned
        // together.
        idleTimer = UnityEngine.Random.Range(1, 20);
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
        // The upper bound is exclusive, so the result is 0..Length-1. The unchosen variants are
        // destroyed rather than just hidden.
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
                UnityEngine.Object.Destroy(presentation_heads[index]);
            }
        }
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
        float closestDistance = 60f;
        foreach (IPlayer networkPlayer in NetworkScript.current.networkPlayers)
        {
            if (networkPlayer.isEnabled())
            {
                Vector3 offset = networkPlayer.getPosition() - transform.position;
                float distance = offset.magnitude;
                float angle = Vector3.Angle(transform.forward, Vector3.Normalize(offset));
                // Types other than Default notice a player in any direction within 10. Default
                // needs the player within 3, or within 10 and inside a 45° cone ahead. The last
                // qualifying player replaces any earlier one, whatever the distance.
                if ((double) distance < 10.0 && type != ZombieTypes.Default)
                {
                    player = networkPlayer;
                    closestDistance = distance;
                }
                else if ((double) distance < 3.0 || (double) distance < 10.0 && (double) angle < 45.0)
                {
                    player = networkPlayer;
                    closestDistance = distance;
                }
            }
        }
        // The local player is checked after the network players, so it overrides any network pick
        // that qualifies.
        if (PlayerScript.current.isEnabled())
        {
            IPlayer current = PlayerScript.current;
            Vector3 offset = current.getPosition() - transform.position;
            float magnitude = offset.magnitude;
            float angle = Vector3.Angle(transform.forward, Vector3.Normalize(offset));
            if ((double) magnitude < 10.0 && type != ZombieTypes.Default)
            {
                player = current;
                closestDistance = magnitude;
            }
            else if ((double) magnitude < 3.0 || (double) magnitude < 10.0 && (double) angle < 45.0)
            {
                player = current;
                closestDistance = magnitude;
            }
        }
        if (player != null)
            audio_attention.Play();
        return player;
    }

    private void Update()
    {
        if (health <= 0)
            return;
        // Pinning the idle timer keeps a networked zombie from ever choosing a new wander point of
        // its own.
        if (isNetworkControlled)
            idleTimer = 10f;
        // The visuals are hidden beyond 60 from the local player, but the AI keeps running.
        presentation.SetActive((double) Vector3.Distance(((Component) PlayerScript.current).transform.position, transform.position) < 60.0);
        if (targetPlayer == null)
            targetPlayer = findTargetPlayer();
        else if (!targetPlayer.isEnabled() || (double) Vector3.Distance(targetPlayer.getPosition(), transform.position) > 12.0)
            targetPlayer = null;
        if (type == ZombieTypes.Pharao || type == ZombieTypes.Athlete)
            update_Pharao_Athlete();
        else if (type == ZombieTypes.Soldier)
            update_Soldier();
        else
            update_Default();
    }

    private void update_Default()
    {
        float velocityY = rb.velocity.y;
        Vector3 move = Vector3.zero;
        if ((double) blockedTimer > 0.0)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float magnitude = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 position = targetPlayer.getPosition();
            position.y = transform.position.y;
            transform.LookAt(position, Vector3.up);
            if ((double) magnitude > 1.2 && (double) attackTimer <= 0.0)
            {
                // Movement is blocked while the attack timer runs, so after a swing the zombie
                // stays put for 1 s even if the player steps away.
                move = transform.forward * (type == ZombieTypes.Chainsaw ? 2.5f : 3f);
                setAnimation(ZombieAnimation.Run, false);
            }
            else
            {
                if ((double) attackTimer <= 0.0)
                {
                    setAnimation(ZombieAnimation.Attack, true);
                    attackTimer = 1f;
                    StartCoroutine(hitPlayer(targetPlayer));
                    audio_attack.Play();
                }
                else
                    setAnimation(ZombieAnimation.Attack, false);
                // The timer only counts down while a target exists and the zombie is in this
                // branch.
                attackTimer -= Time.deltaTime;
            }
        }
        else if ((double) Vector3.Distance(targetIdle, transform.position) < 0.20000000298023224 || (double) walkTimer <= 0.0)
        {
            // The zombie idles when it is within 0.2 of the wander point, or once the 5 s walk
            // budget is spent, so a blocked path cannot trap it walking forever.
            if ((double) idleTimer <= 0.0)
            {
                idleTimer = UnityEngine.Random.Range(1, 20);
                // The wander point is up to ±2 on x and z around the spawn point. The y offset is
                // 0, and height is flattened before LookAt.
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
            move = transform.forward * 1f;
            setAnimation(ZombieAnimation.Walk, false);
            walkTimer -= Time.deltaTime;
        }
        // Only the horizontal velocity is set directly. The vertical part is carried over so
        // gravity and falling still act.
        move.y = velocityY;
        rb.velocity = move;
    }

    private void update_Pharao_Athlete()
    {
        float velocityY = rb.velocity.y;
        Vector3 move = Vector3.zero;
        if ((double) blockedTimer > 0.0)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float magnitude = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 position = targetPlayer.getPosition();
            position.y = transform.position.y;
            transform.LookAt(position, Vector3.up);
            // There is a 3 s cooldown. For the first 0.5 s (timer 3 down to 2.5) it stands in the
            // attack pose. After that it runs again until it is within 1.2. It also runs whenever
            // the target is beyond 7, so a ranged attack is only started from 7 or closer.
            if ((double) magnitude > 7.0 || (double) attackTimer < 2.5 && (double) magnitude > 1.2000000476837158 && (double) attackTimer > 0.0)
            {
                move = transform.forward * 2.5f;
                setAnimation(ZombieAnimation.Run, false);
            }
            else if ((double) attackTimer <= 0.0)
            {
                setAnimation(ZombieAnimation.Attack, true);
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
            attackTimer -= Time.deltaTime;
        }
        else if ((double) Vector3.Distance(targetIdle, transform.position) < 0.20000000298023224 || (double) walkTimer <= 0.0)
        {
            if ((double) idleTimer <= 0.0)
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
            move = transform.forward * 1f;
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
        if ((double) blockedTimer > 0.0)
        {
            setAnimation(ZombieAnimation.Damage, false);
            blockedTimer -= Time.deltaTime;
        }
        else if (targetPlayer != null)
        {
            float magnitude = (targetPlayer.getPosition() - transform.position).magnitude;
            Vector3 position = targetPlayer.getPosition();
            position.y = transform.position.y;
            transform.LookAt(position, Vector3.up);
            // Same timing as the Pharao/Athlete loop, but between shots it closes only to 5. The
            // soldier therefore tends to hold a range of 5 to 7 instead of stepping into melee.
            if ((double) magnitude > 7.0 || (double) attackTimer < 2.5 && (double) magnitude > 5.0 && (double) attackTimer > 0.0)
            {
                move = transform.forward * 2.5f;
                setAnimation(ZombieAnimation.Run, false);
            }
            else if ((double) attackTimer <= 0.0)
            {
                setAnimation(ZombieAnimation.Attack, true);
                attackTimer = 3f;
                StartCoroutine(hitPlayer_Soldier(targetPlayer));
                audio_attack.Play();
            }
            else
                setAnimation(ZombieAnimation.Attack, false);
            attackTimer -= Time.deltaTime;
        }
        else if ((double) Vector3.Distance(targetIdle, transform.position) < 0.20000000298023224 || (double) walkTimer <= 0.0)
        {
            if ((double) idleTimer <= 0.0)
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
            move = transform.forward * 1f;
            setAnimation(ZombieAnimation.Walk, false);
            walkTimer -= Time.deltaTime;
        }
        move.y = velocityY;
        rb.velocity = move;
    }

    private IEnumerator hitPlayer(IPlayer pl)
    {
        // The 0.3 s delay lines the damage up with the swing animation. The attack is not
        // re-checked for distance afterwards.
        yield return (object) new WaitForSeconds(0.3f);
        Debug.Log((object) "HIT!");
        if (type == ZombieTypes.Clown)
        {
            // This is a 50 % chance to shock. The damage range's upper bound is exclusive: a level
            // 2 clown deals 0..19.
            bool shock = UnityEngine.Random.Range(0, 2) == 0;
            pl.hit(UnityEngine.Random.Range(0, level * 5 * 2), shock);
            if (shock)
                UnityEngine.Object.Destroy((UnityEngine.Object) UnityEngine.Object.Instantiate(Prefabs.current.effects_electroShock, pl.getPosition() + Vector3.up, Quaternion.identity), 2f);
        }
        else if (type == ZombieTypes.Athlete)
            pl.hit(UnityEngine.Random.Range(0, level * 5 * 2), false);
        else if (type == ZombieTypes.Chainsaw)
            pl.hit(UnityEngine.Random.Range(0, level * 5 * 4), false);
        else if (type == ZombieTypes.Pharao)
            pl.hit(UnityEngine.Random.Range(0, level * 5), false);
        else
            pl.hit(UnityEngine.Random.Range(0, level * 5), false);
    }

    private IEnumerator hitPlayer_Soldier(IPlayer pl)
    {
        yield return (object) new WaitForSeconds(0.1f);
        pl.hit(UnityEngine.Random.Range(0, level * 5), false);
        // The muzzle effect spawns one unit ahead of and one unit above the zombie's origin.
        GameObject gameObject = UnityEngine.Object.Instantiate(Prefabs.current.effects_gunBurst, ((Component) this).transform.position + ((Component) this).transform.forward + ((Component) this).transform.up, ((Component) this).transform.rotation);
        UnityEngine.Object.Destroy((UnityEngine.Object) gameObject, 0.5f);
    }

    private IEnumerator hitPlayer_pharao(IPlayer pl)
    {
        yield return (object) new WaitForSeconds(0.3f);
        if (targetPlayer != null)
        {
            GameObject temp = UnityEngine.Object.Instantiate(Prefabs.current.effects_pharaoBurst);
            temp.transform.position = ((Component) this).transform.position + Vector3.up;
            temp.transform.rotation = ((Component) this).transform.rotation;
            UnityEngine.Object.Destroy((UnityEngine.Object) temp, 2f);
            Ray ray = new Ray(((Component) this).transform.position + Vector3.up, ((Component) this).transform.forward);
            this.StartCoroutine(this.hitPlayer_pharao_hit(this.targetPlayer, ray));
        }
    }

    private IEnumerator hitPlayer_athlete(IPlayer pl)
    {
        yield return (object) new WaitForSeconds(0.3f);
        if (targetPlayer != null)
        {
            if ((double) Vector3.Distance(targetPlayer.getPosition(), ((Component) this).transform.position) < 1.2000000476837158)
            {
                pl.hit(UnityEngine.Random.Range(0, level * 5 * 2), false);
                // A melee hit shortens the remaining cooldown to 0.7 s. Out of melee range, a ball
                // is thrown from just right of the chest instead.
                attackTimer = 0.7f;
            }
            else
            {
                BasketballScript component = UnityEngine.Object.Instantiate(Prefabs.current.zombie_Ball).GetComponent<BasketballScript>();
                component.Setup(((Component) this).transform.position + Vector3.up + ((Component) this).transform.right * 0.5f, pl, UnityEngine.Random.Range(0, level * 5 * 2));
            }
        }
    }

    private IEnumerator hitPlayer_pharao_hit(IPlayer pl, Ray ray)
    {
        yield return (object) new WaitForSeconds(0.3f);
        RaycastHit hit;
        // The ray was fixed 0.3 s before this, when the burst spawned. The hit counts only if the
        // first collider within 12 m on the Default or Player layers is tagged "Player", so level
        // geometry on the Default layer can block the shot.
        if (Physics.Raycast(ray, out hit, 12f, LayerMask.GetMask("Default", "Player")) && ((Component) hit.collider).gameObject.tag == "Player")
            pl.hit(UnityEngine.Random.Range(0, level * 5 * 3), false);
    }

    public void hit(float damage, bool numb, bool critical)
    {
        FlyingTextScript.Show("-" + damage.ToString(), Color.red, transform.position + new Vector3(0.0f, 2f, 0.0f));
        health -= damage;
        if (critical)
        {
            FlyingTextScript.Show("critical", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
            // Same rule as the weapon overload: a critical sets health to 0 regardless of damage.
            health = 0.0f;
        }
        if (health <= 0.0)
        {
            ((Collider) ((Component) this).gameObject.GetComponent<CapsuleCollider>()).enabled = false;
            ((Collider) ((Component) this).gameObject.GetComponent<SphereCollider>()).enabled = false;
            UnityEngine.Object.Destroy((UnityEngine.Object) rb);
            audio_death.Play();
            setAnimation(ZombieAnimation.Death, true);
            // This overload always adds to SharedXP and grants no loot or quest progress.
            lock (LANMultiplayerScript.SharedXPLock) LANMultiplayerScript.SharedXP += level;
            if (GameScript.currentLevelZombies.ContainsKey(id))
                GameScript.currentLevelZombies.Remove(id);
            UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) this).gameObject, 5f);
        }
        else
        {
            if (!numb)
                return;
            blockedTimer = 2f;
            setAnimation(ZombieAnimation.Damage, true);
            FlyingTextScript.Show("numbed", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        }
    }

    public void hit(Weapon weapon)
    {
        float damage = weapon.GetDamage();
        if (weapon.isGun)
            damage *= (float) (1.0 + (double) PlayerProfile.current.skill_guns * 0.05000000074505806);
        else
            damage *= (float) (1.0 + (double) PlayerProfile.current.skill_melee * 0.05000000074505806);
        // The int Random.Range is 1..100 inclusive, so a chance of 0 never procs and 100 always
        // does.
        bool knockOut = UnityEngine.Random.Range(1, 101) <= weapon.GetChance_KnockOut();
        bool isCritical = UnityEngine.Random.Range(1, 101) <= weapon.GetChance_Critical();
        FlyingTextScript.Show("-" + damage.ToString(), Color.red, transform.position + new Vector3(0.0f, 2f, 0.0f));
        if (isCritical)
            FlyingTextScript.Show("critical", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        else if (knockOut)
            FlyingTextScript.Show("numbed", new Color(0.7f, 0.0f, 0.4f), transform.position + new Vector3(0.0f, 1f, 0.0f));
        // In networked play the local health is not changed here. The hit is forwarded, and the
        // damage, critical and numb results travel with it, so every peer applies the same rolled
        // values.
        if (isNetworkControlled)
        {
            // Index 0 queues the hit as incoming for the owning peer. Any other index records it
            // in its own player data, keyed by zombie id and owner.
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
            // A critical kills outright whatever the damage. Knock-out is only applied below if
            // the zombie survives.
            if (isCritical)
                health = 0.0f;
            if (health <= 0)
            {
                ((Collider) ((Component) this).gameObject.GetComponent<CapsuleCollider>()).enabled = false;
                ((Collider) ((Component) this).gameObject.GetComponent<SphereCollider>()).enabled = false;
                // Update returns early once health is at or below 0, so the destroyed Rigidbody is
                // never read again. The object lives 5 more seconds so the death sound and
                // animation can finish.
                UnityEngine.Object.Destroy((UnityEngine.Object) rb);
                audio_death.Play();
                setAnimation(ZombieAnimation.Death, true);
                LootBoxScript.LootZombie(transform.position);
                if (LANMultiplayerScript.IsMultiplayer)
                    lock (LANMultiplayerScript.SharedXPLock) LANMultiplayerScript.SharedXP += level;
                else if (PlayerProfile.current.AddXP(level))
                    GuiScript.current.ShowAlert("LEVEL UP!");
                if (questID >= 0)
                {
                    Quest quest = (Quest) null;
                    // If several active quests share questID, the last match wins. Only step 0 is
                    // advanced.
                    foreach (Quest activeQuest in PlayerProfile.current.activeQuests)
                    {
                        if (activeQuest.id == questID)
                            quest = activeQuest;
                    }
                    if (quest != null && quest.questStep == 0)
                    {
                        // Quest id 0 advances the story instead of its own step.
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
                UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) this).gameObject, 5f);
            }
            else
            {
                if (!knockOut)
                    return;
                blockedTimer = 2f;
                setAnimation(ZombieAnimation.Damage, true);
            }
        }
    }

    /// <summary>
    /// This is a depth-first search that includes target itself. It returns the first transform
    /// with a matching name, or null if none matches.
    /// </summary>
    public static Transform Search(Transform target, string name)
    {
        if (((UnityEngine.Object) target).name == name)
            return target;
        for (int index = 0; index < target.childCount; ++index)
        {
            Transform found = ZombieScript.Search(target.GetChild(index), name);
            if ((UnityEngine.Object) found != (UnityEngine.Object) null)
                return found;
        }
        return (Transform) null;
    }

    public void setAnimation(ZombieAnimation charAnim, bool forceRestart = false)
    {
        currentAnimation = charAnim;
        // Default and Soldier use an Animator, and other types use legacy Animation, as chosen in
        // Start. Animator state names are the lowercased enum name, with random variant suffixes
        // attack1-2, death1-3 and idle1-3.
        if ((UnityEngine.Object) anim != (UnityEngine.Object) null)
        {
            if (forceRestart)
            {
                // Passing layer 0 with normalized time 0 restarts the state from its beginning,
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
                // A non-forced call is ignored while the same animation is already the last one
                // played, so per-frame calls keep the clip running.
                if (lastAnimation == currentAnimation)
                    return;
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
            // The legacy clips use "die1" for Death and reuse "walk" for Run.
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
