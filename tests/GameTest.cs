using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scripts keep static singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world and builds the scene as the example does.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Simulation.Clear();
        N5GameMaster.gameMode = GameMode.NORMAL;
        AndroidPermission.grantedPermissions.Clear();
        AndroidPermission.refusedPermissions.Clear();
        AndroidPermission.userGrants = true;
        AndroidPermission.checkFails = false;
    }

    /// <summary>
    /// Builds and wakes the scene and runs the first two frames, in which the tables are read and
    /// the round starts.
    /// </summary>
    protected static Scene Start(Action<Scene> beforeAwake = null, Action<Scene> beforeStart = null)
    {
        Scene scene = Scene.Create();
        beforeAwake?.Invoke(scene);
        scene.Activate();
        beforeStart?.Invoke(scene);
        Simulation.Frame();
        Simulation.Frame();
        return scene;
    }

    protected static string CaptureLog(Action inAction)
    {
        TextWriter console = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            inAction();
        }
        finally
        {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    /// <summary>
    /// Reaches a private member that the program's own callers use, when a test stands in for
    /// a caller that this part of the program does not hold.
    /// </summary>
    protected static object Private(object inTarget, string inName, params object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        MethodInfo method = inTarget.GetType().GetMethod(inName, flags);
        if (method != null)
        {
            return method.Invoke(inTarget, args);
        }
        FieldInfo field = inTarget.GetType().GetField(inName, flags);
        return field.GetValue(inTarget);
    }

    protected static string TempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
