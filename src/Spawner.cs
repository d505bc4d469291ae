/*
 * Keeps enemies coming. Start spawns a first wave. Update adds one enemy when fewer than the
 * maximum are alive and either enough kills have happened since the last spawn or spawnInterval
 * has passed. OnEnemyDied starts a new wave once none are left. isSpawning stops Update from
 * overlapping a spawn already in progress, and StopSpawning halts any further spawning.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
    [Header("Настройки спавна")]
    public GameObject enemyPrefab;
    public Transform[] spawnPoints;

    [Header("Волны")]
    public int enemiesPerWave = 3;          // Первые 3 врага
    public int maxEnemiesOnLevel = 5;       // Максимум живых одновременно
    public int enemiesToKillForSpawn = 2;   // Спавнить нового после 2 убийств
    public float spawnInterval = 5f;        // Или через 5 секунд
    public float timeBetweenSpawns = 0.4f;

    private int enemiesAlive = 0;
    private int enemiesKilled = 0;
    private float lastSpawnTime = 0f;
    private bool levelCompleted = false;
    private bool isSpawning = false;

    void Start()
    {
        // Спавним стартовую волну
        StartCoroutine(SpawnWave(enemiesPerWave));
        lastSpawnTime = Time.time;
    }

    void Update()
    {
        if (levelCompleted) return;

        // Проверяем условия для спавна нового врага
        if (enemiesAlive < maxEnemiesOnLevel && !isSpawning)
        {
            bool canSpawn = (enemiesKilled >= enemiesToKillForSpawn) ||
                           (Time.time - lastSpawnTime >= spawnInterval);

            if (canSpawn)
            {
                StartCoroutine(SpawnSingleEnemy());
            }
        }
    }

    IEnumerator SpawnWave(int count)
    {
        isSpawning = true;
        for (int i = 0; i < count; i++)
        {
            // A wave ends early if the level is finished or the live count reaches the cap: with 4
            // alive and a cap of 5, a wave of 3 adds only one.
            if (levelCompleted || enemiesAlive >= maxEnemiesOnLevel) break;
            SpawnEnemy();
            yield return new WaitForSeconds(timeBetweenSpawns);
        }
        isSpawning = false;
    }

    IEnumerator SpawnSingleEnemy()
    {
        isSpawning = true;
        SpawnEnemy();
        yield return new WaitForSeconds(timeBetweenSpawns);
        isSpawning = false;
    }

    void SpawnEnemy()
    {
        if (spawnPoints.Length == 0 || enemyPrefab == null) return;

        Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        Instantiate(enemyPrefab, spawnPoint.position, Quaternion.identity);

        enemiesAlive++;
        // Resetting the kill count on every spawn means the kill rule counts deaths since the
        // latest spawn, not in total.
        enemiesKilled = 0; // сбрасываем счётчик убийств с момента спавна
        lastSpawnTime = Time.time;
        Debug.Log($"🧟 Спавн врага! Всего живых: {enemiesAlive}");
    }

    public void OnEnemyDied()
    {
        // The counters depend on each spawned enemy calling this exactly once when it dies.
        enemiesAlive--;
        enemiesKilled++;
        Debug.Log($"💀 Враг убит! Живых: {enemiesAlive}, Убито с момента спавна: {enemiesKilled}");

        // Если все враги убиты, спавним новую волну сразу
        if (enemiesAlive <= 0 && !levelCompleted)
        {
            StartCoroutine(SpawnWave(enemiesPerWave));
        }
    }

    public void StopSpawning()
    {
        levelCompleted = true;
    }
}
