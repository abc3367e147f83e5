/*
 * Checks the manager that outlives scene loads, the three health icons, the fan cooldown shown on
 * its icon, and the clamping of mask stamina. Manager spawns the HUD objects by name before the
 * manager itself, so the manager can look them up when it starts. Every test runs one frame before
 * it touches the manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameManagerTests : EngineTest
{
    static GameManager Manager()
    {
        Spawn<Slider>("MaskStaminaBar");
        Spawn<Image>("FanIcon");
        for (int i = 1; i <= 3; i++) Spawn<Image>("Vita" + i);
        return Spawn<GameManager>("GameManager", g => { g.fanFullSprite = new Sprite(); g.fanEmptySprite = new Sprite(); });
    }

    [Fact]
    public void KeepsItsStateAcrossScenesAndRebindsTheHud()
    {
        var gm = Manager();
        // The GameOver loader builds a fresh HUD and a second manager. The test then expects the
        // first manager to survive as the single instance, with hasMask kept, health reset to 3,
        // and its fields bound to the new scene's HUD objects.
        SceneManager.Register("GameOver", () => Manager());
        EngineLoop.Frame(0.1f);
        gm.hasMask = true;
        // Zero health makes the next frame switch the active scene to GameOver.
        gm.currentHealth = 0;
        EngineLoop.Frame(0.1f);

        Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
        Assert.True(gm);
        Assert.Same(gm, GameManager.inst);
        Assert.True(gm.hasMask);
        Assert.Equal(3, gm.currentHealth);
        Assert.Single(Object.FindObjectsByType<GameManager>(FindObjectsSortMode.None));
        Assert.Same(GameObject.Find("MaskStaminaBar").GetComponent<Slider>(), gm.maskStaminaBar);
        Assert.Same(GameObject.Find("Vita3").GetComponent<Image>(), gm.vita3);
        Assert.True(gm.vita3.enabled);
    }

    [Fact]
    public void OnlyTheIconOfTheCurrentHealthShows()
    {
        var gm = Manager();
        EngineLoop.Frame(0.1f);
        gm.currentHealth = 2;
        // Only the icon whose number matches the health value is enabled, so health 2 lights only
        // vita2.
        gm.UpdateHealthUI();
        Assert.Equal(new[] { false, true, false }, new[] { gm.vita1.enabled, gm.vita2.enabled, gm.vita3.enabled });
    }

    [Fact]
    public void TheFanRechargesAfterItsTime()
    {
        var gm = Manager();
        EngineLoop.Frame(0.1f);
        gm.UseFan();
        Assert.Same(gm.fanEmptySprite, gm.fanIcon.sprite);
        // The fan is still unusable at 9.8 s and usable by 10.1 s, and the icon sprite changes at
        // the same moment.
        EngineLoop.Run(9.8f);
        Assert.False(gm.CanUseFan());
        Assert.Same(gm.fanEmptySprite, gm.fanIcon.sprite);
        EngineLoop.Run(0.3f);
        Assert.True(gm.CanUseFan());
        Assert.Same(gm.fanFullSprite, gm.fanIcon.sprite);
    }

    [Fact]
    public void MaskStaminaIsClampedAndShownOverAHundred()
    {
        var gm = Manager();
        EngineLoop.Frame(0.1f);
        // Regenerating from full stays at 100. Draining more than is left returns false and clamps
        // the value at 0.
        gm.RegenMaskStamina(50f);
        Assert.Equal(100f, gm.currentMaskStamina);
        Assert.False(gm.DrainMaskStamina(150f));
        Assert.Equal(0f, gm.currentMaskStamina);
        gm.RegenMaskStamina(50f);
        // The bar shows stamina divided by 100, so 50 gives 0.5.
        Assert.Equal(0.5f, gm.maskStaminaBar.value, 3);
        // After this drain 0.05 is left. A zero drain still reports success, yet HasMaskStamina
        // already reports false.
        gm.DrainMaskStamina(49.95f);
        Assert.True(gm.DrainMaskStamina(0f));
        Assert.False(gm.HasMaskStamina());
    }
}
