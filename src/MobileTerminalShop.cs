/*
 * Runs the between-levels upgrade shop as a terminal screen that types itself out. Start loads
 * coins, levels and prices from PlayerPrefs, hides the buttons and starts PrintTerminal, which
 * types the screen one character at a time (a left click skips to the end) and then shows the
 * buttons. Each purchase updates the fields, saves them, and writes the bonus keys that Shooter
 * and PlayerHealth read in their own Start. UpdateUIInstant and ShowMessageInstant both stop every
 * coroutine and redraw the whole screen from BuildTerminalText, so only one cursor blinker or
 * message timer runs at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;
using UnityEngine.InputSystem;

public class MobileTerminalShop : MonoBehaviour
{
    [Header("Терминал")]
    public TextMeshProUGUI terminalText;

    [Header("Кнопки")]
    public Button damageButton;
    public Button magazineButton;
    public Button healthButton;
    public Button continueButton;

    [Header("Настройки")]
    public int damagePrice = 10;
    public int magazinePrice = 8;
    public int healthPrice = 12;
    public float typeSpeed = 0.04f;

    /// <summary>
    /// Coins, levels and prices are held only in these fields between LoadData and SaveData, and
    /// the terminal text is rebuilt from them on every redraw.
    /// </summary>
    private int coins;
    private int damageLevel;
    private int magazineLevel;
    private int healthLevel;
    /// <summary>
    /// isPrinting is true only while PrintTerminal is typing; skipPrint is the request set by OnTap
    /// and checked before each character.
    /// </summary>
    private bool isPrinting;
    private bool skipPrint;

    private InputAction tapAction;

    void Start()
    {
        LoadData();

        tapAction = new InputAction("Tap", binding: "<Mouse>/leftButton");
        tapAction.Enable();
        tapAction.performed += ctx => OnTap();

        StartCoroutine(PrintTerminal());

        // The buttons stay hidden until PrintTerminal finishes, so nothing can be bought while
        // text is still being typed.
        damageButton.gameObject.SetActive(false);
        magazineButton.gameObject.SetActive(false);
        healthButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);

        damageButton.onClick.AddListener(() => BuyUpgrade("damage"));
        magazineButton.onClick.AddListener(() => BuyUpgrade("magazine"));
        healthButton.onClick.AddListener(() => BuyUpgrade("health"));
        continueButton.onClick.AddListener(ContinueToLevel);
    }

    void OnTap()
    {
        if (isPrinting)
        {
            skipPrint = true;
            Debug.Log("⏩ Тап — печать ускорена!");
        }
    }

    IEnumerator PrintTerminal()
    {
        isPrinting = true;
        skipPrint = false;
        terminalText.text = "";
        string fullText = BuildTerminalText();

        // Each character waits typeSpeed seconds, so at 0.04 s a 400-character screen takes about
        // 16 s unless the player skips it.
        foreach (char c in fullText)
        {
            if (skipPrint)
            {
                terminalText.text = fullText;
                break;
            }
            terminalText.text += c;
            yield return new WaitForSeconds(typeSpeed);
        }

        // The final text is set here whether typing was skipped or not, so both paths end on the
        // same screen with the cursor added.
        terminalText.text = fullText + "\n_";
        StartCoroutine(BlinkCursor());

        isPrinting = false;
        skipPrint = false;

        damageButton.gameObject.SetActive(true);
        magazineButton.gameObject.SetActive(true);
        healthButton.gameObject.SetActive(true);
        continueButton.gameObject.SetActive(true);
        UpdateUIInstant();
    }

    IEnumerator BlinkCursor()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Toggles a trailing underscore every half second; the loop never ends by itself and
            // only StopAllCoroutines ends it.
            if (terminalText.text.EndsWith("_"))
                terminalText.text = terminalText.text.Remove(terminalText.text.Length - 1);
            else
                terminalText.text += "_";
        }
    }

    string BuildTerminalText()
    {
        // The numeric fields are read when this is called, so a redraw after a purchase shows the
        // new coins, levels and prices.
        return string.Join("\n", new[]
        {
            "╔══════════════════════════════════╗",
            "║ВОЕННЫЙ ТЕРМИНАЛ БУНКЕРА║",
            "║ДОСТУП РАЗРЕШЁН         ║",
            "╚══════════════════════════════════╝",
            "",
            $"[МОНЕТ: {coins}]",
            "",
            "ВЫБЕРИТЕ УЛУЧШЕНИЕ:",
            "",
            $"[УРОН        УР.{damageLevel}   {damagePrice}]",
            "",
            "",
            $"[МАГАЗИН     УР.{magazineLevel}   {magazinePrice} ]",
            "",
            "",
            $"[ЖИЗНИ       УР.{healthLevel}   {healthPrice}]",
            "",
            "",
            "",
            "[ПРОДОЛЖИТЬ]",
            "",
            "",
            "",
            "[ЗАВЕРШИТЬ СЕАНС]",
            ""
        });
    }

    /// <summary>
    /// Missing keys read as 0, so a first run starts with no coins and every upgrade at level 0, and
    /// prices at the inspector values.
    /// </summary>
    void LoadData()
    {
        coins = PlayerPrefs.GetInt("Coins", 0);
        damageLevel = PlayerPrefs.GetInt("DamageLevel", 0);
        magazineLevel = PlayerPrefs.GetInt("MagazineLevel", 0);
        healthLevel = PlayerPrefs.GetInt("HealthLevel", 0);
        damagePrice = PlayerPrefs.GetInt("DamagePrice", damagePrice);
        magazinePrice = PlayerPrefs.GetInt("MagazinePrice", magazinePrice);
        healthPrice = PlayerPrefs.GetInt("HealthPrice", healthPrice);
    }

    void SaveData()
    {
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.SetInt("DamageLevel", damageLevel);
        PlayerPrefs.SetInt("MagazineLevel", magazineLevel);
        PlayerPrefs.SetInt("HealthLevel", healthLevel);
        PlayerPrefs.SetInt("DamagePrice", damagePrice);
        PlayerPrefs.SetInt("MagazinePrice", magazinePrice);
        PlayerPrefs.SetInt("HealthPrice", healthPrice);
        PlayerPrefs.Save();
    }

    void ApplyUpgrades()
    {
        PlayerPrefs.SetInt("DamageBonus", damageLevel);
        PlayerPrefs.SetInt("MagazineBonus", magazineLevel);
        PlayerPrefs.SetInt("HealthBonus", healthLevel);
        PlayerPrefs.Save();
    }

    void BuyUpgrade(string type)
    {
        int price = 0;
        int currentLevel = 0;

        switch (type)
        {
            case "damage": price = damagePrice; currentLevel = damageLevel; break;
            case "magazine": price = magazinePrice; currentLevel = magazineLevel; break;
            case "health": price = healthPrice; currentLevel = healthLevel; break;
        }

        // The coin check comes first, so a player at level 5 who lacks coins sees the shortage
        // message, not the maximum-level one.
        if (coins < price)
        {
            ShowMessageInstant(" НЕДОСТАТОЧНО МОНЕТ");
            return;
        }

        // This check runs before the increment, so 5 is the highest level that can be bought.
        if (currentLevel >= 5)
        {
            ShowMessageInstant(" МАКСИМАЛЬНЫЙ УРОВЕНЬ");
            return;
        }

        coins -= price;
        currentLevel++;

        switch (type)
        {
            case "damage":
                damageLevel = currentLevel;
                // Each purchase multiplies the price by 1.8 and rounds it: starting at 10, damage
                // then costs 18, 32, 58 and 104.
                damagePrice = Mathf.RoundToInt(damagePrice * 1.8f);
                break;
            case "magazine":
                magazineLevel = currentLevel;
                magazinePrice = Mathf.RoundToInt(magazinePrice * 1.8f);
                break;
            case "health":
                healthLevel = currentLevel;
                healthPrice = Mathf.RoundToInt(healthPrice * 1.8f);
                break;
        }

        // SaveData keeps the shop's own state for the next visit, and ApplyUpgrades copies the
        // levels to the bonus keys that gameplay components read.
        SaveData();
        ApplyUpgrades();

        UpdateUIInstant();
        ShowMessageInstant($" {type.ToUpper()} УЛУЧШЕН ДО {currentLevel} УР.");
    }

    void UpdateUIInstant()
    {
        // Stopping every coroutine cancels the running blinker and any pending message timer, so
        // only the blinker started below remains.
        StopAllCoroutines();
        terminalText.text = BuildTerminalText() + "\n_";
        StartCoroutine(BlinkCursor());

        damageButton.interactable = true;
        magazineButton.interactable = true;
        healthButton.interactable = true;
        continueButton.interactable = true;
    }

    void ShowMessageInstant(string message)
    {
        StopAllCoroutines();
        // The message appears below the screen with no cursor. A new message cancels the timer of
        // the one before it, so the 1.2 s restore counts from the latest message.
        terminalText.text = BuildTerminalText() + "\n\n" + message;
        StartCoroutine(ClearMessageAfterDelay());
    }

    IEnumerator ClearMessageAfterDelay()
    {
        yield return new WaitForSeconds(1.2f);
        UpdateUIInstant();
    }

    void ContinueToLevel()
    {
        // CurrentLevel is written by PlayerHealth on death; if nothing has been saved, the scene
        // named Level1 is loaded.
        int levelIndex = PlayerPrefs.GetInt("CurrentLevel", 1);
        SceneManager.LoadScene("Level" + levelIndex);
    }

    void OnDestroy()
    {
        tapAction?.Dispose();
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene("menu");
    }
}
