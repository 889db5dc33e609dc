using UnityEngine;

/// <summary>
/// The enemy blocks in play, on a grid of 6 columns (x) by 10 rows (z).
/// </summary>
public class N5EnemyForce : MonoBehaviour
{
    N5UnitBlock[,] arrayBlock = new N5UnitBlock[6, 10];

    void Awake()
    {
        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    /// <summary>
    /// A killed block leaves the grid, so the cannons and the pet searching it find the blocks
    /// still in play.
    /// </summary>
    void EVENT_KILL_ENEMY(N5UnitBlock inBlock)
    {
        for (int x = 0; x < arrayBlock.GetLength(0); x++)
        {
            for (int z = 0; z < arrayBlock.GetLength(1); z++)
            {
                if (arrayBlock[x, z] == inBlock)
                {
                    arrayBlock[x, z] = null;
                }
            }
        }
    }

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
