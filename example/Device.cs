using UnityEngine;

/// <summary>The device's part: frames at a fixed step, and touches in screen pixels, origin at the bottom left.</summary>
public static class Device
{
    public const float Step = 1f / 30;
    const int MoveFrames = 10;

    public static void Wait(float seconds)
    {
        int frames = (int)System.Math.Round(seconds / Step);
        for (int i = 0; i < frames && !Host.QuitRequested; i++)
            Host.Frame(Step);
    }

    static void Frame(params Touch[] touches)
    {
        Host.SetTouches(touches);
        Host.Frame(Step);
    }

    static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase) =>
        new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase };

    /// <summary>One finger down and up at a point.</summary>
    public static void Tap(Vector2 at)
    {
        Frame(Finger(0, at, Vector2.zero, TouchPhase.Began));
        Frame(Finger(0, at, Vector2.zero, TouchPhase.Ended));
    }

    /// <summary>One finger down at from, moved over several frames to to, and lifted there.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        Frame(Finger(0, from, Vector2.zero, TouchPhase.Began));
        Vector2 step = (to - from) / MoveFrames;
        for (int i = 1; i <= MoveFrames; i++)
            Frame(Finger(0, from + step * i, step, TouchPhase.Moved));
        Frame(Finger(0, to, Vector2.zero, TouchPhase.Ended));
    }

    /// <summary>Two fingers about the screen's centre, level, their distance going from d1 to d2.</summary>
    public static void Pinch(float d1, float d2)
    {
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var half = new Vector2(d1 / 2, 0);
        Frame(Finger(0, centre - half, Vector2.zero, TouchPhase.Began), Finger(1, centre + half, Vector2.zero, TouchPhase.Began));
        var step = new Vector2((d2 - d1) / 2 / MoveFrames, 0);
        for (int i = 1; i <= MoveFrames; i++)
        {
            half = new Vector2((d1 + (d2 - d1) * i / MoveFrames) / 2, 0);
            Frame(Finger(0, centre - half, -step, TouchPhase.Moved), Finger(1, centre + half, step, TouchPhase.Moved));
        }
        Frame(Finger(0, centre - half, Vector2.zero, TouchPhase.Ended), Finger(1, centre + half, Vector2.zero, TouchPhase.Ended));
    }
}
