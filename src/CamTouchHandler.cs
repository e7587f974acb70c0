/*
 * Turns the gestures reported by TouchHandler into camera control: one-finger drags and left-mouse
 * drags rotate the camera, and two-finger pinches zoom it, scaled by the serialized speeds. Each
 * gesture handler with a body first checks that the game is in the InGame state and that
 * PyroSpawner has no active layout, and returns otherwise, so the camera stays still in menus and
 * while a layout is being placed.
 */
using UnityEngine;

public class CamTouchHandler : TouchHandler
{
    public static CamTouchHandler Instance { get; protected set; }

    public float moveSpeed;

    public float touchZoomSpeed = 1f;
    public float touchRotateSpeed;

    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake, which fills TouchHandler.Instance; this static is a separate
        // property that hides the base one.
        Instance = this;
    }

    protected override void OnDestroy()
    {
        // base.OnDestroy is not called, so only this class's Instance is cleared here.
        Instance = null;
    }

    protected override void OnMove(Touch touch)
    {
        if (MainController.state != GameState.InGame || PyroSpawner.Instance.LayoutActive != null)
            return;

        CamController.Instance?.Rotate(touchRotateSpeed * touch.deltaPosition);
    }

    protected override void OnDoubleMove(Touch[] touches, Vector2 deltaPos)
    {
        if (MainController.state != GameState.InGame || PyroSpawner.Instance.LayoutActive != null)
            return;
    }

    protected override void OnSwap(Touch[] touches, float deltaDistance)
    {
        if (MainController.state != GameState.InGame || PyroSpawner.Instance.LayoutActive != null)
            return;

        Debug.Log("ONSWAP");

        // Limits of 1 and a speed of 1 are used when nothing is spawned; otherwise the spawned
        // object's own zoom range and speed apply.
        float maxDistance = 1, minDistance = 1, zoomSpeed = 1;
        Pyrotechnics pyro = PyrotechnicsController.Instance?.SpawnedPyro;
        if (pyro != null)
        {
            maxDistance = pyro.MaxDistance;
            minDistance = pyro.MinDistance;
            zoomSpeed = pyro.ZoomSpeed;
        }

        CamController.Instance?.Zoom(deltaDistance * touchZoomSpeed, minDistance, maxDistance, zoomSpeed);
    }

    protected override void OnDoubleClick(Touch touch)
    {
        if (MainController.state != GameState.InGame)
            return;

        if (PyroSpawner.Instance.LayoutActive != null)
            return;


    }

    protected override void OnMouseMove(Vector2 deltaPos)
    {
        if (MainController.state != GameState.InGame || PyroSpawner.Instance.LayoutActive != null)
            return;

        CamController.Instance?.Rotate(touchRotateSpeed * deltaPos);
    }

    protected override void OnMouseRotate(Vector2 deltaPos)
    {
        Debug.Log("OnMouseRotate");

        if (MainController.state != GameState.InGame || PyroSpawner.Instance.LayoutActive != null)
            return;
    }

    protected override void OnMouseScroll()
    {
    }

    protected override void OnMouseDoubleClick()
    {
    }
}
