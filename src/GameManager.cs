/*
 * Persistent singleton holding player progress and stats across scenes: health, mask stamina, fan
 * cooldown and which items are owned. Other scripts change these through inst and the Drain,
 * Regen, UseFan and Update*UI methods, while each sceneLoaded event re-finds the HUD objects by
 * name and redraws them. Update runs the fan recharge timer and sends the player to the GameOver
 * scene when health reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager inst;

    [Header("Progresso Oggetti (Salvati tra scene)")]
    public bool hasMask = false;
    public bool hasFan = false;

    [Header("Parametri Vita")]
    public int maxHealth = 3;
    public int currentHealth;

    [Header("Parametri Maschera")]
    public float maxMaskStamina = 100f;
    public float currentMaskStamina;
    public float staminaDrainPerSecond = 10f;
    public float staminaRegenPerSecond = 5f;

    [Header("Parametri Ventaglio")]
    public float fanRechargeTime = 10f;
    private float fanTimer;
    public bool fanCharged = true;

    [Header("UI Riferimenti (Assegnati dinamicamente)")]
    public Slider maskStaminaBar;
    public Image fanIcon;

    public Image vita1;
    public Image vita2;
    public Image vita3;

    [Header("Asset UI (Da assegnare nel Prefab/Manager)")]
    public Sprite fanFullSprite;
    public Sprite fanEmptySprite;

    void Awake()
    {
        if (inst != null && inst != this)
        {
            // A second copy destroys itself and returns before subscribing to sceneLoaded, so only
            // the first instance survives and handles scene loads.
            Destroy(gameObject);
            return;
        }

        inst = this;
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
        // Start runs once for the persistent instance, so health and stamina fill only on first
        // load and then carry over between scenes.
        currentHealth = maxHealth;
        currentMaskStamina = maxMaskStamina;


        FindUIElements();
        RefreshAllUI();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        FindUIElements();
        RefreshAllUI();
        // Ogni volta che si cambia scena, GameManager cerca i componenti UI
    }

    void FindUIElements()
    {

        // Lookups use exact GameObject names; a missing object leaves the previous reference in
        // place.
        GameObject maskObj = GameObject.Find("MaskStaminaBar");
        if (maskObj) maskStaminaBar = maskObj.GetComponent<Slider>();

        GameObject fanObj = GameObject.Find("FanIcon");
        if (fanObj) fanIcon = fanObj.GetComponent<Image>();

        GameObject healthObj1 = GameObject.Find("Vita1");
        if (healthObj1) vita1 = healthObj1.GetComponent<Image>();

        GameObject healthObj2 = GameObject.Find("Vita2");
        if (healthObj2) vita2 = healthObj2.GetComponent<Image>();

        GameObject healthObj3 = GameObject.Find("Vita3");
        if (healthObj3) vita3 = healthObj3.GetComponent<Image>();
    }

    void Update()
    {

        if (!fanCharged)
        {
            fanTimer += Time.deltaTime;
            if (fanTimer >= fanRechargeTime)
            {
                fanCharged = true;
                fanTimer = 0f;
                UpdateFanUI();
            }
        }

        // Health is refilled before loading GameOver so the check does not fire again on following
        // frames.
        if (currentHealth <= 0)
        {

            currentHealth = maxHealth; 
            SceneManager.LoadScene("GameOver");
        }
    }

    public void RefreshAllUI()
    {
        UpdateHealthUI();
        UpdateMaskStaminaUI();
        UpdateFanUI();
    }

    public void UpdateHealthUI()
    {
        if (vita1 == null || vita2 == null || vita3 == null) return;

        // Exactly one heart image is shown, the one whose number equals currentHealth: at 2 only
        // vita2 is enabled; at 0 or above 3 none are.
        if (currentHealth == 1)
            vita1.enabled = true;
        else
            vita1.enabled = false;


        if (currentHealth == 2)
            vita2.enabled = true;
        else
            vita2.enabled = false;


        if (currentHealth == 3)
            vita3.enabled = true;
        else
            vita3.enabled = false;
    }

    public void UpdateMaskStaminaUI()
    {
        if (maskStaminaBar != null)
        {
            // The bar value is stamina divided by 100, e.g. 50 gives 0.5.
            maskStaminaBar.value = currentMaskStamina / 100f;
        }
    }

    public void UpdateFanUI()
    {
        if (fanIcon != null)
        {
            fanIcon.sprite = fanCharged ? fanFullSprite : fanEmptySprite;
        }
    }

    public bool DrainMaskStamina(float amount)
    {
        currentMaskStamina -= amount;
        if (currentMaskStamina < 0f)
            currentMaskStamina = 0f;

        UpdateMaskStaminaUI();
        // Returns false once stamina is effectively empty (at most 0.01), letting callers stop
        // draining; HasMaskStamina uses a 0.1 threshold instead.
        return currentMaskStamina > 0.01f;
    }

    public void RegenMaskStamina(float amount)
    {
        currentMaskStamina += amount;
        if (currentMaskStamina > maxMaskStamina)
            currentMaskStamina = maxMaskStamina;

        UpdateMaskStaminaUI();
    }

    public bool HasMaskStamina()
    {
        return currentMaskStamina > 0.1f;
    }

    public bool CanUseFan()
    {
        return fanCharged;
    }

    public void UseFan()
    {
        // Restarting the timer at 0 means the next charge takes the full fanRechargeTime, 10
        // seconds by default.
        fanCharged = false;
        fanTimer = 0f;
        UpdateFanUI();
    }

    void OnDestroy()
    {

        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
