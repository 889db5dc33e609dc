/*
 * Forwards Awake and OnEnable to the base unit without adding behaviour.
 */
using UnityEngine;

public class N5UnitMyFoot : N5UnitMyBase
{
    private void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        base.OnEnable();
    }
}
