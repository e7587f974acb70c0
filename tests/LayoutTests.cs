/*
 * Checks the placing of an extra firework as a layout. A layout starts red and not installable, is
 * dragged in from the screen edge, and installs on release over free ground; released over another
 * firework, it is destroyed instead. It also checks the scrolling zone at the screen edge and the
 * guards on Install. Tests subscribe to Pyrotechnics.OnPyroInstalled and unsubscribe in finally,
 * so their counts stay separate.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    /// <summary>
    /// A ray is cast from the main camera through the screen point, and the point of the first hit
    /// tagged Polygon in the returned array is taken as the ground the layout should land on.
    /// </summary>
    static Vector3 GroundUnder(Vector2 screen) =>
        Physics.RaycastAll(Camera.main.ScreenPointToRay(screen)).First(h => h.transform.tag == "Polygon").point;

    [Fact]
    public void ALayoutIsPlacedOnFreeGroundAndRemovedOverAnotherFirework()
    {
        var spawned = Play.Pick(out var scene);
        int installed = 0;
        System.Action<Pyrotechnics> count = p => installed++;
        Pyrotechnics.OnPyroInstalled += count;
        try
        {
            var layout = Play.StartLayout(scene);
            Assert.True(layout.IsLayout);
            Assert.Equal(PyroInstallState.NotCanBeInstalled, layout.InstallState);
            // A fresh layout is flagged as a layout, cannot be installed and is tinted red.
            Assert.Equal(Color.red, layout.GetComponent<Renderer>().material.color);

            var release = new Vector2(450, 400);
            Device.Drag(Play.Edge, release);

            // Releasing over free ground installs it once. The event fires once, the tint turns
            // white, the layout sits on the ground under the release point, and the spawner holds
            // no active layout.
            Assert.Equal(1, installed);
            Assert.False(layout.IsLayout);
            Assert.Equal(PyroInstallState.Installed, layout.InstallState);
            Assert.Equal(Color.white, layout.GetComponent<Renderer>().material.color);
            Assert.Equal(GroundUnder(release), layout.transform.position);
            Assert.Null(PyroSpawner.Instance.LayoutActive);
            // Tapping the installed firework lights it, and after its burst a drag must still
            // orbit the camera.
            Device.Tap(release);
            Play.Until(() => GameObject.FindGameObjectsWithTag("Exp").Length > 0);
            float yaw = Camera.main.transform.eulerAngles.y;
            Device.Drag(new Vector2(200, 500), new Vector2(300, 500));
            Assert.NotEqual(yaw, Camera.main.transform.eulerAngles.y);

            // A second layout released at the screen centre, over the first firework, is expected
            // to be destroyed without installing. Only the two placed fireworks then stay tagged
            // Pyro, in spawn order.
            var second = Play.StartLayout(scene);
            Device.Drag(Play.Edge, Play.Centre);
            Device.Wait(Device.Step);
            Assert.True(second == null);
            Assert.Equal(1, installed);
            Assert.Equal(new[] { spawned.gameObject, layout.gameObject }, GameObject.FindGameObjectsWithTag("Pyro"));
            // Removing the layout leaves the placed rocket's burst.
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Exp"));
        }
        finally
        {
            Pyrotechnics.OnPyroInstalled -= count;
        }
    }

    [Fact]
    public void TheViewScrollsOnlyAtAnEdgeReachedFromTheCentre()
    {
        Play.Pick(out var scene);
        Vector3 start = Camera.main.transform.position;

        Play.StartLayout(scene);
        // A drag that starts at the edge and stays near it never enters the move zone, so the
        // camera does not scroll.
        Device.Drag(Play.Edge, Play.Edge + new Vector2(20, -20));
        Assert.Equal(PyroSpawner.LayoutScreenZone.NoZone, PyroSpawner.Instance.layoutScreenZone);
        Assert.Equal(start, Camera.main.transform.position);

        Play.StartLayout(scene);
        // A drag from x 333, the middle of the 667-wide screen, to 650 near the right edge enters
        // the move zone with direction (1, 0) and scrolls the camera along +x.
        Device.Drag(new Vector2(333, 300), new Vector2(650, 300));
        Device.Wait(Device.Step);
        Assert.Equal(PyroSpawner.LayoutScreenZone.MoveZone, PyroSpawner.Instance.layoutScreenZone);
        Assert.Equal(new Vector2(1, 0), PyroSpawner.Instance.MoveDirection);
        Assert.True(Camera.main.transform.position.x > start.x + 0.1f);
    }

    [Fact]
    public void OnlyAFreeLayoutCanBeInstalled()
    {
        var spawned = Play.Pick(out var scene);
        int installed = 0;
        System.Action<Pyrotechnics> count = p => installed++;
        Pyrotechnics.OnPyroInstalled += count;
        try
        {
            // Install must do nothing on a firework that is already installed and on a layout
            // still marked as not installable: no event fires and the layout stays a layout.
            spawned.Install();
            var layout = Play.StartLayout(scene);
            layout.Install();
            Assert.True(layout.IsLayout);
            Assert.Equal(0, installed);

            // Once its state is CanBeInstalled, the same call installs it and fires the event
            // once.
            layout.UpdateInstallState(PyroInstallState.CanBeInstalled);
            layout.Install();
            Assert.False(layout.IsLayout);
            Assert.Equal(1, installed);
        }
        finally
        {
            Pyrotechnics.OnPyroInstalled -= count;
        }
    }

    [Fact]
    public void ALayoutButtonThatIsNotInteractableStaysSilent()
    {
        Play.Pick(out var scene);
        // The button stub ignores clicks while interactable is false, so no layout starts until it
        // is set back to true.
        scene.Buttons["layout"].GetComponent<Selectable>().interactable = false;

        Assert.Null(Play.StartLayout(scene));

        scene.Buttons["layout"].GetComponent<Selectable>().interactable = true;
        Assert.NotNull(Play.StartLayout(scene));
    }
}
