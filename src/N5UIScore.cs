using UnityEngine;

/// <summary>
/// Gold flying to the gold label. It sits beside an N5UIFlyto, which carries it; on arrival the
/// gold is handed on with EVENT_ADD_GOLD.
/// </summary>
public class N5UIScore : MonoBehaviour
{
    public void FlyTo(int inGold, Vector3 inFrom, Vector3 inTo, bool isBig, bool needGoldPlus, float inSeconds)
    {
        N5UIFlyto flyto = GetComponent<N5UIFlyto>();
        flyto.Fly(inTo, inFrom, inSeconds, 1.0f, (gold) =>
        {
            LsEventListener.Broadcast("EVENT_ADD_GOLD", gold, isBig, needGoldPlus);
        }, inGold);
    }
}
