/*
 * An empty MonoBehaviour; it declares no fields and runs nothing.
 */
using UnityEngine;

public class N5UIListItemKnight : MonoBehaviour
{
}
