/*
 * Holds the enemy's current State, which the state components read every frame and overwrite from
 * their triggers. On Awake it caches the Animator, and its own instruction steps do nothing.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyLogic : EnemyActions
{
    public enum State
    {
        Wait,
        OnRandomSearch,
        OnVisionAggro,
        OnAttackStatus
    }

    private Animator animator;
    private EnemyActions enemyActions;
    public State currentState;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        enemyActions = GetComponent<EnemyActions>();
        // Starting in this state lets OnRandomSearch move the enemy from the first frame.
        currentState = State.OnRandomSearch;
    }

    public override void InstructionEnter()
    {

    }

    public override void InstructionBody()
    {

    }

    public override void InstructionExit()
    {

    }

}
