/*
 * Runs a menu that turns into a first-person scene. After Play it fades to black, swaps in the
 * level icons, weapon and crosshair, locks the cursor and fades back, and from then on left clicks
 * fire a raycast. Hitting a level icon fades out and loads that level, or the story prologue the
 * first time level 1 is picked. isInShootingMode gates clicks so shots count only between the end
 * of the first fade and the start of a load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using System.Collections;

public class MenuFirstPersonShooter : MonoBehaviour
{
    [Header("UI")]
    public GameObject mainMenuPanel;
    public Image blackOverlay;
    public float fadeDuration = 0.8f;

    [Header("Иконки уровней (3D)")]
    public GameObject levelSelectionRoot;
    public Transform[] levelIcons;
    public LayerMask iconLayerMask;

    [Header("Оружие")]
    public GameObject weaponHolder;
    public Animator weaponAnimator;
    public AudioSource shootSound;
    
    [Header("Управление")]
    public MouseLook mouseLook;
    
    [Header("Прицел")]
    public GameObject crosshair;

    /// <summary>
    /// True only from the end of FadeToFirstPerson until LoadLevelWithFade starts.
    /// </summary>
    private bool isInShootingMode = false;
    private InputAction shootAction;

    void Start()
    {
        if (mainMenuPanel != null)
            mainMenuPanel.SetActive(true);
        
        if (blackOverlay != null)
        {
            blackOverlay.gameObject.SetActive(true);
            blackOverlay.color = new Color(0, 0, 0, 0);
        }

        if (levelSelectionRoot != null)
            levelSelectionRoot.SetActive(false);
        
        if (weaponHolder != null)
            weaponHolder.SetActive(false);

        if (crosshair != null)
            crosshair.SetActive(false);

        if (mouseLook != null)
            mouseLook.enabled = false;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Created in code and enabled at once, so clicks arrive from the start, but ShootRaycast
        // ignores them until shooting mode is on. OnDestroy disposes it.
        shootAction = new InputAction("Shoot", binding: "<Mouse>/leftButton");
        shootAction.Enable();
        shootAction.performed += ctx => ShootRaycast();
    }
    
    public void OnPlayClick()
    {
        StartCoroutine(FadeToFirstPerson());
    }

    IEnumerator FadeToFirstPerson()
    {
        if (mainMenuPanel != null)
            mainMenuPanel.SetActive(false);

        float timer = 0;
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            if (blackOverlay != null)
                blackOverlay.color = new Color(0, 0, 0, timer / fadeDuration);
            yield return null;
        }
        if (blackOverlay != null)
            blackOverlay.color = new Color(0, 0, 0, 1);

        // These swaps happen while the screen is fully black, which hides the change of view.
        if (levelSelectionRoot != null)
            levelSelectionRoot.SetActive(true);
        
        if (weaponHolder != null)
            weaponHolder.SetActive(true);
        
        if (crosshair != null)
            crosshair.SetActive(true);

        // The menu gun's automatic firing is switched off here.
        MenuGunShoot autoShoot = FindObjectOfType<MenuGunShoot>();
        if (autoShoot != null)
            autoShoot.enabled = false;

        if (mouseLook != null)
            mouseLook.enabled = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        timer = 0;
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            if (blackOverlay != null)
                blackOverlay.color = new Color(0, 0, 0, 1 - (timer / fadeDuration));
            yield return null;
        }
        if (blackOverlay != null)
        {
            blackOverlay.color = new Color(0, 0, 0, 0);
            // The overlay ends deactivated, so LoadLevelWithFade must reactivate it before its own
            // fade.
            blackOverlay.gameObject.SetActive(false);
        }
        
        // Set last, so clicks during the fade-in are ignored.
        isInShootingMode = true;
    }
    
    void ShootRaycast()
    {
        if (!isInShootingMode) return;

        if (weaponAnimator != null)
            weaponAnimator.SetTrigger("Fire");
        
        if (shootSound != null)
        {
            shootSound.Play();
        }

        RaycastHit hit;
        // Casts from this object forward for 100 units against iconLayerMask layers only. The hit
        // collider's own Transform must equal an entry, so a collider on a child of an icon does
        // not match.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 100f, iconLayerMask))
        {
            for (int i = 0; i < levelIcons.Length; i++)
            {
                if (hit.collider.transform == levelIcons[i])
                {
                    // Array order maps to the level number: levelIcons[0] loads Level1 and
                    // levelIcons[2] loads Level3.
                    int levelIndex = i + 1;
                    StartCoroutine(LoadLevelWithFade(levelIndex));
                    break;
                }
            }
        }
    }
    
    IEnumerator LoadLevelWithFade(int levelIndex)
    {
        // Turning shooting off first keeps further clicks from starting a second load.
        isInShootingMode = false;
        
        if (blackOverlay != null)
        {
            blackOverlay.gameObject.SetActive(true);
            float timer = 0;
            while (timer < fadeDuration)
            {
                timer += Time.deltaTime;
                blackOverlay.color = new Color(0, 0, 0, timer / fadeDuration);
                yield return null;
            }
            blackOverlay.color = new Color(0, 0, 0, 1);
        }

        // Если это первый уровень, проверяем пролог
        if (levelIndex == 1)
        {
            // The first pick of level 1, with HasSeenPrologue still 0, goes to StoryScene with
            // StoryIndex 0 and returns without setting CurrentLevel or IsFromMenu.
            int hasSeenPrologue = PlayerPrefs.GetInt("HasSeenPrologue", 0);
            if (hasSeenPrologue == 0)
            {
                // Первый раз - показываем пролог
                PlayerPrefs.SetInt("StoryIndex", 0);
                PlayerPrefs.Save();
                SceneManager.LoadScene("StoryScene");
                yield break;
            }
        }
        
        // Marks the level as entered from the menu, whereas LevelManager sets this to 0. For
        // example, index 2 loads the scene named Level2.
        PlayerPrefs.SetInt("IsFromMenu", 1);
        PlayerPrefs.SetInt("CurrentLevel", levelIndex);
        PlayerPrefs.Save();
        
        SceneManager.LoadScene("Level" + levelIndex);
    }

    public void OnQuitClick()
    {
        Application.Quit();
    }
    
    void OnDestroy()
    {
        // The null-conditional covers destruction before Start created the action.
        shootAction?.Dispose();
    }
}
