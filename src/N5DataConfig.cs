using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Live-ops config: the event, app-link, new-arrive and cross-promotion popups and the CS rewards
/// by player id, read as JSON from the address in N5Config. Until it is read, every popup is off.
/// </summary>
public class N5DataConfig
{
    public class CSData
    {
        public int seq;
    }

    public bool isActiveMonthlyEvent = false;
    public Dictionary<string, CSData> dictionaryCS = new Dictionary<string, CSData>();

    public bool isActivePopup = false;
    public string popupImageURL = string.Empty;
    public string eventFbTargetURL = string.Empty;
    public string eventTargetURL = string.Empty;

    public bool isActiveAppLink = false;
    public string appLinkImageURL = string.Empty;
    public Texture2D textureAppLink = null;

    public bool isActiveNewArrive01 = false;
    public bool isActiveNewArrive02 = false;
    public bool isActiveNewArrive03 = false;

    public bool isActiveCross = false;
    public string crossImageURL = string.Empty;
    public string crossTargetURL = string.Empty;
    public Texture2D textureCross = null;

    public IEnumerator Load()
    {
        WWW www = new WWW(N5Config.Static.urlDataConfig);
        // A read that is done at once goes on in the same frame, so the config is there for the
        // Start of the scripts that wake with it.
        if (!www.isDone)
        {
            yield return www;
        }

        // An address that can't be read leaves every popup off.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("N5DataConfig.Load - " + N5Config.Static.urlDataConfig + " - " + www.error);
            yield break;
        }

        JsonData data = JsonMapper.ToObject(www.text);
        isActiveMonthlyEvent = (bool)data["isActiveMonthlyEvent"];
        dictionaryCS.Clear();
        foreach (string id in data["dictionaryCS"].Keys)
        {
            CSData csData = new CSData();
            csData.seq = (int)data["dictionaryCS"][id]["seq"];
            dictionaryCS.Add(id, csData);
        }
        isActivePopup = (bool)data["isActivePopup"];
        popupImageURL = (string)data["popupImageURL"];
        eventFbTargetURL = (string)data["eventFbTargetURL"];
        eventTargetURL = (string)data["eventTargetURL"];
        isActiveAppLink = (bool)data["isActiveAppLink"];
        appLinkImageURL = (string)data["appLinkImageURL"];
        isActiveNewArrive01 = (bool)data["isActiveNewArrive01"];
        isActiveNewArrive02 = (bool)data["isActiveNewArrive02"];
        isActiveNewArrive03 = (bool)data["isActiveNewArrive03"];
        isActiveCross = (bool)data["isActiveCross"];
        crossImageURL = (string)data["crossImageURL"];
        crossTargetURL = (string)data["crossTargetURL"];

        if (isActiveAppLink)
        {
            WWW wwwImage = new WWW(appLinkImageURL);
            if (!wwwImage.isDone)
            {
                yield return wwwImage;
            }
            textureAppLink = ReadTexture(wwwImage);
        }
    }

    public IEnumerator DownloadCrossImage()
    {
        if (isActiveCross)
        {
            WWW wwwImage = new WWW(crossImageURL);
            yield return wwwImage;
            textureCross = ReadTexture(wwwImage);
        }
    }

    static Texture2D ReadTexture(WWW inWWW)
    {
        if (!string.IsNullOrEmpty(inWWW.error))
        {
            Debug.LogError("N5DataConfig - image - " + inWWW.error);
            return null;
        }
        return inWWW.texture;
    }
}
