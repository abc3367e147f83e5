/*
 * Drives the combination lock, its dials, doors and the item inventory through direct calls and
 * timed engine runs. Lock builds a lock at (1, 2, 3) with one dial per solution entry, each dial
 * sharing the same two shapes, and runs one frame before any press. Tests check logged messages,
 * played clips, dial text and sprites, latch and wheel rotation, camera travel, depth-of-field
 * focus and door positions. They also check the static PlayerMovement.canMove flag, which Dispose
 * puts back along with the engine loop.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PuzzleTests : EngineTest, IDisposable
{
    /// <summary>
    /// Distinct clips let assertions tell the success, failure and click sounds apart by reference.
    /// </summary>
    readonly AudioClip ok = new AudioClip(), fail = new AudioClip(), click = new AudioClip();
    readonly Sprite[] shapes = { new Sprite(), new Sprite() };

    /// <summary>
    /// canMove is static, so a test that leaves it false would carry over into the next test; it is
    /// reset along with the loop.
    /// </summary>
    public new void Dispose() { EngineLoop.Reset(); PlayerMovement.canMove = true; base.Dispose(); }

    static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 0.02f, $"{want} != {got}");
    static void Turned(float y, Transform t) => Assert.True(Quaternion.Angle(Quaternion.Euler(0, y, 0), t.localRotation) < 0.1f);
    int Said(string s) => log.ToString().Split(s).Length - 1;

    CombinationLock Lock(Action<CombinationLock> setup, params int[] solution)
    {
        var lk = Spawn<CombinationLock>("Lock", l =>
        {
            l.solution = solution;
            l.audioSource = l.gameObject.AddComponent<AudioSource>();
            (l.successSound, l.failSound, l.clickSound) = (ok, fail, click);
            // The latch is a bare transform whose local rotation shows whether the lock opened.
            l.chiusura = new GameObject("Latch").transform;
            l.buttons = new ComboButton[solution.Length];
            setup?.Invoke(l);
        });
        // Set after spawning; the idle test compares against this exact position to detect the
        // shake.
        lk.transform.position = new Vector3(1, 2, 3);
        for (int i = 0; i < solution.Length; i++)
        {
            int k = i;
            // Dials are made after the lock so each can point back at it; k copies i for the
            // closure.
            lk.buttons[k] = Spawn<ComboButton>("Dial" + k, b =>
            {
                (b.lockMaster, b.buttonIndex, b.shapes) = (lk, k, shapes);
                b.partToRotate = new GameObject("Wheel").transform;
                b.textDisplay = Spawn<TextMeshProUGUI>("Text");
                b.shapeDisplay = Spawn<SpriteRenderer>("Shape");
            });
        }
        EngineLoop.Frame(0.01f);
        return lk;
    }

    [Fact]
    public void RightCombinationPansTheCameraAndOpensTheMatchingDoors()
    {
        var cam = Spawn<Camera>("Cam", c => c.gameObject.tag = "MainCamera");
        cam.transform.position = new Vector3(0, 1, -5);
        var view = new GameObject("View").transform;
        view.position = new Vector3(4, 2, 0);
        view.rotation = Quaternion.Euler(0, 90, 0);
        var volume = Spawn<Volume>("Volume");
        // Depth of field is added to the profile so the lock's focus changes can be read.
        var dof = volume.profile.Add<DepthOfField>();
        var door = Spawn<Door>("Door", d => (d.doorID, d.cameraViewPoint) = (3, new GameObject("DoorView").transform));
        var other = Spawn<Door>("Other", d => d.doorID = 4);
        // A disabled door with the matching id must stay out of allDoors and must not open.
        var off = Spawn<Door>("Off", d => d.doorID = 3);
        off.enabled = false;
        Assert.DoesNotContain(off, Door.allDoors);
        var lk = Lock(l => (l.targetDoorID, l.cameraViewPoint, l.globalVolume) = (3, view, volume), 2, 1);
        var (a, b) = (lk.buttons[0], lk.buttons[1]);

        a.OnInteract(); EngineLoop.Run(0.4f);
        a.OnInteract(); EngineLoop.Run(0.4f);
        // Two presses turn the wheel 80 degrees about z, 40 per step.
        Near(new Vector3(0, 0, 80), a.partToRotate.localEulerAngles);
        b.OnInteract();
        // The second dial reaching 1 completes the solution 2, 1: one success message, the success
        // clip played last, and player movement locked.
        Assert.Equal(1, Said("Combinazione Corretta"));
        Assert.Same(ok, lk.audioSource.played.Last());
        Assert.False(PlayerMovement.canMove);

        // Half a second in, the camera and focus are partway to their targets and the latch has
        // not turned yet.
        EngineLoop.Run(0.5f);
        Assert.InRange(cam.transform.position.x, 0.5f, 3.5f);
        Assert.InRange(dof.focusDistance.value, 2f, 9.5f);
        Turned(0, lk.chiusura);
        // At 1.6 seconds the camera sits at the view point facing 90 degrees and focus is 1.5. The
        // latch is at 40 degrees and door 3 has risen 5 units, while door 4 and the disabled door
        // stay at the origin.
        EngineLoop.Run(1.1f);
        Near(view.position, cam.transform.position);
        Turned(90, cam.transform);
        Turned(40, lk.chiusura);
        Assert.Equal(1.5f, dof.focusDistance.value, 2);
        Near(new Vector3(0, 5, 0), door.transform.position);
        Assert.Equal(Vector3.zero, other.transform.position + off.transform.position);
        // Movement returns between 3.4 and 3.7 seconds, with the camera back at its start and
        // focus at 10.
        EngineLoop.Run(1.8f);
        Assert.False(PlayerMovement.canMove);
        EngineLoop.Run(0.3f);
        Assert.True(PlayerMovement.canMove);
        Near(new Vector3(0, 1, -5), cam.transform.position);
        Turned(0, cam.transform);
        Assert.Equal(10f, dof.focusDistance.value, 2);
    }

    [Fact]
    public void UntouchedDialsDoNotCountAndAnOpenLockIgnoresPresses()
    {
        var lk = Lock(null, 1, 0);
        var (a, b) = (lk.buttons[0], lk.buttons[1]);
        // With a maximum of 2, the dial wraps from 2 back to 0 and its sprite follows the value.
        b.maxValue = 2;
        a.OnInteract();
        // Dial b has not been touched, so a at 1 alone does not solve the solution 1, 0.
        Assert.Equal(0, Said("Corretta"));
        b.OnInteract(); b.OnInteract();
        Assert.Equal("2", b.textDisplay.text);
        Assert.Same(shapes[1], b.shapeDisplay.sprite);
        b.OnInteract();
        Assert.Equal("0", b.textDisplay.text);
        Assert.Same(shapes[0], b.shapeDisplay.sprite);
        Assert.Equal(1, Said("Corretta"));
        Assert.True(PlayerMovement.canMove);
        EngineLoop.Run(0.4f);
        Turned(40, lk.chiusura);

        int played = lk.audioSource.played.Count;
        // Once the lock is open, presses still advance a's text to 2, but the lock plays nothing
        // and the latch is still at 40 after 6 seconds.
        a.OnInteract(); b.OnInteract(); b.OnInteract();
        EngineLoop.Run(6f);
        Assert.Equal(played, lk.audioSource.played.Count);
        Assert.Equal("2", a.textDisplay.text);
        Turned(40, lk.chiusura);
    }

    [Fact]
    public void AnIdleLockResetsItsDialsWithARedFlashAndAShake()
    {
        var lk = Lock(null, 1, 0);
        var (a, b) = (lk.buttons[0], lk.buttons[1]);
        a.textDisplay.color = Color.cyan;
        a.OnInteract(); b.OnInteract();
        // A wrong combination left idle is not failed before 4.9 seconds.
        EngineLoop.Run(4.9f);
        Assert.DoesNotContain(fail, lk.audioSource.played);

        bool red = false, shook = false;
        // Sampling every frame over the next second catches the brief red text and the offset
        // position.
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Frame(1f / 60f);
            red |= a.textDisplay.color.g < 0.2f;
            shook |= lk.transform.position != new Vector3(1, 2, 3);
        }
        Assert.True(red && shook);
        // The flash ends on white, not on the text's earlier cyan.
        Assert.Equal(Color.white, a.textDisplay.color);
        Assert.Equal(new Vector3(1, 2, 3), lk.transform.position);
        Assert.Same(fail, lk.audioSource.played.Last());
        Assert.Equal("00", a.textDisplay.text + b.textDisplay.text);
        Near(Vector3.zero, a.partToRotate.localEulerAngles);

        // After the reset b counts as untouched again, so a at 1 does not solve the lock.
        a.OnInteract();
        Assert.Equal(0, Said("Corretta"));
    }

    [Fact]
    public void DoorOpensOnTheRequiredActivationOnlyOnce()
    {
        var d = Spawn<Door>("Door", x => x.requiredActivations = 2);
        // Each run waits 1.6 seconds. Only the second attempt raises the door 5 units, and the
        // third changes nothing.
        d.AttemptOpen(); EngineLoop.Run(1.6f);
        Assert.Equal(Vector3.zero, d.transform.position);
        d.AttemptOpen(); EngineLoop.Run(1.6f);
        Near(new Vector3(0, 5, 0), d.transform.position);
        d.AttemptOpen(); EngineLoop.Run(1.6f);
        Near(new Vector3(0, 5, 0), d.transform.position);
    }

    static FakeInventory Inventory() => Spawn<FakeInventory>("Inventory", f =>
    {
        f.maskScript = Spawn<Mask1>("Mask", m => m.objectsToSee = new GameObject[0]);
        f.fanScript = Spawn<Ventaglio>("Fan");
        f.notificationText = Spawn<TextMeshProUGUI>("Note");
    });

    [Fact]
    public void PickedUpItemsAreEnabledAndAnnounced()
    {
        Spawn<GameManager>("GameManager");
        var inv = Inventory();
        var note = inv.notificationText;
        // Both item scripts start disabled and the notification starts invisible.
        Assert.False(inv.maskScript.enabled || inv.fanScript.enabled);
        Assert.Equal(0f, note.alpha);
        EngineLoop.Frame(0.01f);

        inv.UnlockItem("Maschera", PickupItem.ItemType.Maschera);
        Assert.True(GameManager.inst.hasMask && inv.maskScript.enabled);
        Assert.Equal("Hai ottenuto: Maschera", note.text);
        // The notice fades in over about one second.
        EngineLoop.Run(0.25f);
        Assert.InRange(note.alpha, 0.2f, 0.9f);
        EngineLoop.Run(0.75f);
        Assert.Equal(1f, note.alpha, 3);

        inv.UnlockItem("Ventaglio", PickupItem.ItemType.Ventaglio);
        Assert.True(GameManager.inst.hasFan && inv.fanScript.enabled);
        Assert.Equal("Hai ottenuto: Ventaglio", note.text);
        // A second notice arriving while the first is fully visible stays at 1 for 2.4 seconds,
        // then fades out by 3.1 seconds.
        EngineLoop.Run(2.4f);
        Assert.Equal(1f, note.alpha, 3);
        EngineLoop.Run(0.7f);
        Assert.Equal(0f, note.alpha, 3);
    }

    [Fact]
    public void WithoutAGameManagerNothingIsUnlocked()
    {
        var inv = Inventory();
        // Without a GameManager the unlock does nothing: the fan stays disabled and no text is
        // set.
        inv.UnlockItem("Ventaglio", PickupItem.ItemType.Ventaglio);
        Assert.False(inv.fanScript.enabled);
        Assert.Null(inv.notificationText.text);
    }
}
