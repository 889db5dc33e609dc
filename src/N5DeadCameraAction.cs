/*
 * Runs a short kill cinematic on this camera when the dead camera event arrives. The event handler
 * records the crasher and target, limits rendering to the action, effect and level layers, and
 * tweens the camera to a viewpoint while a look-at coroutine keeps it aimed. The state coroutines
 * then run FLYTO, LOOK_AT and RETURN in turn, each requesting the next through SetNextState and
 * NextState. LOOK_AT plays the effects, puts back layers, scale, rotation, culling mask and the
 * Awake camera pose, and RETURN hands control back to the orbit camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5DeadCameraAction : LsState<N5DeadCameraAction.EState>
{
    #region constant values
    const float constFlyTime = 1.0f;        // second
    #endregion

    #region public serialize properties
    public Texture2D fadeTexture;
    #endregion

    #region private properties
    // camera object to store
    Camera mainCamera;
    OrbitCamera orbitCamera;
    Vector3 originPosition;
    Vector3 originEulerAngle;
    float originFov;

    // target object become the target of camera FOV
    GameObject targetObject;
    Vector3 lookAtPosition;
    Quaternion rotationBackup;
    Transform transformCollide;
    Transform transformMonster;
    Vector3 collideLocalScale;

    // layer properties for camera culling mask
    int layerBackupCamera;
    int layerBackupCollide;
    int layerBackupMonster;

    N5UnitBlock.DamagedBy damagedBy = N5UnitBlock.DamagedBy.CRASH;
    #endregion

    #region public enum
    public enum EState
    {
        FLYTO,
        LOOK_AT,
        RETURN,
        END
    }
    #endregion


    #region MonoBehaviour functions
    void Awake()
    {
        mainCamera = GetComponent<Camera>();
        orbitCamera = GetComponent<OrbitCamera>();

        // The mask is captured once here, so LOOK_AT restores the mask the camera had at Awake,
        // not at the time of the event.
        layerBackupCamera = mainCamera.cullingMask;

        LsEventListener.AddListener("EVENT_ACTION_DEAD_CAMERA", this);

        // Pose saved at Awake; LOOK_AT snaps the camera back to these values rather than to where
        // it stood when the event fired.
        originPosition = transform.position;
        originEulerAngle = transform.eulerAngles;
        originFov = mainCamera.fieldOfView;
    }
    
    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }
    #endregion

    #region event functions
    /// <summary>
    /// CRASH aims at the midpoint of crasher and target and swings the viewpoint to one side; other
    /// damage types frame the target alone.
    /// </summary>
    void EVENT_ACTION_DEAD_CAMERA(Transform inCollideTransfrom, Transform inMobTransfrom, N5UnitBlock.DamagedBy inBy)
    {
        damagedBy = inBy;

        targetObject = inMobTransfrom.gameObject;
        Vector3 targetPosition;

        if ( damagedBy == N5UnitBlock.DamagedBy.CRASH )
        {
            lookAtPosition = (inCollideTransfrom.position + inMobTransfrom.position)*0.5f + Vector3.up*5f;

            // collider object will be crashed enemy
            rotationBackup = inCollideTransfrom.rotation;
            transformCollide = inCollideTransfrom;
            collideLocalScale = transformCollide.localScale;

            // scale up
            transformCollide.localScale = transformCollide.localScale*1.5f;

            Quaternion q = Quaternion.Euler(0,Random.Range(60f,120f),0);

            Vector3 dir = (inMobTransfrom.position - inCollideTransfrom.position).normalized;
            dir = q*dir;

            // Example: crasher at (0,0,0) and target at (10,0,0) give lookAt (5,5,0) and dir
            // (1,0,0); a random 90 degree yaw turns dir into (0,0,-1), so the camera flies to
            // (0,50,100), 100 units out to the side and 50 up.
            targetPosition = inCollideTransfrom.position - (dir*100.0f) + Vector3.up*50f;

            layerBackupCollide = inCollideTransfrom.gameObject.layer;
            // The crasher joins cam_action so it stays visible under the narrowed culling mask set
            // below; its old layer is kept for LOOK_AT.
            inCollideTransfrom.gameObject.SetLayerReculsively(LayerMask.NameToLayer("cam_action"));
        }
        else
        {
            lookAtPosition = (inMobTransfrom.position + Vector3.up*2.5f);
            // TransformDirection turns the offset into the target's own axes, so the camera lands
            // right of, above and behind it whichever way it faces.
            targetPosition = inMobTransfrom.position + inMobTransfrom.TransformDirection(75,30,-50);
        }

        transformMonster = inMobTransfrom;

        FlyCamera(targetPosition, "OnCompleteApproach");

        Goto(EState.FLYTO);

        // Only these three layers render during the action, hiding everything not moved into
        // cam_action.
        int cullingMask = ( 1 << LayerMask.NameToLayer("cam_action") ) | ( 1 << LayerMask.NameToLayer("effect") ) | ( 1 << LayerMask.NameToLayer("level") );
        // The boss layer is stored and put back with the crasher layer in LOOK_AT.
        layerBackupMonster = inMobTransfrom.gameObject.layer;
        mainCamera.cullingMask = cullingMask;
        inMobTransfrom.gameObject.SetLayerReculsively(LayerMask.NameToLayer("cam_action"));
    }
    #endregion

    #region private functions
    void FlyCamera(Vector3 inTargetPosition, string completeFuntion)
    {
        // iTween reads this hashtable and, when the move finishes after constFlyTime seconds,
        // calls the method named by completeFuntion on this object.
        Hashtable properties = LsUtiliTween.AddHash_position(null, inTargetPosition);
        properties = LsUtiliTween.AddHash_time(properties, constFlyTime);
        properties = LsUtiliTween.AddHash_easetype(properties, iTween.EaseType.easeOutExpo);
        properties = LsUtiliTween.AddHash_oncomplete(properties, completeFuntion);
        
        iTween.MoveTo(gameObject, properties);
    } 

    void OnCompleteApproach()
    {
    }

    void OnCompleteReturn()
    {
        SetNextState(EState.END);
    }

    IEnumerator CoroutineLookat()
    {
        while (true)
        {
            // Re-aims every frame so the camera keeps facing lookAtPosition while the tween moves
            // it; runs until LOOK_AT stops it by name.
            transform.LookAt(lookAtPosition);
            yield return null;
        }
    }



    #region IEnumerator functions
    IEnumerator FLYTO_STATE()
    {
        // Paused so the orbit camera does not override the tweened position; RETURN unpauses it.
        orbitCamera.pauseUpdate = true;
        // Started by name because only a coroutine started with a string can later be stopped with
        // StopCoroutine of that string.
        StartCoroutine("CoroutineLookat");

        // LOOK_AT begins after 0.25 seconds, while the one second fly tween is still moving the
        // camera.
        yield return new WaitForSeconds(0.25f);

        SetNextState(EState.LOOK_AT);
        NextState();

        yield return null;
    }

    IEnumerator LOOK_AT_STATE()
    {
        float timeScale = 0.05f;

        // Stays null outside CRASH, so the animator freeze and restore below apply only to the
        // crasher.
        N5UnitMyBase unitBase = null;
        if ( damagedBy == N5UnitBlock.DamagedBy.CRASH )
        {
            unitBase = transformCollide.GetComponent<N5UnitMyBase>();
            if ( unitBase )
            {
                unitBase.SetTriggerOnAnimator("attack_boss");
            }

            yield return new WaitForSeconds(0.1f);
            N5FxControl.PlayOnce("CFXM_Hit_Boss", lookAtPosition, 0.5f);
            yield return new WaitForSeconds(0.1f);

            Time.timeScale = timeScale;

            // WaitForSeconds counts scaled time, so 0.2f*timeScale is 0.01 game seconds, about 0.2
            // real seconds at a 0.05 scale.
            yield return new WaitForSeconds(0.2f*timeScale);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);

            // execute action by magic stuff
            N5UnitBlock unitEnemy = transformMonster.GetComponent<N5UnitBlock>();
            if ( unitEnemy )
            {
                float sizeOfCollider = 2.0f;
                BoxCollider boxCollider = unitEnemy.GetComponent<BoxCollider>();
                if ( boxCollider )
                {
                    sizeOfCollider = boxCollider.size.x;
                }

                // store fx to play
                string fxName = null;

                // decide fx to play by magic type
                if ( damagedBy == N5UnitBlock.DamagedBy.THUNDER )
                {
                    fxName = "CFXM_Spell_Thunderbolt";
                }
                else if ( damagedBy == N5UnitBlock.DamagedBy.FIREBALL )
                {
                    fxName = "CFXM_Spell_Fire";
                }

                int count = 0;
                while ( count < 10 )
                {
                    // Ten bursts land at random points inside a sphere whose radius is the
                    // collider's x size (2 without a BoxCollider), each 0.025 to 0.1 seconds
                    // apart.
                    Vector3 targetPosition = lookAtPosition + (Random.insideUnitSphere*sizeOfCollider);

                    N5FxControl.PlayOnce(fxName, targetPosition, 0.5f);

                    yield return new WaitForSeconds( Random.Range(0.025f,0.1f) );

                    ++count;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }

        N5FxControl.PlayOnce("Die_boss", lookAtPosition, 1.0f);
        // In the CRASH case time is still scaled by 0.05 here, so this wait lasts about one real
        // second.
        yield return new WaitForSeconds(0.05f);

        // stop enemy animation
        if ( unitBase )
        {
            unitBase.SetAnimatorSpeed(0f);
        }

        // reset time scale
        Time.timeScale = 1.0f;

        // Sent only to the target object, before the layers and camera pose are put back.
        LsEventListener.BroadcastToTarget("EVENT_END_OF_DEAD_CAMERA", targetObject);

        // play effect
        yield return new WaitForSeconds(0.75f);
                
        StopCoroutine("CoroutineLookat");

        // restore enemy animation
        if ( unitBase )
        {
            unitBase.SetAnimatorSpeed(1f);
        }

        // restore layer settings
        if ( damagedBy == N5UnitBlock.DamagedBy.CRASH )
        {
            transformCollide.rotation = rotationBackup;
            transformCollide.gameObject.SetLayerReculsively(layerBackupCollide);
            transformCollide.localScale = collideLocalScale;
        }
        transformMonster.gameObject.SetLayerReculsively(layerBackupMonster);

        mainCamera.cullingMask = layerBackupCamera;

        transform.position = originPosition;
        transform.eulerAngles = originEulerAngle;

        // camera movement
        SetNextState(EState.RETURN);

        NextState();
    }
    
    IEnumerator RETURN_STATE()
    {
        // Short hold before the orbit camera resumes updating.
        yield return new WaitForSeconds(0.25f);

        orbitCamera.pauseUpdate = false;

        iTween.CameraFadeDestroy();

        yield return null;
    }
    #endregion
    #endregion
}
