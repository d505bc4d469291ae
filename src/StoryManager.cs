/*
 * Reads StoryIndex from PlayerPrefs once in Start; a coroutine then shows the matching slides one
 * at a time, each for its displayTime, and FinishStory uses the same index to choose the next
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Story scene controller: plays the slides of the story that StoryIndex names (0 the prologue, 1
/// and 2 after those levels, 3 the ending), then loads the scene that follows it.
/// </summary>
public class StoryManager : MonoBehaviour
{
    [Header("Истории")]
    public StorySlide[] prologueSlides;
    public StorySlide[] afterLevel1Slides;
    public StorySlide[] afterLevel2Slides;
    public StorySlide[] endingSlides;

    [Header("UI")]
    public Image storyImage;
    public TextMeshProUGUI storyText;
    public AudioSource ambientSource;

    private int storyIndex;

    void Start()
    {
        storyIndex = PlayerPrefs.GetInt("StoryIndex", 0);
        StartCoroutine(PlayStory());
    }

    IEnumerator PlayStory()
    {
        // Any index other than 0, 1 or 2 falls to endingSlides. An empty array skips the loop, so
        // FinishStory runs at once, still inside StartCoroutine during Start.
        StorySlide[] slides = storyIndex == 0 ? prologueSlides
            : storyIndex == 1 ? afterLevel1Slides
            : storyIndex == 2 ? afterLevel2Slides
            : endingSlides;

        foreach (StorySlide slide in slides)
        {
            if (storyImage != null)
                storyImage.sprite = slide.image;

            if (storyText != null)
                storyText.text = slide.text;

            // A slide without an ambientSound leaves the previous clip playing, because the source
            // is touched only when a clip is given.
            if (ambientSource != null && slide.ambientSound != null)
            {
                ambientSource.clip = slide.ambientSound;
                ambientSource.Play();
            }

            yield return new WaitForSeconds(slide.displayTime);
        }

        FinishStory();
    }

    void FinishStory()
    {
        if (storyIndex == 0)
        {
            // Пролог показан — дальше меню сразу ведёт на первый уровень
            PlayerPrefs.SetInt("HasSeenPrologue", 1);
            PlayerPrefs.Save();
            SceneManager.LoadScene("Level1");
        }
        else if (storyIndex >= 3)
        {
            SceneManager.LoadScene("menu");
        }
        else
        {
            // Indices 1 and 2 go to the level stored in NextLevel, or else to the level after the
            // story, so index 1 with no NextLevel loads Level2. Unlike the prologue branch,
            // nothing is saved here.
            int nextLevel = PlayerPrefs.GetInt("NextLevel", storyIndex + 1);
            SceneManager.LoadScene("Level" + nextLevel);
        }
    }
}
