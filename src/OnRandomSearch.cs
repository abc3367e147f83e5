/*
 * Makes the enemy wander while the shared state is OnRandomSearch. Each frame in that state, it
 * moves the enemy transform along a random direction at moveSpeed units per second. After a random
 * delay between minChangeTime and maxChangeTime, it picks a new direction and turns the enemy to
 * face it. When the player leaves this trigger, the state returns to OnRandomSearch.
 */
using UnityEngine;
using UnityEngine.AI;

public class OnRandomSearch : EnemyActions
{
    public Transform enemy;
    public float moveSpeed = 2f;
    public float minChangeTime = 1f;
    public float maxChangeTime = 3f;
    public bool horizontalOnly = true;
    private EnemyLogic enemyLogic;
    private Vector3 moveDirection;
    /// <summary>
    /// Starts at zero, so the first frame in the wandering state picks a direction immediately.
    /// </summary>
    private float nextChangeTime;
    private void Awake()
    {
        enemyLogic = GetComponentInParent<EnemyLogic>();
    }
    
    
    private void Update()
    {
        if (enemyLogic.currentState == EnemyLogic.State.OnRandomSearch)
        {
            InstructionEnter();
            return;
        }
        else if (enemyLogic.currentState != EnemyLogic.State.OnRandomSearch)
        {
            InstructionExit();
        }
    }

   

   


    /// <summary>
    /// Only the player leaving returns the enemy to wandering.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
            enemyLogic.currentState = EnemyLogic.State.OnRandomSearch;

    }

    public override void InstructionEnter()
    {
        // Cambia direzione se necessario
        if (Time.time >= nextChangeTime)
        {
            InstructionBody();
        }

        // Movimento
        Vector3 movement = moveDirection.normalized * moveSpeed * Time.deltaTime;

        // Normalizing makes the speed independent of the random vector's length. With moveSpeed 2
        // and a 0.02-second frame, the enemy moves 0.04 units.
        enemy.transform.position += movement;
    }

    public override void InstructionBody()
    {
        // Nuova direzione casuale
        moveDirection = Random.insideUnitSphere;
        // Flattening can shorten the vector, but the normalized move in InstructionEnter keeps the
        // full speed.
        if (horizontalOnly) moveDirection.y = 0f;

        // Prossimo cambio casuale
        nextChangeTime = Time.time +
            Random.Range(minChangeTime, maxChangeTime);

        // Ruota il modello
        enemy.transform.LookAt(transform.position + moveDirection);
    }

    public override void InstructionExit()
    {

    }
}
