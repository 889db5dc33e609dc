using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraEffectTests : GameTest
{
    /// <summary>
    /// The event handlers are private and named after the events, so they are reached by name and
    /// never called by the tests themselves.
    /// </summary>
    class Recorder : MonoBehaviour
    {
        public List<string> listEvent = new List<string>();
        public HashSet<N5EffectAutoDestruct> setEffect = new HashSet<N5EffectAutoDestruct>();

        void Update()
        {
            // The filter keeps entries whose Object-to-bool test is true, which is the Unity check
            // for a live object. The set keeps each effect it has ever seen, even after that
            // effect leaves the list.
            setEffect.UnionWith(N5FxControl.listAutoDestruct.Where(effect => effect));
        }

        void EVENT_END_OF_DEAD_CAMERA()
        {
            listEvent.Add("END");
        }

        void EVENT_ENABLE_RT_SHADOW(bool inEnable)
        {
            listEvent.Add("SHADOW " + inEnable);
        }
    }

    /// <summary>
    /// Builds a root at the given position with a child "Body" at local origin, both on layer
    /// "enemy". The root also gets a collider, a Recorder and the N5UnitBlock that is returned. The
    /// crash test reads Body back as child 0.
    /// </summary>
    static N5UnitBlock Boss(Vector3 inPosition)
    {
        GameObject go = new GameObject("Boss");
        go.transform.position = inPosition;
        GameObject body = new GameObject("Body");
        body.transform.SetParent(go.transform, false);
        go.layer = body.layer = LayerMask.NameToLayer("enemy");
        go.AddComponent<BoxCollider>();
        go.AddComponent<Recorder>();
        return go.AddComponent<N5UnitBlock>();
    }

    /// <summary>
    /// Tolerance is 0.01 in distance, so rounding from quaternion math does not break comparisons
    /// that would be exact on paper.
    /// </summary>
    static void AssertNear(Vector3 inExpected, Vector3 inActual)
    {
        Assert.True(Vector3.Distance(inExpected, inActual) < 0.01f);
    }

    [Fact]
    public void CrashKillCameraSlowsTimeAndRestoresAll()
    {
        Scene scene = Start();
        Transform camera = scene.mainCamera.transform;
        N5UnitBlock boss = Boss(new Vector3(0, 0, 30));
        GameObject crasher = new GameObject("Crasher");
        crasher.transform.position = new Vector3(0, 0, 20);
        Animator animator = new GameObject("Body").AddComponent<Animator>();
        animator.transform.SetParent(crasher.transform, false);
        crasher.AddComponent<N5UnitMyFoot>();
        // Both layers are read before the broadcast, because the crash sequence moves the boss
        // onto cam_action and the crasher starts on layer 0.
        int action = LayerMask.NameToLayer("cam_action"), enemy = boss.gameObject.layer;

        LsEventListener.Broadcast("EVENT_ACTION_DEAD_CAMERA", crasher.transform, boss.transform, N5UnitBlock.DamagedBy.CRASH);
        Assert.True(scene.orbitCamera.pauseUpdate);
        // While the kill camera runs, the culling mask is exactly the three layers cam_action,
        // effect and level.
        Assert.Equal((1 << action) | (1 << LayerMask.NameToLayer("effect")) | (1 << LayerMask.NameToLayer("level")), scene.mainCamera.cullingMask);
        GameObject body = boss.transform.GetChild(0).gameObject;
        // The crasher, its animator child, the boss and its Body are all moved to cam_action.
        Assert.Equal(new[] { action, action, action, action }, new[] { crasher.layer, animator.gameObject.layer, boss.gameObject.layer, body.layer });
        AssertNear(Vector3.one * 1.5f, crasher.transform.localScale);

        // Run(1) at 1/60 s is 60 frames. The test expects slow motion at timeScale 0.05 by then.
        Simulation.Run(1);
        Assert.Equal(0.05f, Time.timeScale);
        Simulation.Run(1);
        Recorder recorder = boss.GetComponent<Recorder>();
        // By the end of the second second, the death-camera end event has reached the boss's
        // Recorder exactly once.
        Assert.Equal(new[] { "END" }, recorder.listEvent);
        Assert.Equal(new[] { "CFXM_Hit_Boss", "Die_boss" }, recorder.setEffect.Select(effect => effect.name).OrderBy(name => name));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(new[] { "attack_boss" }, animator.triggers);
        // The camera has pulled far out, more than 90 units from the crasher, and aims at (0, 5,
        // 25), which lies between the crasher and the boss.
        Assert.True(Vector3.Distance(camera.position, crasher.transform.position) > 90);
        AssertNear((new Vector3(0, 5, 25) - camera.position).normalized, camera.forward);

        // The crasher is turned to face +x so the restore step can be seen to reset its rotation
        // back to forward.
        crasher.transform.rotation = Quaternion.Euler(0, 90, 0);
        Simulation.Run(0.5f);
        // After restoring, each object is back on its own layer: 0 for the crasher and its child,
        // enemy for the boss and Body.
        Assert.Equal(new[] { 0, 0, enemy, enemy }, new[] { crasher.layer, animator.gameObject.layer, boss.gameObject.layer, body.layer });
        AssertNear(Vector3.one, crasher.transform.localScale);
        AssertNear(Vector3.forward, crasher.transform.forward);
        // A mask of -1 has every bit set, so all layers render again.
        Assert.Equal(-1, scene.mainCamera.cullingMask);
        AssertNear(new Vector3(0, 40, -40), camera.position);
        AssertNear(new Vector3(0, -1, 1).normalized, camera.forward);
        Simulation.Run(0.5f);
        // The orbit camera resumes only after a further half second, not at the moment the rest is
        // restored.
        Assert.False(scene.orbitCamera.pauseUpdate);
    }

    [Fact]
    public void MagicKillRainsTenBoltsAndFliesBesideTheBoss()
    {
        Start();
        N5UnitBlock boss = Boss(new Vector3(10, 0, 30));
        // A yaw of 90 makes the boss face +x. Its local offset (75, 30, -50) then maps to world
        // (-50, 30, -75), so with the boss at (10, 0, 30) the camera should sit at (-40, 30, -45).
        boss.transform.rotation = Quaternion.Euler(0, 90, 0);

        // A magic kill passes no attacker.
        LsEventListener.Broadcast("EVENT_ACTION_DEAD_CAMERA", null, boss.transform, N5UnitBlock.DamagedBy.THUNDER);
        Simulation.Run(1.1f);
        AssertNear(boss.transform.position + boss.transform.TransformDirection(75, 30, -50), Camera.main.transform.position);
        Simulation.Run(3);
        var bolts = boss.GetComponent<Recorder>().setEffect.Where(effect => effect.name == "CFXM_Spell_Thunderbolt");
        Assert.Equal(10, bolts.Count());
        // All ten bolts land within 1 unit of the point 2.5 above the boss.
        Assert.All(bolts, bolt => Assert.True(Vector3.Distance(boss.transform.position + Vector3.up * 2.5f, bolt.transform.position) <= 1));
        Assert.Equal(LayerMask.NameToLayer("enemy"), boss.gameObject.layer);
    }

    [Fact]
    public void GuideDotsMarchGrowAndStopShortOfAWall()
    {
        Start();
        GameObject go = new GameObject("Guide");
        // The object stays inactive while fields are wired. Under Unity rules the guide's Awake
        // and OnEnable run only at SetActive(true), after the arrow and prefabs are set.
        go.SetActive(false);
        N5GuideLine guide = go.AddComponent<N5GuideLine>();
        guide.transformArrow = new GameObject("Arrow").transform;
        guide.transformArrow.SetParent(go.transform, false);
        guide.prefabDot = guide.prefabDotEnd = new GameObject("Dot");
        guide.prefabDot.SetActive(false);
        go.SetActive(true);
        // These are the guide's own private arrays, not copies. Later frames change what dots and
        // distance show without another read.
        Transform[] dots = (Transform[])Private(guide, "arrayTransformDot");
        float[] distance = (float[])Private(guide, "arrayDistanceDot");
        Transform end = ((GameObject)Private(guide, "endObject")).transform;
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("wall");
        wall.transform.position = new Vector3(0, 0, 10);
        wall.AddComponent<BoxCollider>().size = new Vector3(20, 4, 1);

        guide.Aiming();
        guide.UpdateAimDirection(90);
        Vector3 aim = guide.GetCurrentAimDirection();
        // Input 90 is expected to give a direction 75 degrees from +z toward +x: tan 75° is about
        // 3.73, so the normalized vector is about (0.966, 0, 0.259).
        AssertNear(new Vector3(Mathf.Tan(75 * Mathf.Deg2Rad), 0, 1).normalized, aim);
        Simulation.Frame();
        for (int frame = 0; frame < 30; frame++)
        {
            // Dot 9 moves 5 units per second, about 0.083 per frame, and wraps to 0 once past 20.
            // Its scale goes from 0.5 to 1 across 0 to 20, so at distance 10 it is 0.75.
            float before = distance[9], next = before + 5f * (1f / 60f);
            Simulation.Frame();
            // The position matches the distance from the start of the frame, so the dot is placed
            // before its distance advances.
            AssertNear(aim * before, dots[9].position);
            Assert.Equal(Mathf.Lerp(0.5f, 1f, before / 20), dots[9].localScale.x, 4);
            Assert.Equal(next > 20 ? 0 : next, distance[9], 4);
        }
        // Thirty steps of about 0.083 push dot 9 past 20, so it has wrapped and restarted near 0.
        Assert.True(distance[9] < 1);
        Assert.DoesNotContain(dots, dot => !dot.gameObject.activeSelf);
        // Along this aim the wall's front face at z 9.5 is only reached after about 36.7 units.
        // Nothing blocks the 20-unit line, so the end marker sits at full length.
        AssertNear(aim * 20, end.position);

        // The sphere (radius 1) meets the wall at 8.5.
        guide.UpdateAimDirection(0);
        float[] last = (float[])distance.Clone();
        Simulation.Frame();
        // With the wall in the way, only dots that were closer than 7 (8.5 minus 1.5) in the
        // previous frame stay visible.
        Assert.Equal(last.Select(before => before < 8.5f - 1.5f), dots.Select(dot => dot.gameObject.activeSelf));
        AssertNear(new Vector3(0, 0, 8.5f), end.position);

        go.SetActive(false);
        go.SetActive(true);
        Simulation.Frame();
        // Turning the guide off and on without calling Aiming again leaves every dot and the end
        // marker hidden.
        Assert.DoesNotContain(dots.Append(end), dot => dot.gameObject.activeSelf);
    }

    [Fact]
    public void ShadowsFollowTheStoredChoiceOrTheCoreCount()
    {
        // The callback sets a 2-core count before the scene is built. With no stored choice,
        // shadows start off and no tile receives them.
        N5LightControl light = Start(s => SystemInfo.processorCount = 2).lightControl;
        Assert.Equal(LightShadows.None, light.lightMain.shadows);
        Assert.DoesNotContain(light.arrayTiles, tile => tile.receiveShadows);
        Recorder recorder = light.gameObject.AddComponent<Recorder>();
        LsEventListener.AddListener("EVENT_ENABLE_RT_SHADOW", recorder);
        light.EnableRTShadow(true);
        // The second call with the same value produces no second event, as the single "SHADOW
        // True" entry shows.
        light.EnableRTShadow(true);
        Assert.Equal(1, PlayerPrefs.GetInt("ENABLE_RT_SHADOW"));
        Assert.Equal(LightShadows.Hard, light.lightMain.shadows);
        Assert.DoesNotContain(light.arrayTiles, tile => !tile.receiveShadows);
        Assert.Equal(new[] { "SHADOW True" }, recorder.listEvent);

        // Clear wipes PlayerPrefs and the core count, so the next Start sees no stored choice.
        // With 0 cores it enables hard shadows.
        Simulation.Clear();
        Assert.Equal(LightShadows.Hard, Start(s => SystemInfo.processorCount = 0).lightControl.lightMain.shadows);
        Simulation.Clear();
        // A stored 1 wins over the 2-core count that alone gave no shadows above.
        PlayerPrefs.SetInt("ENABLE_RT_SHADOW", 1);
        Assert.Equal(LightShadows.Hard, Start(s => SystemInfo.processorCount = 2).lightControl.lightMain.shadows);
    }

    [Fact]
    public void PooledEffectsAndDelayedReturnsGoBack()
    {
        Start();
        N5FxControl.PlayOnce("CFXM_Hit_Boss", Vector3.one, 0.5f);
        N5EffectAutoDestruct effect = N5FxControl.listAutoDestruct.Last();
        GameObject go = effect.gameObject;
        Assert.True(go.activeSelf && go.transform.position == Vector3.one);
        // Run(0.45) is 27 frames and the effect lives 0.5 s, so it is still shown. The next
        // Run(0.15) adds 9 frames, reaching 0.6 s, and it is gone and out of the list.
        Simulation.Run(0.45f);
        Assert.True(go.activeSelf);
        Simulation.Run(0.15f);
        Assert.False(go.activeSelf);
        Assert.DoesNotContain(effect, N5FxControl.listAutoDestruct);

        N5FxControl.PlayOnce("CFXM_Hit_Boss", Vector3.one, 0.5f);
        effect = N5FxControl.listAutoDestruct.Last();
        // A quick destruct removes the effect within one frame instead of waiting out its 0.5 s.
        effect.DestructQucikly();
        Simulation.Frame();
        Assert.False(go.activeSelf);
        Assert.DoesNotContain(effect, N5FxControl.listAutoDestruct);

        GameObject delayed = new GameObject("Delayed");
        delayed.AddComponent<N5DelayedReturn>();
        Simulation.Run(1);
        delayed.SetActive(false);
        delayed.SetActive(true);
        // The delay counts from the last enable: the object is still active 1.4 s after being
        // re-enabled and gone by 1.6 s. The second it spent active before the toggle does not
        // count.
        Simulation.Run(1.4f);
        Assert.True(delayed.activeSelf);
        Simulation.Run(0.2f);
        Assert.False(delayed.activeSelf);
    }
}
