using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static int[] GridIds(GameScene scene) =>
        Enumerable.Range(0, scene.Grid.transform.childCount)
            .Select(i => scene.Grid.transform.GetChild(i).GetComponent<UIelement_pyrotechnics>().Id).ToArray();

    [Fact]
    public void StartBuildsTheGridInPageOrderAndShowsTheMenu()
    {
        var scene = GameScene.Load();

        Assert.Equal(new[] { 1, 3, 5, 2, 4, 6, 7, 9, 11 }, GridIds(scene));
        var element = scene.Grid.transform.GetChild(0).GetComponent<UIelement_pyrotechnics>();
        Assert.Same(scene.Prefabs[0].Sprite, element.Image_icon.sprite);
        Assert.True(scene.Buttons["exit"].activeInHierarchy);
        Assert.False(scene.Buttons["back"].activeInHierarchy);
        Assert.Equal(GameState.InMenu, MainController.state);
    }
}
