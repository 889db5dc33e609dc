using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the objects and field values that the game's Unity scene holds, with
/// the pool prefabs as blank placeholders. Create leaves every object inactive, so the fields can
/// still be changed before the scripts wake; Activate wakes them in scene order.
/// </summary>
public class Scene
{
    public N5Config config;
    public N5Data data;
    public N5Inven inven;
    public N5Application application;
    public LsObjectPool pool;
    public N5SceneManager sceneManager;
    public LsGPGS gpgs;
    public Camera mainCamera;
    public OrbitCamera orbitCamera;
    public N5DeadCameraAction deadCamera;
    public N5LightControl lightControl;
    public N5GameMaster gameMaster;
    public N5EnemyForce enemyForce;
    public N5UnitPlayer player;

    // Pool prefabs and the scripts on them.
    static readonly string[] arrayPrefabEffect = { "CFXM_Explosion_Cannon", "CFXM_Hit_Boss", "Die_boss", "CFXM_Spell_Thunderbolt", "CFXM_Spell_Fire" };
    // Game master objects that the scene holds hidden until the code shows them.
    static readonly string[] arrayHiddenAtStart = { "eventPopupRoot", "rootApplinkPopup", "rootArrivePopup", "objectMonthlySaleStartCenter", "objectMonthlySaleStoreTop", "buttonSettingNick", "buttonSettingAS" };

    /// <summary>
    /// Every object made by Root, in creation order. Activate switches them on in this order, so
    /// scripts on earlier roots wake first.
    /// </summary>
    List<GameObject> listRoot = new List<GameObject>();

    public static Scene Build()
    {
        // Create leaves everything inactive. A caller that must change fields before any Awake
        // runs calls Create and Activate itself.
        Scene scene = Create();
        scene.Activate();
        return scene;
    }

    public static Scene Create()
    {
        Scene scene = new Scene();
        scene.config = scene.Root<N5Config>("N5Config");
        scene.data = scene.Root<N5Data>("N5Data");
        scene.inven = scene.Root<N5Inven>("N5Inven");
        scene.application = scene.Root<N5Application>("N5Application");
        scene.pool = scene.Root<LsObjectPool>("LsObjectPool");
        // Set while the pool object is inactive, so the prefab array is in place before its
        // scripts wake.
        scene.pool.arrayPrefab = CreatePrefabs();
        scene.sceneManager = scene.Root<N5SceneManager>("N5SceneManager");
        scene.gpgs = scene.Root<LsGPGS>("LsGPGS");

        scene.mainCamera = scene.Root<Camera>("Main Camera");
        // Unity looks up its main camera by this tag.
        scene.mainCamera.gameObject.tag = "MainCamera";
        scene.mainCamera.transform.position = new Vector3(0, 40, -40);
        scene.mainCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        // The camera object is still inactive here, so these scripts do not wake yet.
        scene.orbitCamera = scene.mainCamera.gameObject.AddComponent<OrbitCamera>();
        scene.deadCamera = scene.mainCamera.gameObject.AddComponent<N5DeadCameraAction>();

        scene.lightControl = scene.Root<N5LightControl>("Directional Light");
        scene.lightControl.lightMain = scene.lightControl.gameObject.AddComponent<Light>();
        scene.lightControl.arrayTiles = new MeshRenderer[]
        {
            Child<MeshRenderer>("Tile0", scene.lightControl.transform),
            Child<MeshRenderer>("Tile1", scene.lightControl.transform),
        };

        scene.gameMaster = scene.Root<N5GameMaster>("GameMaster");
        scene.enemyForce = scene.gameMaster.gameObject.AddComponent<N5EnemyForce>();
        scene.gameMaster.gameObject.AddComponent<N5SpellManager>();
        // Must run before the player is made, since it creates transformSpawnPlayer, the player's
        // parent.
        FillGameMaster(scene.gameMaster, scene.Root<Transform>("Canvas"));
        scene.player = Child<N5UnitPlayer>("Player", scene.gameMaster.transformSpawnPlayer);
        return scene;
    }

    public void Activate()
    {
        // Calling this again changes nothing, as SetActive ignores a value the object already has.
        foreach (GameObject root in listRoot)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// Roots start inactive so that adding components here wakes no script.
    /// </summary>
    T Root<T>(string inName) where T : Component
    {
        GameObject go = new GameObject(inName);
        go.SetActive(false);
        listRoot.Add(go);
        // Every object already has a Transform, so that one is returned instead of adding a
        // second.
        return (typeof(T) == typeof(Transform)) ? go.transform as T : go.AddComponent<T>();
    }

    /// <summary>
    /// Children stay active and wake together with their root.
    /// </summary>
    static T Child<T>(string inName, Transform inParent) where T : Component
    {
        GameObject go = new GameObject(inName);
        go.transform.SetParent(inParent, false);
        return (typeof(T) == typeof(Transform)) ? go.transform as T : go.AddComponent<T>();
    }

    /// <summary>
    /// Prefabs are inactive and belong to no root, so Activate never wakes them.
    /// </summary>
    static GameObject[] CreatePrefabs()
    {
        List<GameObject> list = new List<GameObject>();
        GameObject Prefab(string inName)
        {
            GameObject go = new GameObject(inName);
            go.SetActive(false);
            list.Add(go);
            return go;
        }

        GameObject score = Prefab("SCORE_N");
        score.AddComponent<N5UIFlyto>();
        score.AddComponent<N5UIScore>();
        foreach (string name in new[] { "ADD_UNIT", "AD_DIGIT" })
        {
            GameObject go = Prefab(name);
            go.AddComponent<N5UIFlyto>().textFly = Child<Text>("Text", go.transform);
        }
        foreach (string name in new[] { "DIGIT_EFFECT", "DIGIT_EFFECT_RED" })
        {
            GameObject go = Prefab(name);
            go.AddComponent<N5UIDigitEffect>().textDigit = Child<Text>("Text", go.transform);
        }
        for (int level = 1; level < 4; level++)
        {
            // Gives CANNON_BALL_01 to CANNON_BALL_03; D2 pads the level to two digits.
            GameObject go = Prefab("CANNON_BALL_" + string.Format("{0:D2}", level));
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            go.AddComponent<N5UnitCannonBall>();
        }
        foreach (string name in arrayPrefabEffect)
        {
            Prefab(name).AddComponent<ParticleSystem>();
        }
        return list.ToArray();
    }

    /// <summary>
    /// Every object field of the game master gets its own object under the canvas, holding a
    /// component of the field's type; the arrays and the objects that need more are set after.
    /// </summary>
    static void FillGameMaster(N5GameMaster inMaster, Transform inCanvas)
    {
        // Only public instance fields. Array fields are not Component types, so they are left to
        // the code after the loop.
        foreach (FieldInfo field in typeof(N5GameMaster).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType;
            // Fields of type RectTransform, N5UnitPlayer or N5EnemyForce, and fields of other
            // types, are left as they are.
            GameObject go = null;
            if (type == typeof(GameObject))
            {
                go = new GameObject(field.Name);
                field.SetValue(inMaster, go);
            }
            else if (typeof(Component).IsAssignableFrom(type) && type != typeof(RectTransform) && type != typeof(N5UnitPlayer) && type != typeof(N5EnemyForce))
            {
                go = new GameObject(field.Name);
                field.SetValue(inMaster, (type == typeof(Transform)) ? go.transform : go.AddComponent(type));
            }
            if (go != null)
            {
                go.transform.SetParent(inCanvas, false);
                // Objects listed in arrayHiddenAtStart start inactive. The rest are active but
                // wake only when the canvas root is activated.
                go.SetActive(Array.IndexOf(arrayHiddenAtStart, field.Name) < 0);
            }
        }

        // knightArriveTip is one of the objects the loop just made, so this must come after it.
        inMaster.knightArriveTip.AddComponent<TweenPosition>().to = new Vector3(0, -200, 0);

        inMaster.arrayLevelGrahpic = new GameObject[2];
        for (int index = 0; index < 2; index++)
        {
            // LevelGraphic0 sits at x 0 and LevelGraphic1 at x 10.
            inMaster.arrayLevelGrahpic[index] = Child<Transform>("LevelGraphic" + index, inCanvas).gameObject;
            inMaster.arrayLevelGrahpic[index].transform.localPosition = new Vector3(index * 10, 0, 0);
        }

        inMaster.arrayObjectMonthlySaleAdd = new GameObject[4];
        for (int index = 0; index < 4; index++)
        {
            inMaster.arrayObjectMonthlySaleAdd[index] = Child<Text>("MonthlySaleAdd" + index, inCanvas).gameObject;
            inMaster.arrayObjectMonthlySaleAdd[index].SetActive(false);
        }

        inMaster.arrayArrivePopup = new GameObject[3];
        inMaster.arrayToggleNewArriveNoPopup = new Toggle[3];
        for (int index = 0; index < 3; index++)
        {
            // Parented under rootArrivePopup, which starts hidden, so the three popups stay
            // inactive in hierarchy until it is shown. Names run ArrivePopup01 to ArrivePopup03.
            inMaster.arrayArrivePopup[index] = Child<Transform>("ArrivePopup0" + (index + 1), inMaster.rootArrivePopup.transform).gameObject;
            inMaster.arrayToggleNewArriveNoPopup[index] = Child<Toggle>("ToggleNoPopup", inMaster.arrayArrivePopup[index].transform);
        }

        // Empty arrays rather than null, so loops over them run zero times.
        inMaster.arrayLevelFoothold = new Texture[0];
        inMaster.arrayTransformCannon = new Transform[0];
        inMaster.arrayTipOnClear = new Image[0];
        inMaster.arrayButtonCannonSlot = new Button[0];
        inMaster.arrayImageCannonSlot = new Image[0];
    }
}
