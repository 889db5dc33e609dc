/*
 * An empty MonoBehaviour with no fields and no code of its own.
 */
using UnityEngine;

public class N5UIListItemCannonball : MonoBehaviour
{
}
