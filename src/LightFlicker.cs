/*
 * Keeps a Light off. In an endless coroutine, after each random pause it turns the light on at
 * flashIntensity for onDuration, then off again. The Light comes from the field or the same
 * object; without one, an error is logged and the routine never starts.
 */
using UnityEngine;
using System.Collections;

public class LightFlicker : MonoBehaviour
{
    [Header("Ссылки")]
    public Light targetLight;
    
    [Header("Настройки мигания")]
    public float minInterval = 2f;      // минимальная пауза между миганиями
    public float maxInterval = 6f;      // максимальная пауза
    public float onDuration = 0.1f;     // как долго свет горит на увеличенной яркости
    public float flashIntensity = 5f;   // яркость во время вспышки
    
    [Header("Интенсивность")]
    public float normalIntensity;
    
    void Start()
    {
        if (targetLight == null)
        {
            targetLight = GetComponent<Light>();
        }
        
        if (targetLight == null)
        {
            Debug.LogError("LightFlicker: не найден компонент Light на объекте " + gameObject.name);
            return;
        }
        
        // Starting disabled means the light is seen only during flashes.
        targetLight.enabled = false;
        StartCoroutine(FlickerRoutine());
    }
    
    IEnumerator FlickerRoutine()
    {
        while (true)
        {
            // With float Random.Range, each pause falls between 2 and 6 s with defaults.
            float interval = Random.Range(minInterval, maxInterval);
            yield return new WaitForSeconds(interval);

            targetLight.intensity = flashIntensity;
            targetLight.enabled = true;
            
            yield return new WaitForSeconds(onDuration);

            targetLight.intensity = normalIntensity;
            targetLight.enabled = false; // Выключаем совсем
        }
    }
}
