/*
 * Tracks the player's lives and handles death. Start sets the maximum from the shop's HealthBonus.
 * TakeDamage subtracts damage and calls Die at zero or below. Die saves the current level, fills
 * in the death screen, turns off looking, shooting and sway, frees the cursor and freezes time.
 * The public button methods restore the time scale before loading another scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class PlayerHealth : MonoBehaviour
{
    [Header("Здоровье")]
    public int maxHealth = 3;
    private int currentHealth;

    [Header("Экран смерти")]
    public GameObject deathScreen;
    public DamageFlash damageFlash;

    [Header("Управление")]
    public MouseLook mouseLook;
    public Shooter shooter;
    public WeaponSway weaponSway;

    private bool isDead = false;

    void Start()
    {
        // Бонус от магазина — жизни
        int healthBonus = PlayerPrefs.GetInt("HealthBonus", 0);
        // The inspector value is always replaced by 3 plus the bonus, so a shop health level of 2
        // gives 5 lives.
        maxHealth = 3 + healthBonus;
        currentHealth = maxHealth;

        // Экран смерти по умолчанию скрыт
        if (deathScreen != null)
        {
            deathScreen.SetActive(false);
        }
    }

    public void TakeDamage(int damage)
    {
        if (isDead) return;

        currentHealth -= damage;

        if (currentHealth <= 0)
        {
            Die();
        }

        // The flash runs after the death check, so the killing hit also flashes.
        if (damageFlash != null)
        {
            damageFlash.Flash();
        }
    }

    private void Die()
    {
        if (isDead) return;
        isDead = true;

        // === 1. Сохраняем прогресс (кроме монет) ===
        LevelManager lm = FindObjectOfType<LevelManager>();
        if (lm != null)
        {
            // Saving CurrentLevel is what lets the shop's continue button reload the level the
            // player died on.
            PlayerPrefs.SetInt("CurrentLevel", lm.currentLevel);
        }
        PlayerPrefs.Save();

        // === 2. Активируем экран смерти ===
        if (deathScreen != null)
        {
            deathScreen.SetActive(true);

            // Обновляем текст
            TextMeshProUGUI coinsEarnedText = deathScreen.transform.Find("CoinsEarnedText")?.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI totalCoinsText = deathScreen.transform.Find("TotalCoinsText")?.GetComponent<TextMeshProUGUI>();

            if (coinsEarnedText != null)
            {
                int earned = PlayerPrefs.GetInt("CoinsEarnedThisRun", 0);
                coinsEarnedText.text = $"Заработано: {earned} 🪙";
            }
            if (totalCoinsText != null)
            {
                int total = PlayerPrefs.GetInt("Coins", 0);
                totalCoinsText.text = $"Всего монет: {total} 🪙";
            }
        }

        // === 3. Отключаем управление ===
        if (mouseLook != null) mouseLook.enabled = false;
        if (shooter != null) shooter.enabled = false;
        if (weaponSway != null) weaponSway.enabled = false;

        // Показываем курсор
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Time.timeScale is global and stays set across scene loads, so every exit method below
        // sets it back to 1 before loading.
        Time.timeScale = 0f;
    }

    // Переход в магазин
    public void GoToShop()
    {
        Time.timeScale = 1f; // Включаем игру
        SceneManager.LoadScene("ShopScene"); // Сцена магазина
    }

    public void RestartGame()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void GoToMainMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("menu");
    }
}
