/*
 * Covers the menu and its controllers: the grid order, picking a firework, the selected button,
 * returning to the menu, the ad cadence, exit, the mapping from slot to id, and selection events.
 * Tests press UI buttons by name through Play.Press and reach private fields and methods by name
 * with Play.Get and Play.Call. An interstitial ad object is created at start, and one test follows
 * whether it is loaded across repeated games.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static UIelement_pyrotechnics Element(GameScene scene, int i) => scene.Grid.transform.GetChild(i).GetComponent<UIelement_pyrotechnics>();

    [Fact]
    public void StartBuildsTheGridInPageOrderAndShowsTheMenu()
    {
        var scene = GameScene.Load();

        // Nine fireworks fill one page of six, where the first three slots take ids 1, 3, 5 and
        // the next three 2, 4, 6, then a short page of 7, 8, 9 in order.
        Assert.Equal(new[] { 1, 3, 5, 2, 4, 6, 7, 8, 9 }, Enumerable.Range(0, scene.Grid.transform.childCount).Select(i => Element(scene, i).Id));
        // Prefabs is indexed from zero, so Prefabs[2] is id 3, the firework shown in grid slot 1.
        Assert.Same(scene.Prefabs[2].Sprite, Element(scene, 1).Image_icon.sprite);
        Assert.True(scene.Buttons["exit"].activeInHierarchy);
        Assert.False(scene.Buttons["back"].activeInHierarchy);
        Assert.Equal(GameState.InMenu, MainController.state);
        Assert.NotNull(Play.Get<InterstitialAd>(UIController.Instance, "interstitial"));
    }

    [Fact]
    public void PickingSpawnsTheFireworkAtTheSpawnPointAndEntersTheGame()
    {
        Play.Pick(out var earlier);
        Play.Press(earlier, "view");
        var pyro = Play.Pick(out var scene, 4);
        // The earlier scene's controller went with it and no longer answers spawns.
        Assert.False(earlier.Buttons["view"].activeSelf);


        Assert.Equal(2, pyro.Id);
        // A picked firework stands at the controller's spawn point and is installed at once, not
        // left as a layout. The camera enters object mode at its start distance, with the
        // view-mode settings copied from the firework.
        Assert.Equal(PyrotechnicsController.Instance.SpawnPoint, pyro.transform.position);
        Assert.Equal(PyroInstallState.Installed, pyro.InstallState);
        Assert.Equal(GameState.InGame, MainController.state);
        Assert.True(scene.Buttons["back"].activeInHierarchy);
        Assert.False(scene.Buttons["exit"].activeInHierarchy);
        Assert.True(scene.Buttons["view"].activeSelf);
        Assert.False(scene.Buttons["object"].activeSelf);
        Assert.Equal(CameraMode.Object, CamController.Instance.Mode);
        Assert.Equal(pyro.StartDistance, Play.Distance(Camera.main.transform.position, pyro.transform.position), 2);
        Assert.Equal(pyro.ViewPos, CamController.Instance._viewModeStartPosBehindTarget);
        Assert.Equal(pyro.ZoomMin, CamController.Instance._viewModeZoomDistanceMin);
    }

    [Fact]
    public void SelectedButtonHighlightsTheSelectionAndSpawnsItAgain()
    {
        var pyro = Play.Pick(out var scene, 2);
        Play.Press(scene, "view");

        Play.Press(scene, "selected");

        // Element 1 is the second slot, the one picked, so only its highlight is on, and the
        // selected image shows the picked firework's sprite.
        Assert.True(Element(scene, 1).Image_selected.gameObject.activeSelf);
        Assert.False(Element(scene, 0).Image_selected.gameObject.activeSelf);
        Assert.Same(pyro.Sprite, Play.Get<UnityEngine.UI.Image>(UIController.Instance, "img_selectedPyro").sprite);
        // Pressing selected spawns a new firework, so two objects tagged Pyro are expected and
        // SpawnedPyro is no longer the first one; the camera also returns to object mode.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Pyro").Length);
        Assert.NotSame(pyro, PyrotechnicsController.Instance.SpawnedPyro);
        Assert.Equal(CameraMode.Object, CamController.Instance.Mode);
        Assert.True(scene.Buttons["view"].activeSelf);
    }

    [Fact]
    public void BackReturnsToTheMenuAndClearsTheFireworkWithEveryEffect()
    {
        Play.Light(1, out var scene);
        Play.Until(() => GameObject.FindGameObjectsWithTag("Exp").Length > 0);

        Play.Press(scene, "back");

        // Back must remove the firework and every effect tagged Exp, including effects spawned at
        // scene level.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Pyro"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Exp"));
        Assert.Equal(GameState.InMenu, MainController.state);
        Assert.True(scene.Buttons["exit"].activeInHierarchy);
    }

    [Fact]
    public void AnAdIsLoadedEveryThirdGameAndShownOnTheReturn()
    {
        var scene = GameScene.Load();
        var ad = Play.Get<InterstitialAd>(UIController.Instance, "interstitial");
        var loadedInGame = new bool[7];

        // Each of seven games records whether the ad is loaded while it runs. Games 1, 4 and 7
        // expect a load, and the final back shows the ad, which leaves it unloaded.
        for (int i = 0; i < 7; i++)
        {
            Host.Press(scene.Grid.transform.GetChild(0).gameObject);
            loadedInGame[i] = ad.IsLoaded();
            Play.Press(scene, "back");
        }

        // A load that is never shown would stay loaded into the next games.
        Assert.Equal(new[] { true, false, false, true, false, false, true }, loadedInGame);
        Assert.False(ad.IsLoaded());
    }

    [Fact]
    public void ExitEndsTheHost()
    {
        var scene = GameScene.Load();

        Play.Press(scene, "exit");

        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void GridSlotsMapToIdsPageByPage()
    {
        GameScene.Load();

        var ids = Enumerable.Range(1, 12).Select(pos => (int)Play.Call(UIController.Instance, "GetPyroIdByPosInList", pos, 12));

        // With 12 fireworks, each six-slot page splits into two rows of three: slots 1 to 3 take
        // the page's odd ids and slots 4 to 6 its even ones, so slot 8 gives 9.
        Assert.Equal(new[] { 1, 3, 5, 2, 4, 6, 7, 9, 11, 8, 10, 12 }, ids);
    }

    [Fact]
    public void SelectionRaisesItsEventOnlyOnAChangeAndSetsTheSpawnHeight()
    {
        var scene = GameScene.Load();
        var controller = PyrotechnicsController.Instance;
        // The prefab at index 1 is id 2, the one selected below, and its private height is set to
        // 3.
        GameScene.Set(scene.Prefabs[1], "_height", 3f);
        int events = 0;
        System.Action count = () => events++;
        PyrotechnicsController.OnUpdateSelectedPyroPref += count;
        try
        {
            // Selecting the same id twice raises the event once, and the spawn point rises to the
            // prefab's height.
            controller.SelectPyroPref(2);
            controller.SelectPyroPref(2);
            Assert.Equal(1, events);
            Assert.Equal(new Vector3(0, 3, 0), controller.SpawnPoint);

            // An unknown id still counts as a change: the event is raised and the selection
            // becomes null, but the spawn height stays at 3.
            controller.SelectPyroPref(99);
            Assert.Equal(2, events);
            Assert.Null(controller.SelectedPyroPref);
            Assert.Equal(3, controller.SpawnPoint.y);
        }
        finally
        {
            PyrotechnicsController.OnUpdateSelectedPyroPref -= count;
        }
    }
}
