/*
 * Drives the camera controller with simulated touches, mouse input and UI buttons, and checks
 * orbit, pinch zoom, mode and sky switching, the pitch limits and the angle clamp. Most tests pick
 * a firework first, because the camera only answers input in the game. They then step frames
 * through the Device and Host helpers and read the main camera's transform. Private members are
 * reached by name through Play.Get, Play.Call and Play.SetStatic. The test that hooks the
 * double-tap event unhooks it in finally, so later tests do not count its calls.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    static Transform Cam => Camera.main.transform;

    static float Yaw => Cam.eulerAngles.y;

    static void Drag(float dx) => Device.Drag(new Vector2(200, 500), new Vector2(200 + dx, 500));

    [Fact]
    public void AOneFingerDragOrbitsTheFireworkOnlyInTheGame()
    {
        // In the menu, before any firework is picked, a drag must leave the camera where it was.
        var scene = GameScene.Load();
        Vector3 menuPos = Cam.position;
        Drag(200);
        Assert.Equal(menuPos, Cam.position);

        var pyro = Play.Pick(out _);
        Drag(200);

        // Yaw starts at 0, so a 200-pixel drag is expected to give 60 degrees, 0.3 degrees per
        // pixel at the base resolution, while the orbit keeps the firework's start distance.
        Assert.Equal(60, Yaw, 1);
        Assert.Equal(pyro.StartDistance, Play.Distance(Cam.position, pyro.transform.position), 2);
    }

    [Fact]
    public void APinchZoomsWithinTheFireworksDistances()
    {
        var pyro = Play.Pick(out _);

        // The first moved frame sets the baseline, so 54 of the 60 pixels count.
        Device.Pinch(200, 260);
        // Each counted pixel is expected to move the camera by 0.05 times ZoomSpeed, so 54 pixels
        // take 2.7 ZoomSpeed off the start distance.
        Assert.Equal(pyro.StartDistance - 54 * 0.05f * pyro.ZoomSpeed, Play.Distance(Cam.position, pyro.transform.position), 2);

        // Opening the fingers by 200 more pixels overshoots, so the distance must stop at
        // MinDistance; the closing pinch after it must stop at MaxDistance.
        Device.Pinch(200, 400);
        Assert.Equal(pyro.MinDistance, Play.Distance(Cam.position, pyro.transform.position), 2);

        Device.Pinch(400, 100);
        Assert.Equal(pyro.MaxDistance, Play.Distance(Cam.position, pyro.transform.position), 2);
    }

    [Fact]
    public void ModeButtonsSwapAndEachModeKeepsItsPose()
    {
        var pyro = Play.Pick(out var scene, 1, new Vector3(20, 0, 10));
        Vector3 objectPos = Cam.position;

        Play.Press(scene, "view");
        Assert.Equal(CameraMode.View, CamController.Instance.Mode);
        Assert.True(scene.Buttons["object"].activeSelf);
        Assert.False(scene.Buttons["view"].activeSelf);
        // The firework stands at x 20, z 10, so the camera's horizontal distance from that point
        // is expected to equal ViewPos.z and its height ViewPos.y.
        Assert.Equal(pyro.ViewPos.y, Cam.position.y, 3);
        Assert.Equal(pyro.ViewPos.z, new Vector2(Cam.position.x - 20, Cam.position.z - 10).magnitude, 1);

        Play.Press(scene, "object");
        Assert.Equal(CameraMode.Object, CamController.Instance.Mode);
        Assert.True(scene.Buttons["view"].activeSelf);
        // Going back to object mode is expected to restore the earlier object-mode pose, within
        // 1.1 units, rather than reset it.
        Assert.True(Play.Distance(objectPos, Cam.position) < 1.1f);
    }

    [Fact]
    public void SkyButtonsSwitchTheSpotLight()
    {
        Play.Pick(out var scene);

        Play.Press(scene, "night");
        Assert.False(scene.SpotLight.gameObject.activeSelf);
        Assert.True(scene.Buttons["day"].activeSelf);
        Assert.False(scene.Buttons["night"].activeSelf);

        Play.Press(scene, "day");
        Assert.True(scene.SpotLight.gameObject.activeSelf);
        Assert.True(scene.Buttons["night"].activeSelf);
    }

    [Fact]
    public void PitchIsClampedPerMode()
    {
        Play.Pick(out var scene);
        Device.Drag(new Vector2(300, 200), new Vector2(300, 900));
        Device.Wait(Device.Step);
        float pitch = Cam.eulerAngles.x;
        // Object-mode pitch must lie in -45 to 15 degrees, which eulerAngles reports as 0 to 15 or
        // 315 to 360; the 0.01 margins absorb float error.
        Assert.True(pitch <= 15.01f || pitch >= 314.99f, "object mode pitch " + pitch);

        Play.Press(scene, "view");
        Device.Drag(new Vector2(300, 900), new Vector2(300, 100));
        Device.Wait(2 * Device.Step);
        pitch = Cam.eulerAngles.x;
        // View mode allows 0 to 75 degrees, and a value just under 360 counts as 0.
        Assert.True(pitch <= 75.01f || pitch >= 359.99f, "view mode pitch " + pitch);
    }

    [Fact]
    public void ClampAngleShiftsItsLimitsAbove180()
    {
        // The cases expect this behaviour: an angle beyond ±360 is first brought back by 360, so
        // 370 gives 10 and -400 gives -40. An angle above 180 is clamped between the limits plus
        // 360, 315 to 375, so 350 stays and 300 and 200 rise to 315. Any other angle uses -45 to
        // 15 directly, so 20 falls to 15.
        float Clamp(float a) => (float)Play.Call(typeof(CamController), "ClampAngle", a, -45f, 15f);

        Assert.Equal(350, Clamp(350));
        Assert.Equal(315, Clamp(300));
        Assert.Equal(315, Clamp(200));
        Assert.Equal(15, Clamp(20));
        Assert.Equal(-30, Clamp(-30));
        Assert.Equal(10, Clamp(370));
        Assert.Equal(-40, Clamp(-400));
    }

    [Fact]
    public void ZoomStaysWithinTheLimitsOfEachMode()
    {
        var pyro = Play.Pick(out var scene);
        var cam = CamController.Instance;
        cam.SetZoomDistance(2, pyro.MinDistance);
        Device.Wait(Device.Step);
        Assert.Equal(pyro.MinDistance, Play.Distance(Cam.position, pyro.transform.position), 2);

        Play.Press(scene, "view");
        Device.Pinch(100, 900);
        // In view mode the zoom is read from the controller's private field, and it must stop at
        // ZoomMin on an opening pinch and at ZoomMax on a closing one.
        Assert.Equal(pyro.ZoomMin, Play.Get<float>(cam, "_currentZoomDistance"));
        Device.Pinch(900, 100);
        Assert.Equal(pyro.ZoomMax, Play.Get<float>(cam, "_currentZoomDistance"));
    }

    [Fact]
    public void TouchesTellDoubleTapsPinchesAndDrags()
    {
        Play.Pick(out _);
        int doubles = 0;
        System.Action<Touch> count = t => doubles++;
        TouchHandler.OnDoubleClick_event += count;
        try
        {
            // Two quick taps count as one double tap; after a 0.2 second pause a third tap must
            // not pair with the second.
            Device.Tap(Play.Centre);
            Device.Tap(Play.Centre);
            Assert.Equal(1, doubles);
            Device.Wait(0.2f);
            Device.Tap(Play.Centre);
            Assert.Equal(1, doubles);
        }
        finally
        {
            TouchHandler.OnDoubleClick_event -= count;
        }

        // Two fingers moving together neither zoom nor orbit.
        Vector3 pos = Cam.position;
        // The second finger moves 21 pixels a frame to the first's 20, so the gap grows by 1 pixel
        // each frame, and even that must not move the camera.
        for (int i = 0; i < 5; i++)
        {
            Host.SetTouches(new Touch { position = new Vector2(200, 500 + 20 * i), deltaPosition = new Vector2(0, 20), phase = TouchPhase.Moved },
                new Touch { fingerId = 1, position = new Vector2(400, 501 + 20 * i), deltaPosition = new Vector2(0, 21), phase = TouchPhase.Moved });
            Host.Frame(Device.Step);
        }
        Assert.Equal(pos, Cam.position);

        // On a screen twice the base resolution a drag turns half as far.
        Play.SetStatic(typeof(TouchHandler), "_curResolution", new Vector2(1334, 2250));
        Drag(200);
        Assert.Equal(30, Yaw, 1);
    }

    [Fact]
    public void AMouseDragStartsPastTheThreshold()
    {
        Play.Pick(out _);
        GameScene.Set(CamTouchHandler.Instance, "touchControl", false);

        // The mouse never moves more than 2 pixels from where it was pressed, so no drag starts
        // and the yaw stays 0.
        foreach (float x in new[] { 300f, 301, 302 })
        {
            Host.SetMouse(new Vector2(x, 500), true);
            Host.Frame(Device.Step);
        }
        Assert.Equal(0, Yaw, 3);

        // Once the threshold is passed, the expected 15 degrees matches only the 50 pixels from
        // 302 to 352 at 0.3 degrees per pixel, not the 52 from the press point.
        Host.SetMouse(new Vector2(352, 500), true);
        Host.Frame(Device.Step);
        Device.Wait(Device.Step);
        Assert.Equal(15, Yaw, 1);
    }
}
