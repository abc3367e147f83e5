/*
 * Abstract base for enemy state behaviours, declaring the enter, body and exit steps that
 * subclasses implement.
 */
using UnityEngine;


public abstract class EnemyActions : MonoBehaviour
{
    private EnemyLogic enemyLogic;

    public abstract void InstructionEnter();
    public abstract void InstructionBody();
    public abstract void InstructionExit();

    private void Awake()
    {
        enemyLogic = GetComponent<EnemyLogic>();
    }
}
