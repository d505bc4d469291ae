/*
 * Flashes this object's Image in flashColor and fades it back to transparent. The Image is found
 * once in Start, and each call to Flash runs the effect in a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageFlash : MonoBehaviour
{
    [Header("Настройки")]
    public float flashDuration = 0.2f;
    public Color flashColor = new Color(1, 0, 0, 0.6f);
    
    private Image flashImage;
    private Coroutine flashCoroutine;
    
    void Start()
    {
        flashImage = GetComponent<Image>();
        
        if (flashImage == null)
        {
            Debug.LogError("❌ DamageFlash: нет компонента Image!");
            return;
        }
        
        // Делаем прозрачным
        flashImage.color = new Color(flashColor.r, flashColor.g, flashColor.b, 0);
    }
    
    public void Flash()
    {
        // Stopping the running routine makes a repeated hit restart at full color, so two routines
        // never write the color at the same time.
        if (flashCoroutine != null)
            StopCoroutine(flashCoroutine);
        flashCoroutine = StartCoroutine(FlashRoutine());
    }
    
    System.Collections.IEnumerator FlashRoutine()
    {
        // Резкое появление
        flashImage.color = flashColor;
        yield return new WaitForSeconds(flashDuration);
        
        // Плавное исчезновение
        float t = 0;
        while (t < 1)
        {
            // t gains deltaTime/flashDuration each frame, so the fade lasts about flashDuration.
            // With 0.2 s the whole flash, hold included, takes about 0.4 s.
            t += Time.deltaTime / flashDuration;
            flashImage.color = Color.Lerp(flashColor, 
                new Color(flashColor.r, flashColor.g, flashColor.b, 0), t);
            yield return null;
        }
        
        flashImage.color = new Color(flashColor.r, flashColor.g, flashColor.b, 0);
        // Clearing the handle tells Flash that no routine is running.
        flashCoroutine = null;
    }
}
