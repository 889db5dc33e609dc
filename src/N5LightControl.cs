/*
 * Decides whether the main light casts hard real-time shadows, from a saved player setting or else
 * from the CPU core count, and makes the tile renderers receive shadows to match. Awake chooses
 * and applies the light setting and publishes the instance through Static, Start applies it to the
 * tiles, and EnableRTShadow changes, saves and broadcasts it at runtime.
 */
using UnityEngine;

public class N5LightControl : MonoBehaviour
{
    public static N5LightControl Static = null;

    public Light lightMain;
    public MeshRenderer[] arrayTiles;

    private bool enableRTShadow = true;
    void Awake()
    {
        bool isExist = PlayerPrefs.HasKey("ENABLE_RT_SHADOW");

        Debug.LogWarning("Processor Count - " + SystemInfo.processorCount);
        if (isExist)
        {
            // A saved setting always wins over the CPU check.
            enableRTShadow = PlayerPrefs.GetInt("ENABLE_RT_SHADOW", 1) == 1;
        }
        else
        {
            // Shadows are off only for 1 to 3 reported cores, e.g. 2 gives false while 4 or more
            // gives true, and a count of 0 is treated as enabled.
            enableRTShadow = !(SystemInfo.processorCount < 4 && SystemInfo.processorCount != 0);
        }

        if (enableRTShadow)
        {
            lightMain.shadows = LightShadows.Hard;
        }
        else
        {
            lightMain.shadows = LightShadows.None;
        }

        // Set last, so Static is only seen once the light is configured, and cleared in OnDestroy.
        Static = this;
    }

    // Use this for initialization
    void Start()
    {
        foreach (MeshRenderer aRedenrer in arrayTiles)
        {
            aRedenrer.receiveShadows = enableRTShadow;
        }
    }

    void OnDestroy()
    {
        Static = null;
    }

    public void EnableRTShadow(bool inEnable)
    {
        // Does nothing when the value is unchanged, so no save, broadcast or renderer update
        // happens for a repeated call.
        if (inEnable != enableRTShadow)
        {
            PlayerPrefs.SetInt("ENABLE_RT_SHADOW", inEnable ? 1 : 0);

            enableRTShadow = inEnable;

            if (inEnable)
            {
                lightMain.shadows = LightShadows.Hard;
            }
            else
            {
                lightMain.shadows = LightShadows.None;
            }
            LsEventListener.Broadcast("EVENT_ENABLE_RT_SHADOW", inEnable);

            foreach (MeshRenderer aRedenrer in arrayTiles)
            {
                aRedenrer.receiveShadows = enableRTShadow;
            }
        }
    }

    public bool IsEnableRTShadow()
    {
        return enableRTShadow;
    }
}
