/*
 * Checks the interaction, grabbing, hazard, portal and door-trigger scripts by placing box
 * colliders along an axis, stepping the engine in 0.02-second frames, and pressing or holding E.
 * Solid, Trigger and Player build the scene pieces. Aim and Grabber set up a camera-based player
 * with a target, Grabber2D sets up a sprite-facing one, and Manager loads a level whose own
 * GameManager copy destroys itself. Assertions read button values, crosshair look, rigidbody
 * gravity and damping, health and hearts, the active scene and logged warnings or errors.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PhysicsTests : EngineTest
{
    const string E = "<Keyboard>/e";

    /// <summary>
    /// Gives every non-collider component a BoxCollider so rays, sweeps and triggers can hit it;
    /// the caller's setup runs last, after position and layer are set.
    /// </summary>
    static T Solid<T>(Vector3 at, Action<T> setup = null, int layer = 0) where T : Component
        => Spawn<T>(typeof(T).Name, c =>
        {
            c.transform.position = at;
            c.gameObject.layer = layer;
            if (!(c is Collider)) c.gameObject.AddComponent<BoxCollider>();
            setup?.Invoke(c);
        });

    /// <summary>
    /// Places the piece on the x axis and makes its box a trigger before the caller's setup runs.
    /// </summary>
    static T Trigger<T>(float x, Action<T> setup = null) where T : Component
        => Solid<T>(new Vector3(x, 0, 0), c => { c.GetComponent<BoxCollider>().isTrigger = true; setup?.Invoke(c); });

    static BoxCollider Player(float x) => Solid<BoxCollider>(new Vector3(x, 0, 0), p => p.tag = "Player");

    static void Step() => EngineLoop.Frame(0.02f);

    static (PlayerInteraction, Image, ComboButton) Aim(float z)
    {
        // Turning the camera 90 degrees about y points its forward along +x, toward the button
        // placed at (z, 0, 0) on layer 8.
        var cam = Spawn<Camera>("Cam", c => c.transform.rotation = Quaternion.Euler(0, 90, 0));
        var hair = Spawn<Image>("Crosshair");
        // The mask 1 << 8 selects only layer 8.
        var pi = Spawn<PlayerInteraction>("Player", p => { p.playerCamera = cam; p.crosshairImage = hair; p.interactionLayer = 1 << 8; });
        return (pi, hair, Solid<ComboButton>(new Vector3(z, 0, 0), layer: 8));
    }

    [Fact]
    public void TheCrosshairMarksTheButtonInViewAndEAdvancesIt()
    {
        var (pi, hair, button) = Aim(2f);
        Step();
        Assert.Equal(pi.interactColor, hair.color);
        Assert.Equal(pi.targetScale, hair.transform.localScale);
        Press(E);
        Assert.Equal(1, button.currentValue);
    }

    [Fact]
    public void NoTargetOffTheLayerBeyondReachOrBehindAPlainCollider()
    {
        var (pi, hair, button) = Aim(2f);
        void Untargeted()
        {
            Step();
            Press(E);
            Assert.Equal(pi.normalColor, hair.color);
            Assert.Equal(Vector3.one, hair.transform.localScale);
            Assert.Equal(0, button.currentValue);
        }
        // Each case starts from a targeted frame. The button is first moved out to 3.6 units, then
        // put on layer 0 outside the mask, then screened by a plain collider at x = 1 on layer 8,
        // which the ray meets first.
        Step();
        button.transform.position = new Vector3(3.6f, 0, 0);
        Untargeted();
        button.transform.position = new Vector3(2, 0, 0);
        button.gameObject.layer = 0;
        Untargeted();
        button.gameObject.layer = 8;
        Solid<BoxCollider>(new Vector3(1, 0, 0), layer: 8);
        Untargeted();
    }

    static (Rigidbody, Transform) Grabber(float z)
    {
        // The camera keeps its default pose, so grabs reach along +z toward the body at (0, 0, z).
        var cam = Spawn<Camera>("Cam");
        var hold = new GameObject("Hold").transform;
        hold.position = new Vector3(0, 0, 1.5f);
        hold.rotation = Quaternion.Euler(0, 90, 0);
        // grabLayer 1 is the mask for layer 0, which is the layer Solid gives the body by default.
        Spawn<PhysicsGrabber>("Player", g => { g.playerCamera = cam; g.holdPosition = hold; g.grabLayer = 1; });
        return (Solid<Rigidbody>(new Vector3(0, 0, z)), hold);
    }

    /// <summary>
    /// A dropped body has gravity back and the given linear damping: 1 after a real grab, 0 when it
    /// was never taken.
    /// </summary>
    static void Dropped(Rigidbody rb, float damping)
    {
        Assert.True(rb.useGravity);
        Assert.Equal(damping, rb.linearDamping);
    }

    [Fact]
    public void HoldingEPullsTheBodyToTheHoldPointAndReleasingDropsIt()
    {
        var (rb, hold) = Grabber(2.5f);
        // Holding E grabs at once: gravity goes off and both dampings become 10 while held.
        InputSystem.Set(E, 1);
        Assert.False(rb.useGravity);
        Assert.Equal(new[] { 10f, 10f }, new[] { rb.linearDamping, rb.angularDamping });
        // One second pulls the body to within 0.2 units and 1 degree of the hold point's pose.
        EngineLoop.Run(1f);
        Assert.True(Vector3.Distance(rb.position, hold.position) < 0.2f);
        Assert.True(Quaternion.Angle(rb.rotation, hold.rotation) < 1f);
        InputSystem.Set(E, 0);
        Dropped(rb, 1f);
        Assert.Equal(0.05f, rb.angularDamping);
    }

    [Fact]
    public void AFarOrKinematicBodyIsNotGrabbedOrHeld()
    {
        // At 3.6 units the body is out of reach; moved to 2.5 but kinematic, it is still refused,
        // so its damping stays 0.
        var (rb, _) = Grabber(3.6f);
        Press(E);
        rb.transform.position = new Vector3(0, 0, 2.5f);
        rb.isKinematic = true;
        Press(E);
        Dropped(rb, 0f);
        rb.isKinematic = false;
        // A body grabbed while free is dropped, with damping 1, once it turns kinematic during the
        // hold.
        InputSystem.Set(E, 1);
        Step();
        rb.isKinematic = true;
        Step();
        Dropped(rb, 1f);
    }

    static Transform Facing(float x)
    {
        var sprite = new GameObject("Sprite").transform;
        // The sign of the x scale gives the facing: -1 faces left, +1 faces right.
        sprite.localScale = new Vector3(x, 1, 1);
        return sprite;
    }

    [Fact]
    public void EUsesTheFirstInteractableOnTheFacingSideOnly()
    {
        var sprite = Facing(-1);
        var player = Spawn<PlayerInteraction2D>("Player", p => { p.characterSprite = sprite; p.interactRange = 0.5f; p.interactionLayer = 1; });
        // A plain collider shares a's spot. The test expects exactly one of a and b to advance,
        // and nothing on the right.
        Solid<BoxCollider>(new Vector3(-0.8f, 1, 0));
        var a = Solid<ComboButton>(new Vector3(-0.8f, 1, 0));
        var b = Solid<ComboButton>(new Vector3(-1f, 1, 0));
        var right = Solid<ComboButton>(new Vector3(0.8f, 1, 0));
        Press(E);
        Assert.Equal(new[] { 1, 0 }, new[] { a.currentValue + b.currentValue, right.currentValue });
        sprite.localScale = Vector3.one;
        Press(E);
        Assert.Equal(1, right.currentValue);
        // Far from everything, E finds nothing and exactly one warning is in the log, since
        // splitting on the marker yields two pieces.
        player.transform.position = new Vector3(9, 0, 0);
        Press(E);
        Assert.Equal(2, log.ToString().Split("Warning: ").Length);
    }

    static Transform Grabber2D(float facing)
    {
        var hold = new GameObject("Hold").transform;
        // The hold point sits one unit ahead on the facing side, at the bodies' height of 1.
        hold.position = new Vector3(facing, 1, 0);
        var sprite = Facing(facing);
        Spawn<PhysicsGrabber2D>("Player", g => { g.characterSprite = sprite; g.holdPosition = hold; g.grabLayer = 1; });
        return hold;
    }

    [Fact]
    public void HoldingEDrawsTheBodyAheadToTheHoldPoint()
    {
        var hold = Grabber2D(1);
        var rb = Solid<Rigidbody>(new Vector3(1.4f, 1, 0));
        InputSystem.Set(E, 1);
        EngineLoop.Run(1f);
        // This check is tighter than the 3D grab: the body must be within 0.01 units after one
        // second.
        Assert.True(Vector3.Distance(rb.position, hold.position) < 0.01f);
        Assert.False(rb.useGravity);
        InputSystem.Set(E, 0);
        Dropped(rb, 1f);
    }

    [Fact]
    public void TheSweepRefusesAKinematicBodyAndTakesTheFirstFreeOne()
    {
        Grabber2D(-1);
        // Facing left, the test expects the kinematic body to be refused with an error and a to be
        // taken even though b sits closer. The body behind is left alone.
        var stuck = Solid<Rigidbody>(new Vector3(-0.9f, 1, 0), r => r.isKinematic = true);
        var a = Solid<Rigidbody>(new Vector3(-1.3f, 1, 0));
        var b = Solid<Rigidbody>(new Vector3(-1.2f, 1, 0));
        var behind = Solid<Rigidbody>(new Vector3(1.6f, 1, 0));
        InputSystem.Set(E, 1);
        Assert.Contains("Error: ", log.ToString());
        Assert.Equal(new[] { true, false, true, true }, new[] { stuck.useGravity, a.useGravity, b.useGravity, behind.useGravity });
    }

    /// <summary>The kept GameManager, in a level loaded after it; the level's own copy, which its
    /// inspector fields point at, destroys itself.</summary>
    static GameManager Manager(out GameManager own)
    {
        // Spawned before the level loads, this is the manager that is kept.
        var gm = Spawn<GameManager>("GameManager");
        GameManager copy = null;
        SceneManager.Register("LVL2", () =>
        {
            // The level supplies three hearts named Vita1 to Vita3 and its own manager copy.
            for (int i = 1; i <= 3; i++) Spawn<Image>("Vita" + i);
            copy = Spawn<GameManager>("GameManager");
        });
        SceneManager.LoadScene("LVL2");
        Step();
        own = copy;
        return gm;
    }

    [Fact]
    public void ThePlayerLosesHealthInHazardsAndDiesInTheDeadlyOne()
    {
        var gm = Manager(out var own);
        Trigger<Damage>(2);
        // The deadly zone points at the level's own copy, which has destroyed itself; the test
        // still expects the zone to end the game.
        Trigger<DANNOTANTO>(4, d => d.gameManager = own);
        var player = Player(0);
        // A non-player box passes through both hazards first and must cost no health.
        var other = Solid<BoxCollider>(new Vector3(2, 0, 0));
        Step();
        other.transform.position = new Vector3(4, 0, 0);
        Step();
        Assert.Equal(3, gm.currentHealth);
        player.transform.position = new Vector3(2, 0, 0);
        Step();
        // One hit costs one of three health points and hides only the third heart.
        Assert.Equal(2, gm.currentHealth);
        Assert.True(gm.vita2.enabled);
        Assert.False(gm.vita3.enabled);
        player.transform.position = new Vector3(4, 0, 0);
        Step();
        Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ADamageZoneRestsTwoRealSecondsThenHitsAgain()
    {
        var gm = Manager(out var own);
        // The zone's own trigger box is the collider it disables while resting.
        var zone = Trigger<DamageZone>(0, z => { z.GameManager = own; z.damageZone = z.GetComponent<BoxCollider>(); }).damageZone;
        Player(0);
        Step();
        Assert.Equal(2, gm.currentHealth);
        // With time scale 0 the rest still ends between 1.9 and 2.1 seconds, so it is timed in
        // unscaled time.
        Time.timeScale = 0;
        EngineLoop.Run(1.9f);
        Assert.False(zone.enabled);
        EngineLoop.Run(0.2f);
        Assert.True(zone.enabled);
        Time.timeScale = 1;
        Step();
        // Once time runs again, the player is still standing in the re-enabled zone and is hit a
        // second time, so health goes from 2 to 1.
        Assert.Equal(1, gm.currentHealth);
    }

    [Fact]
    public void ThePlayerEnteringThePortalLoadsTheNextLevel()
    {
        Trigger<PortalController>(0);
        Player(0);
        Step();
        Assert.Equal("LVL2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheFirstPlayerEntryClosesTheDoorsOnceAndNoDoorsOnlyWarns()
    {
        var doors = new[] { Spawn<Animator>("D1"), Spawn<Animator>("D2") };
        // The second trigger, at x = 5, has no doors assigned.
        Trigger<theDoorsBefore>(0, t => t.doorAnimators = doors);
        Trigger<theDoorsBefore>(5);
        var player = Player(0);
        Step();
        Assert.True(doors[0].GetBool("isClosed") && doors[1].GetBool("isClosed"));
        // A door is reopened by hand, then the player re-enters twice, to show the first trigger
        // never closes it again.
        doors[0].SetBool("isClosed", false);
        for (int i = 0; i < 2; i++)
        {
            player.transform.position = new Vector3(5, 0, 0);
            Step();
            player.transform.position = Vector3.zero;
            Step();
        }
        Assert.False(doors[0].GetBool("isClosed"));
        // Two warnings are expected from a loop that enters the doorless trigger twice.
        Assert.Equal(2, log.ToString().Split("Warning: ").Length - 1);
    }
}
