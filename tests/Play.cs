using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Drives the example's scene as the example host does: frames, touches, UI presses.</summary>
public static class Play
{
    public static readonly Vector2 Centre = new Vector2(333, 562);
    public static readonly Vector2 Edge = new Vector2(600, 100);

    /// <summary>Loads the scene, with the spawn point given, and picks the Nth element of the menu grid.</summary>
    public static Pyrotechnics Pick(out GameScene scene, int n = 1, Vector3 spawnPoint = default)
    {
        scene = GameScene.Load();
        GameScene.Set(PyrotechnicsController.Instance, "_spawnPoint", spawnPoint);
        Assert.True(Host.Press(scene.Grid.transform.GetChild(n - 1).gameObject));
        Device.Wait(Device.Step);
        return PyrotechnicsController.Instance.SpawnedPyro;
    }

    /// <summary>Picks the Nth firework and lights it with a tap.</summary>
    public static Pyrotechnics Light(int n, out GameScene scene)
    {
        var pyro = Pick(out scene, n);
        Device.Tap(Centre);
        Assert.True(pyro.activ);
        return pyro;
    }

    /// <summary>Presses the layout button and returns the preview it made, if any.</summary>
    public static Pyrotechnics StartLayout(GameScene scene)
    {
        Press(scene, "layout");
        return PyroSpawner.Instance.LayoutActive;
    }

    /// <summary>Runs frames until the condition holds; fails after max seconds.</summary>
    public static void Until(Func<bool> condition, float max = 30)
    {
        for (float t = 0; !condition(); t += Device.Step)
        {
            Assert.True(t < max, "condition not met in " + max + " s");
            Host.Frame(Device.Step);
        }
    }

    /// <summary>Presses a button and runs a frame, as the example host does.</summary>
    public static void Press(GameScene scene, string button)
    {
        Assert.True(Host.Press(scene.Buttons[button]));
        Device.Wait(Device.Step);
    }

    public static fitil Fuse(Component pyro) => pyro.transform.Find("FIT").GetComponent<fitil>();

    public static T Get<T>(object target, string field) => (T)GameScene.Field(target.GetType(), field).GetValue(target);

    public static void SetStatic(Type type, string field, object value) => GameScene.Field(type, field).SetValue(null, value);

    public static object Call(object target, string method, params object[] args) =>
        (target as Type ?? target.GetType()).GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(target is Type ? null : target, args);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}
