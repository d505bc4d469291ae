/*
 * Counts kills in a level. Once enemiesToComplete is reached, it stops the Spawner, pays a coin
 * reward, raises the unlocked level, records which story scene to show and fades to StoryScene.
 * Enemy3D reports each death through OnEnemyKilled. Progress reaches the next scene only through
 * PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LevelManager : MonoBehaviour
{
    [Header("Настройки уровня")]
    public int currentLevel = 1;
    public int enemiesPerWave = 3;
    public int enemiesToComplete = 10;
    public float fadeDuration = 1f;
    public Image blackOverlay; // Черный оверлей для затемнения
    
    private int enemiesKilled = 0;
    private bool levelCompleted = false;
    private Spawner spawner;

    void Start()
    {
        spawner = FindObjectOfType<Spawner>();
        if (spawner != null)
        {
            // Overrides the Spawner's own wave size with this level's value.
            spawner.enemiesPerWave = enemiesPerWave;
        }
        
        // Делаем оверлей прозрачным в начале
        if (blackOverlay != null)
        {
            blackOverlay.gameObject.SetActive(true);
            blackOverlay.color = new Color(0, 0, 0, 0);
        }
        
        // Clears the per-run coin counter that Enemy3D adds to on each kill.
        PlayerPrefs.SetInt("CoinsEarnedThisRun", 0);
        PlayerPrefs.Save();
        
        PlayerPrefs.SetInt("IsFromMenu", 0);
        PlayerPrefs.Save();
    }

    public void OnEnemyKilled()
    {
        enemiesKilled++;
        
        // The flag check stops kills past the target from calling CompleteLevel again.
        if (enemiesKilled >= enemiesToComplete && !levelCompleted)
        {
            CompleteLevel();
        }
    }

    public void CompleteLevel()
    {
        if (levelCompleted) return;
        levelCompleted = true;
        if (spawner != null) spawner.StopSpawning();
        
        // Default reward: 10*2+10 = 30 coins.
        int reward = enemiesToComplete * 2 + 10;
        int currentCoins = PlayerPrefs.GetInt("Coins", 0);
        PlayerPrefs.SetInt("Coins", currentCoins + reward);
        // This replaces, rather than adds to, the per-kill coins Enemy3D counted for this run.
        PlayerPrefs.SetInt("CoinsEarnedThisRun", reward);
        PlayerPrefs.Save();
        
        int currentUnlocked = PlayerPrefs.GetInt("UnlockedLevel", 1);
        // The unlock only ever goes up: replaying level 1 with UnlockedLevel 3 leaves it at 3.
        if (currentLevel + 1 > currentUnlocked)
        {
            PlayerPrefs.SetInt("UnlockedLevel", currentLevel + 1);
        }
        
        PlayerPrefs.SetInt("IsFromMenu", 0);
        
        // Если это последний уровень, переходим на сцену концовки
        if (currentLevel >= 3)
        {
            PlayerPrefs.SetInt("StoryIndex", 3); // Индекс сцены концовки
            PlayerPrefs.Save();
            StartCoroutine(FadeToNext("StoryScene"));
        }
        else
        {
            // Обычный уровень - ведем на сцену истории
            PlayerPrefs.SetInt("StoryIndex", currentLevel);
            // Level 1 gives StoryIndex 1 and NextLevel 2. Levels 3 and up skip NextLevel and use
            // StoryIndex 3.
            PlayerPrefs.SetInt("NextLevel", currentLevel + 1);
            PlayerPrefs.Save();
            StartCoroutine(FadeToNext("StoryScene"));
        }
    }

    IEnumerator FadeToNext(string sceneName)
    {
        if (blackOverlay != null)
        {
            float timer = 0;
            while (timer < fadeDuration)
            {
                timer += Time.deltaTime;
                // Alpha rises linearly from 0 to 1 over fadeDuration.
                blackOverlay.color = new Color(0, 0, 0, timer / fadeDuration);
                yield return null;
            }
            blackOverlay.color = new Color(0, 0, 0, 1);
        }
        
        // Without an overlay, only this half-second wait comes before the load.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(sceneName);
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
