/*
 * Turns mouse movement into an absolute camera rotation every frame, and locks and hides the
 * cursor at Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MouseLook : MonoBehaviour
{
    public float mouseSensitivity = 0.3f;
    public float minLookAngle = -80f;
    public float maxLookAngle = 80f;

    // Боковые границы (если нужны, сделай больше 360)
    public float minYRotation = -1000000f; // не ограничено
    public float maxYRotation = 1000000f;

    private float xRotation = 0f;
    private float yRotation = 0f;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        Vector2 delta = Mouse.current.delta.ReadValue();   // новый способ
        float mouseX = delta.x * mouseSensitivity;
        float mouseY = delta.y * mouseSensitivity;

        yRotation += mouseX;
        // Pitch is subtracted so that moving the mouse up tilts the view up. At sensitivity 0.3, a
        // 10-pixel move turns the view by 3 degrees.
        xRotation -= mouseY;

        xRotation = Mathf.Clamp(xRotation, minLookAngle, maxLookAngle);
        yRotation = Mathf.Clamp(yRotation, minYRotation, maxYRotation);

        transform.rotation = Quaternion.Euler(xRotation, yRotation, 0f);
    }
}
