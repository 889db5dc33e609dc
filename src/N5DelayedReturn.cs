using UnityEngine;
using System.Collections;

public class N5DelayedReturn : MonoBehaviour 
{
	/// <summary>
	/// Seconds from each enable until the object goes back to the pool.
	/// </summary>
	public float delay = 1.5f;

	/// <summary>
	/// Stopping first means that re-enabling a pooled object restarts the countdown instead of
	/// running two timers.
	/// </summary>
	void OnEnable()
	{
		// stop coroutine that have same name
		StopCoroutine("CoroutineDelayedReturn");

		// then start another
		StartCoroutine("CoroutineDelayedReturn");
	}

	// coroutine version delayed return
	IEnumerator CoroutineDelayedReturn()
	{
		yield return new WaitForSeconds(delay);

		// pool
		LsObjectPool.Static.Return(gameObject);
	}
}
