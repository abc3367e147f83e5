/*
 * Caches the sibling EnemyLogic on Awake, while its per-frame update and all three instruction
 * steps do nothing.
 */
using UnityEngine;

public class EnemyWaitForInstruction : EnemyActions
{
    private EnemyLogic enemyLogic;

    private void Awake()
    {
        enemyLogic = GetComponent<EnemyLogic>();
    }
    private void Update()
    {
     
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
