using System;
using UnityEngine;

/// <summary>
/// Builds the scene, runs a few simulated seconds and prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene scene = Scene.Build();
        Simulation.Run(4.0f);

        N5GameMaster master = scene.gameMaster;
        UnityEngine.UI.Image[] arrayLogo = { master.imageGameLogo, master.imageGameLogoKorean, master.imageGameLogoJapan };
        // Find returns the first logo whose own object is active, or null when none is.
        UnityEngine.UI.Image logo = Array.Find(arrayLogo, item => item.gameObject.activeSelf);

        Console.WriteLine("Version : " + master.textVersion.text);
        Console.WriteLine("Gold    : " + master.textGold.text);
        Console.WriteLine("HP      : " + master.textPricessHP.text + " / " + master.textPricessHPMax.text);
        Console.WriteLine("Logo    : " + logo.name + " (" + scene.data.languageSelected + ")");
        // Static is set by the LsGPGS Awake, which ran when Build activated the scene.
        Console.WriteLine("Sign-in : " + (LsGPGS.Static.isLogined ? Social.localUser.userName + " (" + Social.localUser.id + ")" : "not signed in"));
    }
}
