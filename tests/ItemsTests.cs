/*
 * Tests the mask, fan and pickup items, pressure plates and doors as they act through the
 * GameManager. GM sets ownership of both items at once, and Body makes a tagged, gravity-free 100
 * kg body with a box collider, a PuzzleObject id and a mesh. Trigger adds a sphere trigger, Mask
 * builds a Mask1 whose volume holds a vignette, and Plate adds a plate with a snap point one unit
 * up. Outlines gives a child count only when an "OutlineMesh" child exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;
using static UnityEngine.EngineLoop;

public class ItemsTests : EngineTest, System.IDisposable
{
    const string Q = "<Keyboard>/q", Click = "<Mouse>/leftButton";

    /// <summary>
    /// Listing IDisposable again makes this hiding Dispose the one called through the interface, so
    /// the engine and GameManager.inst are cleared before the console is restored.
    /// </summary>
    public new void Dispose() { Reset(); GameManager.inst = null; base.Dispose(); }

    static GameManager GM(bool owned = true) => Spawn<GameManager>("GM", g => g.hasMask = g.hasFan = owned);

    static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < .01f, a + "");

    static void Zero(Vector3 a) => Near(Vector3.zero, a);

    static Transform Child(Component p, Vector3 pos)
        => Spawn<MeshFilter>("Mount", m => m.transform.localPosition = pos, p.transform).transform;

    static Rigidbody Body(string tag, int id, Vector3 pos = default)
    {
        var rb = Spawn<Rigidbody>(tag, r => { r.useGravity = false; r.mass = 100; r.tag = tag; r.transform.position = pos; });
        var go = rb.gameObject;
        go.AddComponent<BoxCollider>();
        go.AddComponent<PuzzleObject>().objectID = id;
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return rb;
    }

    static T Trigger<T>(T c, Vector3 pos, float r = 10) where T : Component
    {
        c.transform.position = pos;
        var s = c.gameObject.AddComponent<SphereCollider>();
        (s.radius, s.isTrigger) = (r, true);
        return c;
    }

    static GameObject Model => Spawn<MeshRenderer>("Model").gameObject;

    static Mask1 Mask(out Vignette vig, params GameObject[] see)
    {
        var v = Spawn<Volume>("Vol");
        vig = v.profile.Add<Vignette>();
        var model = Model;
        return Spawn<Mask1>("Mask", m => { m.maskVolume = v; m.neonOutlineMaterial = new Material(null); m.objectsToSee = see; m.mask3DModel = model; });
    }

    static PressurePlate Plate(int id, Vector3 pos = default, GameObject ghost = null)
        => Trigger(Spawn<PressurePlate>("Plate", p => { p.plateID = id; p.ghostVisual = ghost; p.snapPoint = Child(p, Vector3.up); }), pos, 1);

    /// <summary>
    /// A result of 1 means the object has exactly its outline child, and 0 means it has no outline.
    /// </summary>
    static int Outlines(GameObject o) => o.transform.Find("OutlineMesh") ? o.transform.childCount : 0;

    [Fact]
    public void AMaskPickUpIsEquippedOnInteract()
    {
        var gm = GM(false);
        var mask = Spawn<Mask1>("Player", m => m.objectsToSee = new GameObject[0]);
        var mount = Child(mask, Vector3.up);
        mount.localScale = Vector3.one * .5f;
        var note = Spawn<TextMeshProUGUI>("Note");
        Spawn<FakeInventory>("Inv", i => { i.maskScript = mask; i.notificationText = note; });
        var cam = Spawn<Camera>("Cam");
        Spawn<PlayerInteraction>("Eyes", p => { p.playerCamera = cam; p.interactionLayer = 1; });
        var rb = Body("Item", 0, Vector3.forward * 2);
        var item = rb.gameObject.AddComponent<PickupItem>();
        (item.nomeDaVisualizzare, item.maskOffset) = ("Maschera", mount);
        var t = item.transform;
        Frame(.1f);
        Assert.False(mask.enabled);
        // The camera looks at the item two units ahead. Interacting equips the mask, makes the
        // item kinematic, turns off its collider and writes the notice.
        Press("<Keyboard>/e");
        Assert.True(gm.hasMask && mask.enabled && rb.isKinematic && !item.GetComponent<Collider>().enabled);
        Assert.Equal("Hai ottenuto: Maschera", note.text);
        Run(.1f);
        // Within 0.1 s the item has lifted above 1.5 and turned to face back, with a yaw between
        // 90 and 270.
        Assert.True(t.position.y > 1.5f);
        Assert.InRange(t.eulerAngles.y, 90, 270);
        // By 0.6 s it rests at the mount with the mount's scale, and its rigidbody has been
        // removed. By 1.05 s its renderer is hidden.
        Run(.5f);
        Zero(t.localPosition);
        Near(mount.localScale, t.lossyScale);
        Assert.True(t.parent == mount && mask.mask3DModel == item.gameObject && item.GetComponent<Renderer>().enabled && !item.GetComponent<Rigidbody>());
        Run(.45f);
        Assert.False(item.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void AFanPickUpMountsAndAnUnmatchedOneGoes()
    {
        var gm = GM(false);
        var fan = Spawn<Ventaglio>("Fan");
        Spawn<FakeInventory>("Inv", i => i.fanScript = fan);
        var f = Spawn<PickupItem>("F", p => { p.tipoOggetto = PickupItem.ItemType.Ventaglio; p.fanOffset = Child(fan, Vector3.right); });
        var lost = Spawn<PickupItem>("M", p => p.fanOffset = f.fanOffset);
        var coin = Spawn<CollectibleItem>("Coin", c => c.itemName = "Coin");
        Frame(.1f);
        f.OnInteract();
        // The second pickup keeps its default type. It still sets hasMask, but with no mask script
        // in the inventory it is destroyed.
        lost.OnInteract();
        coin.Interact();
        Assert.True(gm.hasFan && gm.hasMask && fan.enabled);
        Assert.False(lost || coin);
        Assert.Contains("Collected: Coin", log.ToString());
        Run(.65f);
        Assert.True(f.transform.parent == f.fanOffset && fan.fanModel == f.gameObject);
    }

    [Fact]
    public void TheMaskRevealsTheHiddenWhileOn()
    {
        var gm = GM();
        var seen = Spawn<MeshFilter>("Seen").gameObject;
        var ghost = new GameObject("G");
        ghost.SetActive(false);
        Plate(1, default, ghost);
        var m = Mask(out var vig, seen);
        var vol = m.maskVolume.gameObject;
        var r = m.mask3DModel.GetComponent<Renderer>();
        Frame(.1f);
        Assert.False(seen.activeSelf || vol.activeSelf);
        // Putting on the mask shows the listed object, the plate's ghost, one outline and the
        // model, and the model is hidden again after a second.
        Press(Q);
        Assert.True(m.maskOn && vol.activeSelf && seen.activeSelf && ghost.activeSelf && Outlines(seen) == 1 && r.enabled);
        Run(1f);
        Assert.False(r.enabled);
        Assert.Equal(.45f, vig.intensity.value, 3);
        // The loss fits 10 per second over the two 1/60 s press frames plus one second: 10 · 62/60
        // = 62/6.
        Assert.Equal(100 - 62 / 6f, gm.currentMaskStamina, 2);
        // Taking off the mask hides the revealed objects at once, but the volume waits for the 0.3
        // s fade and only then goes off with a zero vignette.
        Press(Q);
        Assert.False(m.maskOn || seen.activeSelf || ghost.activeSelf);
        Assert.True(vol.activeSelf);
        Run(.3f);
        Assert.False(vol.activeSelf || Outlines(seen) > 0);
        Assert.Equal(0f, vig.intensity.value);
    }

    [Fact]
    public void TheMaskNeedsStaminaAndFallsOffAtZero()
    {
        var gm = GM();
        var seen = Spawn<MeshFilter>("Seen").gameObject;
        var m = Mask(out _, seen);
        Frame(.1f);
        gm.currentMaskStamina = .05f;
        gm.staminaDrainPerSecond = 0;
        // 0.05 stamina is too little to put the mask on. Regeneration then adds 5 per second over
        // 62/60 s, which is 62/12.
        Press(Q);
        Assert.False(m.maskOn);
        Run(1f);
        Assert.Equal(.05f + 62 / 12f, gm.currentMaskStamina, 2);
        // Three presses toggle the mask on, off and on again. At zero stamina it switches off
        // within a frame.
        Press(Q);
        Press(Q);
        Press(Q);
        Run(.3f);
        Assert.True(m.maskOn && Outlines(seen) == 1);
        gm.currentMaskStamina = 0;
        Frame(.1f);
        Assert.False(m.maskOn);
    }

    [Fact]
    public void Mask3DShowsTheTaggedSpiritsWhileOn()
    {
        GM();
        var spirit = Spawn<MeshFilter>("Spirit", s => s.gameObject.tag = "object").gameObject;
        var v = Spawn<Volume>("Vol");
        var vig = v.profile.Add<Vignette>();
        var model = Model;
        var m = Spawn<Mask3D>("Mask", k => { k.maskVolume = v; k.neonOutlineMaterial = new Material(null); k.objectsToSee = new GameObject[0]; k.mask3DModel = model; });
        Frame(.1f);
        Assert.False(spirit.activeSelf || model.activeSelf || v.gameObject.activeSelf);
        Press(Q);
        // Objects tagged "object" appear only while Mask3D is on, and its model, volume and
        // outlines follow them.
        Assert.True(m.maskOn && spirit.activeSelf && model.activeSelf && v.gameObject.activeSelf && Outlines(spirit) == 1);
        Run(.4f);
        Assert.Equal(.45f, vig.intensity.value, 3);
        Press(Q);
        Run(.3f);
        Assert.False(spirit.activeSelf || model.activeSelf || v.gameObject.activeSelf || Outlines(spirit) > 0);
    }

    [Fact]
    public void ItemsStayOffUntilOwned()
    {
        var gm = GM(false);
        var m = Mask(out _);
        var model = Model;
        var spirit = Spawn<MeshFilter>("Spirit", s => s.gameObject.tag = "object").gameObject;
        var v = Spawn<Volume>("Vol");
        var m3 = Spawn<Mask3D>("Mask3D", k => { k.mask3DModel = model; k.maskVolume = v; k.objectsToSee = new[] { Model }; });
        var fan = Spawn<Ventaglio>("Fan");
        var fan3 = Spawn<Ventaglio3D>("Fan3D");
        Frame(.1f);
        Press(Q);
        Press(Click);
        // Without ownership every item component is disabled, and Q and a click change nothing,
        // not even fanCharged.
        Assert.False(m.enabled || m3.enabled || fan.enabled || fan3.enabled || model.activeSelf || m.maskOn || m3.maskOn || !gm.fanCharged);
        Assert.False(spirit.activeSelf || v.gameObject.activeSelf || m3.objectsToSee[0].activeSelf);
        GameManager.inst = null;
        // With no manager at all, a Mask3D must handle Q without logging an error.
        Spawn<Mask3D>("Unmanaged", k => k.objectsToSee = new GameObject[0]);
        Frame(.1f);
        Press(Q);
        Assert.DoesNotContain("Error", log.ToString());
    }

    [Fact]
    public void AnObjectSnapsOnItsPlateAndOpensTheDoor()
    {
        GM();
        var door = Spawn<Door>("Door", d => d.doorID = 1);
        var cube = Body("Object", 1, Vector3.up * 9);
        var ghost = new GameObject("G");
        var m = Mask(out _, cube.gameObject);
        var plate = Plate(1, Vector3.right * 5, ghost);
        plate.snapPoint.rotation = Quaternion.Euler(0, 90, 0);
        Frame(.1f);
        Press(Q);
        Assert.Equal(1, Outlines(cube.gameObject));
        cube.transform.position = plate.transform.position;
        Frame(.1f);
        // On touching its plate the object is frozen and loses its outline and its ghost, and it
        // is removed from the mask's list.
        Assert.True(cube.isKinematic && !cube.useGravity && Outlines(cube.gameObject) == 0 && !ghost.activeSelf);
        Assert.Empty(m.objectsToSee);
        Run(1.5f);
        // After 1.5 s it sits at the snap point's position and rotation, and door 1 has risen to a
        // height of 5.
        Near(plate.snapPoint.position, cube.position);
        Near(plate.snapPoint.eulerAngles, cube.transform.eulerAngles);
        Near(Vector3.up * 5, door.transform.position);
        Press(Q);
        Press(Q);
        Assert.False(ghost.activeSelf);
    }

    [Fact]
    public void APlateTakesOnlyTheFirstMatchWhileMasked()
    {
        GM();
        Mask(out _);
        Plate(1);
        Frame(.1f);
        // An object that arrived before the mask was on is not taken. The wrong id and the wrong
        // tag are refused, and after one match the plate takes no more.
        var early = Body("Object", 1);
        Frame(.1f);
        Press(Q);
        var badId = Body("Object", 2);
        var badTag = Body("Untagged", 1);
        var right = Body("Object", 1);
        Frame(.1f);
        var next = Body("Object", 1);
        Frame(.1f);
        Assert.Equal(new[] { false, false, false, true, false }, System.Array.ConvertAll(new[] { early, badId, badTag, right, next }, b => b.isKinematic));
    }

    [Fact]
    public void UnmaskedTwoPlatesOpenADoorThatNeedsTwo()
    {
        var door = Spawn<Door>("Door", d => { d.doorID = 2; d.requiredActivations = 2; });
        var other = Spawn<Door>("Other", d => d.doorID = 3);
        var at = Vector3.forward * 5;
        // With no GameManager in the scene, the plates accept objects without any mask. The door
        // needing two activations opens only after the second plate is filled, and door 3 never
        // moves.
        Plate(2);
        Plate(2, at);
        Body("Object", 2);
        Run(1.6f);
        Zero(door.transform.position);
        Body("Object", 2, at);
        Run(1.6f);
        Near(Vector3.up * 5, door.transform.position);
        Zero(other.transform.position);
    }

    [Fact]
    public void TheFanWavePushesEnemiesOnceAsItArrives()
    {
        var gm = GM();
        var model = Model;
        // The fan's trigger of radius 10 is at height 3, so the enemy at (0, −3, 6), about 8.5
        // away, is inside it.
        var fan = Trigger(Spawn<Ventaglio>("Fan", f => f.fanModel = model), Vector3.up * 3);
        var mat = fan.gameObject.AddComponent<MeshRenderer>().material;
        var foe = Body("enemy", 0, new Vector3(0, -3, 6));
        Run(.1f);
        Press(Click);
        // The click shows the model and starts the shader's _AnimTime, but the enemy is not pushed
        // until the wave reaches it about 0.16 s later.
        Assert.True(model.activeSelf && model.GetComponent<MeshRenderer>().enabled && !gm.fanCharged);
        Zero(foe.linearVelocity);
        Assert.InRange(mat.GetFloat("_AnimTime"), .05f, .2f);
        Run(.16f);
        var push = new Vector3(0, .05f, .0707f);
        Near(push, foe.linearVelocity);
        Near(Vector3.one, model.transform.localScale);
        // A second click during recovery adds no push. Once the wave ends, the model hides and
        // _AnimTime returns to 0.
        Press(Click);
        Run(.6f);
        Near(push, foe.linearVelocity);
        Assert.False(model.activeSelf);
        Assert.Equal(0f, mat.GetFloat("_AnimTime"));
    }

    [Fact]
    public void AnEnemyThatLeftTheFanIsNotPushed()
    {
        var gm = GM();
        Trigger(Spawn<Ventaglio>("Fan"), Vector3.zero);
        var foe = Body("enemy", 0, Vector3.forward * 3);
        Frame(.1f);
        // At 12 units the enemy has left the 10-unit trigger, so the fan fires and discharges but
        // pushes nothing.
        foe.transform.position = Vector3.forward * 12;
        Frame(.1f);
        Press(Click);
        Run(.6f);
        Assert.False(gm.fanCharged);
        Zero(foe.linearVelocity);
    }

    [Fact]
    public void TheSweepPushesOncePerWaveAfterACooldown()
    {
        var gm = GM();
        var model = new GameObject("Model");
        var fan = Trigger(Spawn<Ventaglio3D>("Fan", f => f.fanModel = model), Vector3.zero);
        var foe = Body("enemy", 0, new Vector3(3, 0, 4));
        Frame(.1f);
        Press(Click);
        Assert.False(gm.fanCharged);
        var t = model.transform;
        Assert.InRange(t.localEulerAngles.y, 249, 271);
        // The push is 0.15 along the flat direction (3, 4)/5, which gives 0.09 and 0.12, plus
        // 0.075 upward.
        var push = new Vector3(.09f, .075f, .12f);
        Near(push, foe.linearVelocity);
        // The model sweeps from about 260 to 90 degrees without coming within 45 degrees of 180,
        // so it passes through 0.
        for (int i = 0; i < 36; i++) { Frame(1 / 60f); Assert.True(Mathf.Abs(t.localEulerAngles.y - 180) > 45); }
        Assert.Equal(90, t.localEulerAngles.y, 1);
        Near(push, foe.linearVelocity);
        gm.fanCharged = true;
        // A click during the cooldown does nothing. After 0.4 s more, a click fires again and
        // doubles the push.
        Press(Click);
        Assert.True(gm.fanCharged);
        Run(.4f);
        Press(Click);
        Assert.False(gm.fanCharged);
        Near(push * 2, foe.linearVelocity);
        gm.fanCharged = true;
        // A fan that has been turned off and on again can still fire.
        fan.gameObject.SetActive(false);
        Frame(.1f);
        fan.gameObject.SetActive(true);
        Press(Click);
        Assert.False(gm.fanCharged);
    }
}
