/*
 * Drives a NavMesh enemy toward the main camera's object and damages the PlayerHealth on that
 * object on a cooldown. Close in, a sideways sine sway is added. Hits arrive through TakeDamage.
 * Die runs once: it credits the kill to the camera's Shooter, drops ammo by chance and coins
 * always, notifies the Spawner and LevelManager, then destroys the enemy. Coins go straight into
 * PlayerPrefs, in both the total and the per-run counter.
 */
using UnityEngine;
using UnityEngine.AI;

public class Enemy3D : MonoBehaviour
{
    [Header("Движение")]
    public float moveSpeed = 3.5f;
    public float zigzagSpeed = 2f;
    public float zigzagAmount = 1.5f;
    public float attackRange = 0.8f;
    public float damageCooldown = 0.5f;
    public int health = 2;
    
    [Header("Компоненты")]
    public Transform playerCamera;
    public Animator animator;
    public NavMeshAgent agent;
    public GameObject deathEffect;
    
    [Header("Выпадение")]
    public float dropChance = 0.25f;
    public int minAmmoDrop = 2;
    public int maxAmmoDrop = 3;
    public int minCoinDrop = 1;
    public int maxCoinDrop = 3;
    
    [Header("UI")]
    public GameObject floatingTextPrefab;
    public Canvas floatingTextCanvas;
    
    /// <summary>
    /// Set in Die. It stops Update and keeps a second Die call from counting the kill and the drops
    /// again.
    /// </summary>
    private bool isDead = false;
    private float lastDamageTime;
    /// <summary>
    /// A random phase per enemy, so several enemies do not sway in step.
    /// </summary>
    private float zigzagOffset;
    
    void Start()
    {
        // Overwrites any Inspector value. Update, Die and TryDropAmmo look up player components on
        // this camera's object.
        playerCamera = Camera.main.transform;
        animator = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        
        if (agent != null)
        {
            agent.speed = moveSpeed;
            // With attackRange 0.8 the agent stops at 0.48, which is inside the attack range, so
            // it halts close enough to hit.
            agent.stoppingDistance = attackRange * 0.6f;
            agent.autoBraking = true;
            agent.baseOffset = 0f;
        }
        
        if (animator != null)
        {
            animator.SetBool("isWalking", true);
        }
        
        // Takes whichever Canvas FindObjectOfType returns, replacing any Inspector value.
        floatingTextCanvas = FindObjectOfType<Canvas>();
        zigzagOffset = Random.Range(0f, 100f);
    }
    
    void Update()
    {
        if (isDead || playerCamera == null || agent == null) return;

        // The vector is normalized before y is zeroed, so it can be shorter than 1 when heights
        // differ. It is used for facing and for the close-range nudge.
        Vector3 directionToPlayer = (playerCamera.position - transform.position).normalized;
        directionToPlayer.y = 0;
        
        float zigzag = Mathf.Sin(Time.time * zigzagSpeed + zigzagOffset) * zigzagAmount;
        // Crossing with up gives the horizontal sideways axis. Sin swings in [-1,1], so the offset
        // ranges up to ±1.5, and halved below it adds at most 0.75 sideways before renormalizing.
        Vector3 zigzagDirection = Vector3.Cross(directionToPlayer, Vector3.up).normalized * zigzag;
        Vector3 finalDirection = (directionToPlayer + zigzagDirection * 0.5f).normalized;

        agent.SetDestination(playerCamera.position);
        
        float distance = Vector3.Distance(transform.position, playerCamera.position);
        // Within stoppingDistance + 0.2 (0.68 with defaults) the agent has stopped. The enemy is
        // then moved directly at half moveSpeed, 1.75 units per second, so it keeps swaying while
        // close.
        if (distance < agent.stoppingDistance + 0.2f)
        {
            transform.position += finalDirection * moveSpeed * Time.deltaTime * 0.5f;
        }

        Quaternion targetRotation = Quaternion.LookRotation(directionToPlayer);
        // A factor of deltaTime*8 closes roughly 13% of the remaining angle per frame at 60 fps.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 8f);

        if (animator != null)
        {
            // The ratio of actual to configured speed: about 0 when stopped and 1 at full speed.
            float speed = agent.velocity.magnitude / agent.speed;
            animator.SetFloat("Speed", speed);
        }

        // Needs a distance under attackRange and at least damageCooldown since the last hit, so
        // there are at most two hits per second with defaults.
        if (distance < attackRange && Time.time > lastDamageTime + damageCooldown)
        {
            PlayerHealth player = playerCamera.GetComponent<PlayerHealth>();
            if (player != null)
            {
                int armorBonus = PlayerPrefs.GetInt("ArmorBonus", 0);
                // Never below 1. With ArmorBonus 0 or 2 the result is 1, and only a negative bonus
                // raises it.
                int damage = Mathf.Max(1, 1 - armorBonus);
                player.TakeDamage(damage);
                lastDamageTime = Time.time;
            }
        }
    }
    
    public void TakeDamage(int damage)
    {
        // With health 2 and 1 damage per hit, the second hit kills.
        health -= damage;
        if (health <= 0)
        {
            Die();
        }
    }
    
    void Die()
    {
        if (isDead) return;
        isDead = true;
        
        if (deathEffect != null)
        {
            Instantiate(deathEffect, transform.position, Quaternion.identity);
        }
        
        Shooter shooter = playerCamera.GetComponent<Shooter>();
        if (shooter != null)
        {
            shooter.AddKill();
        }
        
        TryDropAmmo();
        TryDropCoins();
        
        Spawner spawner = FindObjectOfType<Spawner>();
        if (spawner != null)
        {
            spawner.OnEnemyDied();
        }
        
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        if (levelManager != null)
        {
            levelManager.OnEnemyKilled();
        }
        
        if (agent != null)
        {
            agent.enabled = false;
        }
        
        Destroy(gameObject);
    }
    
    void TryDropAmmo()
    {
        // A Random.value above dropChance skips the drop, so with 0.25 ammo comes on roughly one
        // kill in four.
        if (Random.value > dropChance) return;
        
        // Integer Random.Range excludes the max, hence the +1. Defaults give 2 or 3.
        int ammoAmount = Random.Range(minAmmoDrop, maxAmmoDrop + 1);
        Shooter shooter = playerCamera.GetComponent<Shooter>();
        
        if (shooter != null)
        {
            shooter.AddAmmo(ammoAmount);
            // The popup appears only when a Shooter exists to receive the ammo.
            ShowFloatingText(GetAmmoText(ammoAmount));
        }
    }
    
    void TryDropCoins()
    {
        // Unlike ammo, coins come on every kill: 1 to 3 with defaults.
        int coinAmount = Random.Range(minCoinDrop, maxCoinDrop + 1);
        
        int currentCoins = PlayerPrefs.GetInt("Coins", 0);
        PlayerPrefs.SetInt("Coins", currentCoins + coinAmount);
        
        int totalEarned = PlayerPrefs.GetInt("CoinsEarnedThisRun", 0);
        PlayerPrefs.SetInt("CoinsEarnedThisRun", totalEarned + coinAmount);
        
        PlayerPrefs.Save();
    }
    
    string GetAmmoText(int count)
    {
        // Picks the Russian plural form of the noun. Counts ending in 11–19 (by the last two
        // digits) take the many form, so 12 and 112 read like 5.
        if ((count % 100 >= 11) && (count % 100 <= 19))
            return $"+{count} патронов";
        
        int lastDigit = count % 10;
        
        // Otherwise the last digit decides. 1 and 21 take the singular, 2–4 and 23 the few form,
        // and everything else, 0 included, the many form.
        switch (lastDigit)
        {
            case 1:
                return $"+{count} патрон";
            case 2:
            case 3:
            case 4:
                return $"+{count} патрона";
            default:
                return $"+{count} патронов";
        }
    }
    
    void ShowFloatingText(string text)
    {
        // The popup is skipped silently if either the prefab or the Canvas is missing.
        if (floatingTextPrefab == null || floatingTextCanvas == null) return;
        
        // Parented to the canvas so it draws as UI. FloatingTextFixed then floats it, fades it and
        // destroys it.
        GameObject textObj = Instantiate(floatingTextPrefab, floatingTextCanvas.transform);
        FloatingTextFixed floatingText = textObj.GetComponent<FloatingTextFixed>();
        if (floatingText != null)
        {
            floatingText.SetText(text);
        }
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRange);
    }
}
