/*
 * Shows a short electric bolt effect: Play activates the object and enters ACTIVE, which restarts
 * the particle system, waits duration seconds (0.35 by default), then stops it and hides the
 * object.
 */
using UnityEngine;
using System.Collections;

public class N5UnitEletricBolt : N5Unit<N5UnitEletricBolt.BoltState>
{
    public float duration = 0.35f;

    public enum BoltState { IDLE, ACTIVE, END, }

	public void Play()
	{
        gameObject.SetActive( true );
        SetNextState(BoltState.ACTIVE);
        NextState();
    }

    protected IEnumerator ACTIVE_STATE()
    {
        var particleSystem = gameObject.GetComponent<ParticleSystem>();

        particleSystem.Clear(true);
        particleSystem.Play(true);

        yield return new WaitForSeconds(duration);

        particleSystem.Stop();
        gameObject.SetActive( false );
    }
}
