/*
 * Serializable data for one story slide, shown for displayTime seconds.
 */
using UnityEngine;

[System.Serializable]
public class StorySlide
{
    public Sprite image;
    public string text;
    public AudioClip ambientSound;
    public float displayTime = 5f;
}
