using UnityEngine;

/// <summary>
/// Sits on the game master's object beside N5EnemyForce.
/// </summary>
public class N5SpellManager : MonoBehaviour
{
}
