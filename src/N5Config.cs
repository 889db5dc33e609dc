using UnityEngine;

/// <summary>
/// Tuning values set in the inspector. The defaults here are the shipped values.
/// </summary>
public class N5Config : MonoBehaviour
{
    public static N5Config Static = null;

    public float startCameraIdleAngle = 30.0f;

    // Gems added to each store product while the monthly event runs, and the free product's gems.
    public int storeGemNumberProduct0_MonthlyAdd = 10;
    public int storeGemNumberProduct1_MonthlyAdd = 30;
    public int storeGemNumberProduct2_MonthlyAdd = 70;
    public int storeGemNumberProduct3_MonthlyAdd = 150;
    public int storeGemNumberProductFree = 5;

    // First stage of each challenge tier; the fifth tier is every other start.
    public int quickModeStartStage1 = 1;
    public int quickModeStartStage2 = 11;
    public int quickModeStartStage3 = 21;
    public int quickModeStartStage4 = 31;
    // From stage 181 on, every stage that is a multiple of this joins the quick table.
    public int quickModeSkipStage = 5;

    public int displayKnightManageTipCount = 3;
    public int displayKnightManageUseGuideCount = 1;

    public float unitRadius = 1.0f;
    public float maxGuideAngle = 75.0f;

    public float cannonAttackSpeed = 1.0f;
    // Damage of a cannonball by its level; level 0 is no ball.
    public int[] arrayCannonBallDamageFromLevel = { 0, 10, 25, 50 };
    public float cannonFireAngle = 45.0f;

    // Address of the live-ops config: a file path (relative to the game's folder), a file:// URL
    // or an http URL.
    public string urlDataConfig = "Resources/config.json";

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }
}
