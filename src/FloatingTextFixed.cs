/*
 * Makes a UI text popup rise and fade, then destroys it after lifetime seconds. Start finds the
 * TextMeshProUGUI (on the object or a child) and the RectTransform, and destroys the popup if
 * either is missing. Update moves it up and lowers alpha each frame, and SetText fills in the
 * message and can run before Start.
 */
using UnityEngine;
using TMPro;

public class FloatingTextFixed : MonoBehaviour
{
    public float floatSpeed = 30f;
    public float lifetime = 1.5f;
    public float fadeSpeed = 0.5f;
    
    private TextMeshProUGUI text;
    private RectTransform rectTransform;
    private Vector3 startPosition;
    
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        if (text == null)
        {
            text = GetComponentInChildren<TextMeshProUGUI>();
        }
        
        rectTransform = GetComponent<RectTransform>();
        
        if (text == null)
        {
            Debug.LogError("❌ FloatingTextFixed: TextMeshProUGUI не найден на " + gameObject.name);
            Destroy(gameObject);
            return;
        }
        
        if (rectTransform == null)
        {
            Debug.LogError("❌ FloatingTextFixed: RectTransform не найден на " + gameObject.name);
            Destroy(gameObject);
            return;
        }
        
        // Saved so ResetPosition can return the popup to where it spawned.
        startPosition = rectTransform.anchoredPosition;
        
        // Включаем текст (на всякий случай)
        text.enabled = true;
        
        Destroy(gameObject, lifetime);
    }
    
    void Update()
    {
        if (rectTransform == null) return;
        
        // At 30 units per second over the 1.5 s lifetime, the text rises about 45 units.
        rectTransform.anchoredPosition += Vector2.up * floatSpeed * Time.deltaTime;
        
        if (text != null)
        {
            Color color = text.color;
            // Alpha drops 0.5 per second, so text that starts fully opaque is at 0.25 when
            // destroyed at 1.5 s.
            color.a -= fadeSpeed * Time.deltaTime;
            text.color = color;
        }
    }
    
    public void SetText(string newText)
    {
        // When called straight after Instantiate, as Enemy3D does, Start has not run yet and text
        // is still null, so the else branch looks the component up itself.
        if (text != null)
        {
            text.text = newText;
            text.enabled = true;
            Debug.Log($"✅ Текст установлен: {newText}");
        }
        else
        {
            // Попробуем найти еще раз
            text = GetComponent<TextMeshProUGUI>();
            if (text == null)
                text = GetComponentInChildren<TextMeshProUGUI>();
            
            if (text != null)
            {
                text.text = newText;
                text.enabled = true;
                Debug.Log($"✅ Текст найден и установлен: {newText}");
            }
            else
            {
                Debug.LogError($"❌ Не удалось найти TextMeshProUGUI для текста: {newText}");
            }
        }
    }
    
    public void ResetPosition()
    {
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = startPosition;
        }
    }
}
