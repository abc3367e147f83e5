/*
 * Runs the enemy's attack loop while the player stays inside this trigger. Entering sets the
 * shared state to OnAttackStatus, cancels this component's pending coroutines and starts a cycle.
 * Each cycle starts a one-second coroutine that only logs, plus a two-second wait that calls
 * InstructionEnter again. The cycle repeats only while the state is still OnAttackStatus. Leaving
 * hands the state to OnVisionAggro so the chase resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
public class OnAttackMode : EnemyActions
{

    private EnemyLogic enemyLogic;
    private void Awake()
    {
        enemyLogic = GetComponentInParent<EnemyLogic>();
    }

    private void Update()
    {

        if (enemyLogic.currentState != EnemyLogic.State.OnAttackStatus)
        {
            InstructionExit();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            enemyLogic.currentState = EnemyLogic.State.OnAttackStatus;
            // Stopping first keeps a re-entry from running two overlapping attack loops.
            StopAllCoroutines();
            InstructionEnter();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            enemyLogic.currentState = EnemyLogic.State.OnVisionAggro;
        }
    }

    public override void InstructionEnter()
    {
        if (enemyLogic.currentState == EnemyLogic.State.OnAttackStatus)
        {
            StartCoroutine(Animazione());
            // Schedules the next cycle only while still attacking; a re-entry restarts the loop.
            InstructionBody();
        }

    }

    public override void InstructionBody()
    {
        StartCoroutine(WaitBeforeNextAttack());
    }

    public override void InstructionExit()
    {

    }

    public IEnumerator Animazione()
    {
        Debug.Log("Inizio Animazione");
        yield return new WaitForSecondsRealtime(1);
        Debug.Log("FineAnimazione");

    }

    public IEnumerator WaitBeforeNextAttack()
    {

        yield return new WaitForSecondsRealtime(2);
        InstructionEnter();


    }
}
