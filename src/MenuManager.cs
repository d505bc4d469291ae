/*
 * Switches between a main menu group and a level-select group, showing level buttons only up to
 * UnlockedLevel from PlayerPrefs. A switch hides one group, waits 0.2 s and shows the other, with
 * isTransitioning blocking a second switch meanwhile. LoadLevel stores CurrentLevel and loads the
 * scene named Level plus the index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class MenuManager : MonoBehaviour
{
    [Header("Группы UI")]
    public GameObject mainMenuGroup;
    public GameObject levelSelectGroup;
    
    [Header("Кнопки уровней")]
    public GameObject[] levelButtons;
    
    [Header("Настройки анимации")]
    public float fadeDuration = 0.5f;
    
    /// <summary>
    /// Set during the 0.2 s gap of a switch; Play and Back clicks return at once while it is true.
    /// </summary>
    private bool isTransitioning = false;

    void Start()
    {
        if (mainMenuGroup != null)
            mainMenuGroup.SetActive(true);
        
        if (levelSelectGroup != null)
            levelSelectGroup.SetActive(false);
        
        // Defaults to 1, so with no saved progress only the first button shows.
        int unlockedLevel = PlayerPrefs.GetInt("UnlockedLevel", 1);
        UpdateLevelButtons(unlockedLevel);
        
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
    
    public void OnPlayClick()
    {
        if (isTransitioning) return;
        StartCoroutine(SwitchToLevelSelect());
    }
    
    public void OnSettingsClick()
    {
        Debug.Log("Настройки (пока не реализованы)");
    }
    
    public void OnQuitClick()
    {
        Application.Quit();
    }
    
    IEnumerator SwitchToLevelSelect()
    {
        isTransitioning = true;

        if (mainMenuGroup != null)
            mainMenuGroup.SetActive(false);
        
        yield return new WaitForSeconds(0.2f);

        if (levelSelectGroup != null)
            levelSelectGroup.SetActive(true);
        
        isTransitioning = false;
    }
    
    void UpdateLevelButtons(int unlockedLevel)
    {
        for (int i = 0; i < levelButtons.Length; i++)
        {
            // Button i stands for level i+1. With UnlockedLevel 2, buttons 0 and 1 are shown and
            // button 2 is hidden and non-interactable.
            bool isUnlocked = (i + 1) <= unlockedLevel;
            
            if (levelButtons[i] != null)
                levelButtons[i].SetActive(isUnlocked);
            
            // The ?. lets null entries pass without a lookup, so gaps in the array do not throw.
            Button btn = levelButtons[i]?.GetComponent<Button>();
            if (btn != null)
                btn.interactable = isUnlocked;
        }
    }
    
    public void LoadLevel(int levelIndex)
    {
        PlayerPrefs.SetInt("CurrentLevel", levelIndex);
        SceneManager.LoadScene("Level" + levelIndex);
    }
    
    public void BackToMainMenu()
    {
        if (isTransitioning) return;
        StartCoroutine(SwitchToMainMenu());
    }
    
    IEnumerator SwitchToMainMenu()
    {
        isTransitioning = true;
        
        if (levelSelectGroup != null)
            levelSelectGroup.SetActive(false);
        
        yield return new WaitForSeconds(0.2f);
        
        if (mainMenuGroup != null)
            mainMenuGroup.SetActive(true);
        
        isTransitioning = false;
    }
    
    public void ResetProgress()
    {
        // Only UnlockedLevel is removed; coins and other keys stay. Passing 1 matches the default
        // GetInt now returns.
        PlayerPrefs.DeleteKey("UnlockedLevel");
        PlayerPrefs.Save();
        UpdateLevelButtons(1);
        Debug.Log("Прогресс сброшен!");
    }
}
