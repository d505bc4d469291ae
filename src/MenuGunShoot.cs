/*
 * Makes a menu gun play its fire animation and sound on its own at random intervals, with the
 * sound slightly behind the animation. Fire does the same on demand and does not check whether the
 * component is enabled.
 */
using UnityEngine;
using System.Collections;

public class MenuGunShoot : MonoBehaviour
{
    [Header("Настройки стрельбы")]
    public float minInterval = 1.5f;
    public float maxInterval = 4f;
    public string shootTrigger = "Fire";
    
    [Header("Компоненты")]
    public Animator gunAnimator;
    public AudioSource shootSound;
    
    [Header("Задержка звука")]
    public float soundDelay = 0.05f;
    
    void Start()
    {
        StartCoroutine(AutoShootLoop());
    }
    
    IEnumerator AutoShootLoop()
    {
        while (true)
        {
            // With defaults each wait is 1.5–4 s, plus the 0.2 s pause, so shots come 1.7–4.2 s
            // apart.
            float waitTime = Random.Range(minInterval, maxInterval);
            yield return new WaitForSeconds(waitTime);
            // A disabled component's coroutine goes on, so the loop skips its shots while turned off.
            if (!enabled) continue;

            if (gunAnimator != null)
            {
                gunAnimator.SetTrigger(shootTrigger);
            }

            if (shootSound != null)
            {
                StartCoroutine(PlaySoundDelayed(soundDelay));
            }

            // Небольшая пауза, чтобы не спамить
            yield return new WaitForSeconds(0.2f);
        }
    }
    
    IEnumerator PlaySoundDelayed(float delay)
    {
        // A 0.05 s delay by default; shootSound is checked again after the wait.
        yield return new WaitForSeconds(delay);
        if (shootSound != null)
        {
            shootSound.Play();
        }
    }
    
    public void Fire()
    {
        if (gunAnimator != null)
        {
            gunAnimator.SetTrigger(shootTrigger);
        }
        if (shootSound != null)
        {
            StartCoroutine(PlaySoundDelayed(soundDelay));
        }
    }
}
