/*
 * Counts frame time until it passes duration or DestructQucikly raises the flag, then returns the
 * object to the pool when one exists and drops this component from N5FxControl.listAutoDestruct.
 */
using UnityEngine;
using System.Collections;

public class N5EffectAutoDestruct : MonoBehaviour
{
	public float duration;
	bool destructQuickly = false;


	// Use this for initialization
	void Start () 
	{
		StartCoroutine("CoroutineDestruct");
	}

	public void DestructQucikly()
	{
		destructQuickly = true;
	}

	// coroutine for destroying
	IEnumerator CoroutineDestruct()
	{
		float timeAccum = 0;

		while ( destructQuickly == false )	// then normal distruct action
		{
			if ( timeAccum > duration )
			{
				break;
			}
			
			timeAccum += Time.deltaTime;
			
			yield return null;
		}

        if (LsObjectPool.Static)
            LsObjectPool.Static.Return(gameObject);

        if ( N5FxControl.listAutoDestruct.Contains(this) )
            N5FxControl.listAutoDestruct.Remove(this);

        // restore mode
        destructQuickly = false;

        // Destroys only this component, not its GameObject.
        Destroy(this);
    }
}
