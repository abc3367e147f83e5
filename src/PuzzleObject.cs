using UnityEngine;

/// <summary>
/// Paired with PressurePlate.plateID: an object activates only the plate carrying the same number.
/// </summary>
public class PuzzleObject : MonoBehaviour
{
    //i can create the same object in 2 differente puzzles
    //ex i have 2 togetoher puzzles with cubes, so i give to the cube "1" id = 1 and cube "2" id = 2;
    //add all the object needed for the puzzle attached
    public int objectID;
}
