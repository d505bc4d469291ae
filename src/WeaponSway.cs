using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Offsets the weapon against the mouse movement, within maxSway, and eases it back to where it
/// was at Start. PlayerHealth turns it off on death.
/// </summary>
public class WeaponSway : MonoBehaviour
{
    [Header("Покачивание")]
    public float swayAmount = 0.002f;
    public float maxSway = 0.06f;
    public float smoothSpeed = 6f;

    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.localPosition;
    }

    void Update()
    {
        Vector2 delta = Mouse.current.delta.ReadValue();
        float swayX = Mathf.Clamp(-delta.x * swayAmount, -maxSway, maxSway);
        float swayY = Mathf.Clamp(-delta.y * swayAmount, -maxSway, maxSway);

        Vector3 target = startPosition + new Vector3(swayX, swayY, 0f);
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.deltaTime * smoothSpeed);
    }
}
