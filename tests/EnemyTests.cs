/*
 * Drives one enemy through its wander, chase and attack states on the test engine and checks both
 * its motion and the lines its scripts log. Build assembles the enemy while it is inactive, with a
 * NavMeshAgent, a kinematic body, a 5-unit vision zone carrying OnVisionAggro and OnRandomSearch,
 * and a 1-unit attack zone, and it puts the player 20 units away on x. Each test then moves the
 * player with Near and reads e.currentState after the frames have run.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using S = EnemyLogic.State;

public class EnemyTests : EngineTest
{
    EnemyLogic e; NavMeshAgent agent; OnRandomSearch w; Transform p;
    /// <summary>
    /// F is one frame at 60 fps, so a speed of 2 units per second should move the enemy 2/60 of a
    /// unit in each step.
    /// </summary>
    const float F = 1f / 60f;

    void Build()
    {
        // A fixed seed makes the random wander directions and change times repeat from run to run.
        Random.InitState(7);
        p = Spawn<SphereCollider>("Player", c => { c.tag = "Player"; c.radius = 0.5f; }).transform;
        p.position = new Vector3(20, 0, 0);
        var root = new GameObject("Enemy");
        // The root stays inactive until the end of Build, so its scripts start only after the
        // player reference and the enemy transform are set.
        root.SetActive(false);
        e = root.AddComponent<EnemyLogic>();
        agent = root.AddComponent<NavMeshAgent>();
        root.AddComponent<Rigidbody>().isKinematic = true;
        var v = Zone(5f, root).AddComponent<OnVisionAggro>();
        // The player field is not public, so it is set through reflection; if it were renamed,
        // GetField would return null and SetValue would throw.
        typeof(OnVisionAggro).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(v, p);
        w = v.gameObject.AddComponent<OnRandomSearch>();
        w.enemy = root.transform;
        Zone(1f, root).AddComponent<OnAttackMode>();
        root.SetActive(true);
    }

    static GameObject Zone(float r, GameObject root) =>
        Spawn<SphereCollider>("Zone", c => { c.isTrigger = true; c.radius = r; }, root.transform).gameObject;

    /// <summary>
    /// Running one short frame lets trigger enter and exit events fire before the caller reads the
    /// state.
    /// </summary>
    void Near(float d) { p.position = e.transform.position + new Vector3(d, 0, 0); EngineLoop.Frame(0.02f); }
    /// <summary>
    /// Only whole lines that equal the text after trimming are counted, so a longer line that
    /// merely contains it does not count.
    /// </summary>
    int Count(string s) => log.ToString().Split('\n').Count(l => l.Trim() == s);

    [Fact]
    public void WandersChasesAttacksAndGivesUpAsThePlayerComesAndGoes()
    {
        Build();
        // With the player at 20 units, outside the 5-unit vision zone, the enemy should be
        // wandering and have moved off the origin.
        EngineLoop.Run(1f);
        Assert.Equal(S.OnRandomSearch, e.currentState);
        Assert.NotEqual(Vector3.zero, e.transform.position);
        Near(3f);
        Assert.Equal(S.OnVisionAggro, e.currentState);
        // Starting from 3 units away, one second is enough for the chase to reach the 1-unit
        // attack zone and log exactly one attack start.
        EngineLoop.Run(1f);
        Assert.Equal(S.OnAttackStatus, e.currentState);
        Assert.Equal(1, Count("Inizio Animazione"));
        Near(3f);
        Assert.Equal(S.OnVisionAggro, e.currentState);
        // At 30 units the enemy drops back to wandering, and four more seconds of wandering must
        // add no attack start.
        Near(30f);
        Assert.Equal(S.OnRandomSearch, e.currentState);
        EngineLoop.Run(4f);
        Assert.Equal(1, Count("Inizio Animazione"));
    }

    [Fact]
    public void WandersFlatAtItsSpeedFacingItsWayAndTurnsWithinItsTimes()
    {
        Build();
        // Narrowing the change interval to 0.5–1 s makes the 300 frames (5 s) contain several
        // turns to time.
        w.minChangeTime = 0.5f; w.maxChangeTime = 1f;
        Vector3 last = default, dir = default;
        float changed = F;
        for (int i = 0; i < 300; i++)
        {
            var at = e.transform.position;
            EngineLoop.Frame(F);
            var step = e.transform.position - at;
            Assert.Equal(0f, step.y, 5);
            Assert.Equal(2f * F, step.magnitude, 4);
            Assert.True(Vector3.Distance(step.normalized, e.transform.forward) < 1e-3f);
            // A turn is any change of direction larger than 1e-3. The gap since the previous turn
            // may run one frame past maxChangeTime, because a change only shows up on a frame
            // boundary.
            if (i > 0 && Vector3.Distance(step.normalized, dir) > 1e-3f)
            {
                Assert.InRange(Time.time - changed, 0.5f - 1e-3f, 1f + F + 1e-3f);
                changed = Time.time;
            }
            dir = step.normalized;
        }
        // The last turn falls between 3 and 5 s, which shows that turns kept happening late in the
        // run.
        Assert.InRange(changed, 3f, 5f);
    }

    [Fact]
    public void ChasesThePlayerAtSpeedTwoUntilItLeavesItsSight()
    {
        Build();
        // This box collider has no Player tag. The enemy stays in OnRandomSearch while the box
        // sits inside its zones, and its leaving later does not end the chase.
        var crate = Spawn<BoxCollider>("Crate").transform;
        crate.position = e.transform.position;
        EngineLoop.Frame(F);
        Assert.Equal(S.OnRandomSearch, e.currentState);
        Near(4f);
        for (int i = 0; i < 30; i++)
        {
            // The player drifts 0.05 sideways each frame. Each frame the agent's destination must
            // match the player, and the gap must shrink by exactly 2F.
            p.position += new Vector3(0, 0, 0.05f);
            var d = Vector3.Distance(e.transform.position, p.position);
            EngineLoop.Frame(F);
            Assert.Equal(p.position, agent.destination);
            Assert.Equal(d - 2f * F, Vector3.Distance(e.transform.position, p.position), 3);
        }
        crate.position = new Vector3(0, 50, 0);
        EngineLoop.Frame(F);
        Assert.Equal(S.OnVisionAggro, e.currentState);
        Near(30f);
        Assert.Equal(S.OnRandomSearch, e.currentState);
        // With moveSpeed at zero, wandering must not move the enemy at all for a whole second.
        w.moveSpeed = 0f;
        var at = e.transform.position;
        EngineLoop.Run(1f);
        Assert.Equal(at, e.transform.position);
    }

    [Fact]
    public void AttacksEveryTwoSecondsOnlyWhileInRangeAndNeverTwiceOver()
    {
        Build();
        Near(3f);
        // Going first to 3 units and then to 0 passes through the vision zone into the attack
        // zone.
        Near(0f);
        Assert.Equal(S.OnAttackStatus, e.currentState);
        EngineLoop.Run(0.98f);
        Assert.Equal(0, Count("FineAnimazione"));
        // By about 2.5 s there are two starts and one end, which fits a new attack every two
        // seconds.
        EngineLoop.Run(1.5f);
        Assert.Equal((2, 1), (Count("Inizio Animazione"), Count("FineAnimazione")));
        // Leaving the range lets the running attack finish (two ends) without starting another.
        // Chasing back in restores the attack state, and four starts are then logged in total.
        Near(3f);
        EngineLoop.Run(0.6f);
        Assert.Equal((2, 2), (Count("Inizio Animazione"), Count("FineAnimazione")));
        EngineLoop.Run(2.6f);
        Assert.Equal(S.OnAttackStatus, e.currentState);
        Assert.Equal(4, Count("Inizio Animazione"));
    }
}
