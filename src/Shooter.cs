/*
 * Handles the player's gun: a left click fires a raycast from this transform, R reloads from a
 * reserve, and both actions are ignored while the component is disabled. Start applies the shop's
 * MagazineBonus to both the magazine and the reserve, and each hit on an Enemy3D deals 1 plus the
 * DamageBonus. The ammo text shows magazine over reserve after every change.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using System.Collections;

public class Shooter : MonoBehaviour
{
    [Header("Стрельба")]
    public float flashDuration = 0.05f;
    public float shootRange = 100f;
    public Light muzzleFlashLight;
    public GameObject hitEffectPrefab;
    public AudioSource shootSound;

    [Header("Патроны")]
    public int magazineSize = 6;
    public int totalAmmo = 12;
    private int currentAmmo;

    [Header("Перезарядка")]
    public float reloadTime = 1.5f;
    private bool isReloading = false;

    [Header("UI")]
    public TextMeshProUGUI killCounterText;
    public TextMeshProUGUI ammoText;

    [Header("Анимации оружия")]
    public Animator weaponAnimator;

    private int killCount = 0;

    private InputAction shootAction;
    private InputAction reloadAction;

    void Start()
    {
        int magazineBonus = PlayerPrefs.GetInt("MagazineBonus", 0);
        // Each bonus level adds 2 rounds to both counts: with a bonus of 3 the magazine holds 12
        // and the reserve starts at 18.
        magazineSize += magazineBonus * 2;
        totalAmmo += magazineBonus * 2;
        currentAmmo = magazineSize;
        UpdateAmmoUI();

        shootAction = new InputAction("Shoot", binding: "<Mouse>/leftButton");
        shootAction.Enable();
        shootAction.performed += ctx => TryShoot();

        reloadAction = new InputAction("Reload", binding: "<Keyboard>/r");
        reloadAction.Enable();
        reloadAction.performed += ctx => TryReload();
    }

    void TryShoot()
    {
        // Input callbacks fire whatever the component, so a disabled Shooter ignores them.
        if (!enabled) return;
        if (isReloading) return;
        // Firing with an empty magazine starts a reload instead of a shot.
        if (currentAmmo <= 0) { TryReload(); return; }
        Shoot();
    }

    void Shoot()
    {
        currentAmmo--;
        UpdateAmmoUI();

        if (weaponAnimator != null)
        {
            weaponAnimator.SetTrigger("Fire");
        }

        if (shootSound != null)
        {
            shootSound.Play();
        }

        if (muzzleFlashLight != null)
        {
            StartCoroutine(FlashRoutine());
        }

        // The ray starts at this object's position and follows its forward axis, so the shot goes
        // wherever this transform points.
        Vector3 rayOrigin = transform.position;
        Vector3 rayDirection = transform.forward;
        RaycastHit hit;

        if (Physics.Raycast(rayOrigin, rayDirection, out hit, shootRange))
        {
            if (hitEffectPrefab != null)
            {
                GameObject effect = Instantiate(hitEffectPrefab, hit.point, Quaternion.identity);
                Destroy(effect, 1f);
            }

            Enemy3D enemy = hit.collider.GetComponent<Enemy3D>();
            if (enemy != null)
            {
                // The bonus is read on every hit rather than stored, giving 1 damage at bonus 0
                // and 3 at bonus 2.
                int damageBonus = PlayerPrefs.GetInt("DamageBonus", 0);
                int damage = 1 + damageBonus;
                enemy.TakeDamage(damage);
            }
        }
    }

    void TryReload()
    {
        if (!enabled) return;
        if (isReloading) return;
        // A full magazine or an empty reserve leaves nothing to reload, and the isReloading flag
        // stops two reloads from overlapping.
        if (currentAmmo == magazineSize) return;
        if (totalAmmo <= 0) return;
        StartCoroutine(ReloadCoroutine());
    }

    IEnumerator ReloadCoroutine()
    {
        isReloading = true;

        if (weaponAnimator != null)
        {
            weaponAnimator.SetTrigger("Reload");
        }

        Debug.Log("Перезарядка...");

        yield return new WaitForSeconds(reloadTime);

        // Only the missing rounds move, capped by the reserve: with magazine size 6, 2 loaded and
        // 3 in reserve, 3 move, ending at 5 and 0.
        int neededAmmo = magazineSize - currentAmmo;
        int ammoToReload = Mathf.Min(neededAmmo, totalAmmo);
        currentAmmo += ammoToReload;
        totalAmmo -= ammoToReload;

        UpdateAmmoUI();
        // isReloading clears only after the wait, so shots are refused for the whole reloadTime.
        isReloading = false;

        Debug.Log($"Перезарядка завершена. В магазине: {currentAmmo}");
    }

    public void AddAmmo(int amount)
    {
        // Pickups add only to the reserve; the magazine fills on the next reload.
        totalAmmo += amount;
        UpdateAmmoUI();
    }

    public void AddKill()
    {
        killCount++;
        if (killCounterText != null)
            killCounterText.text = "Убито: " + killCount.ToString();
    }

    void UpdateAmmoUI()
    {
        if (ammoText != null)
            ammoText.text = currentAmmo.ToString() + " / " + totalAmmo.ToString();
    }

    void OnDestroy()
    {
        shootAction?.Dispose();
        reloadAction?.Dispose();
    }

    IEnumerator FlashRoutine()
    {
        muzzleFlashLight.enabled = true;
        muzzleFlashLight.intensity = 5f;
        yield return new WaitForSeconds(flashDuration);
        muzzleFlashLight.enabled = false;
    }
}
