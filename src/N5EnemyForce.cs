using UnityEngine;

/// <summary>
/// The enemy blocks in play, on a grid of 6 columns (x) by 10 rows (z).
/// </summary>
public class N5EnemyForce : MonoBehaviour
{
    N5UnitBlock[,] arrayBlock = new N5UnitBlock[6, 10];

    /// <summary>
    /// The blocks of the last round leave play and the grid is emptied.
    /// </summary>
    public void Reset()
    {
        foreach (N5UnitBlock block in arrayBlock)
        {
            if (block)
            {
                block.gameObject.SetActive(false);
            }
        }
        System.Array.Clear(arrayBlock, 0, arrayBlock.Length);
    }

    /// <summary>
    /// The live grid itself, not a copy.
    /// </summary>
    public N5UnitBlock[,] GetEnemyForceArray()
    {
        return arrayBlock;
    }
}
