/*
 * Chases the player with the parent NavMeshAgent while the shared state is OnVisionAggro. A
 * Player-tagged collider entering this trigger sets that state. Each frame in that state, it aims
 * the agent at the player's position, unstopped and at speed 2. In any other state, it stops the
 * agent and clears its path every frame.
 */
using UnityEngine;
using UnityEngine.AI;

public class OnVisionAggro : EnemyActions
{
   private NavMeshAgent agent;

    [SerializeField] private Transform player;
    private EnemyLogic enemyLogic;

    private float distance;

    private void Awake()
    {
        agent = GetComponentInParent<NavMeshAgent>();
        enemyLogic = GetComponentInParent<EnemyLogic>();
    }

    private void Update()
    {
        if (enemyLogic.currentState == EnemyLogic.State.OnVisionAggro)
        {
            InstructionEnter();
        }
        else if (enemyLogic.currentState != EnemyLogic.State.OnVisionAggro)
        {
            InstructionExit();
        }
    }

    

   

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            enemyLogic.currentState = EnemyLogic.State.OnVisionAggro;
        }
    }

    public override void InstructionEnter()
    {
        // Refreshing the destination every frame lets the agent follow a moving player.
        agent.SetDestination(player.position);
        agent.isStopped = false; 
        agent.speed = 2f;
        // False whenever this runs from Update; InstructionExit stops the agent in other states.
        if (enemyLogic.currentState != EnemyLogic.State.OnVisionAggro)
        {
            Debug.Log("if");
            InstructionBody();
        }
    }

    public override void InstructionBody()
    {
        agent.isStopped = true;
        agent.ResetPath();

    }

    public override void InstructionExit()
    {
        InstructionBody();
    }
}
