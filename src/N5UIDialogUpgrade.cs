/*
 * An empty MonoBehaviour: it holds no fields and runs no code.
 */
using UnityEngine;

public class N5UIDialogUpgrade : MonoBehaviour
{
}
