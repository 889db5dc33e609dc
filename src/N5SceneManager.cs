using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the close actions of the popups that are open. The Android back key (Escape) runs and
/// drops the newest one.
/// </summary>
public class N5SceneManager : MonoBehaviour
{
    public static N5SceneManager Static = null;

    List<System.Action> listClose = new List<System.Action>();

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }

    public void RegisterClose(System.Action inClose)
    {
        listClose.Add(inClose);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && listClose.Count > 0)
        {
            System.Action close = listClose[listClose.Count - 1];
            listClose.RemoveAt(listClose.Count - 1);
            close();
        }
    }
}
