/*
 * Drags a newly created layout firework across the ground with the mouse, then places or discards
 * it when the button is released. While the left button is held, Update sorts the cursor into
 * screen zones each frame and snaps the layout onto the surface under the cursor. In a move zone
 * it also pans the camera pivot along MoveDirection. On release, CancelMoving installs the layout
 * if it can be installed or destroys it if not. CreateLayout must be called first to set
 * LayoutActive; CreateObject places an installed firework directly, with no layout.
 */
using System;
using UnityEngine;

public class PyroSpawner : MonoBehaviour
{
    public enum LayoutScreenZone
    {
        SpawnZone = 1,
        MoveZone = 2,
        NoZone = 3,
    }

    /// <summary>
    /// Width of the left or right edge band that counts as a move zone, as a percentage of screen
    /// width.
    /// </summary>
    [SerializeField]
    private float moveZonePercent_x = 20f;

    [SerializeField]
    private float moveZonePercent_y = 20f;

    [SerializeField]
    private float _moveSpeed = 5;

    public static PyroSpawner Instance { get; private set; }
    public Pyrotechnics LayoutActive { get; private set; }

    public LayoutScreenZone layoutScreenZone { get; private set; }

    /// <summary>
    /// Direction to move layout
    /// </summary>
    public Vector2 MoveDirection { get; private set; }

    public static event Action<Pyrotechnics> OnSpawnNewPyroObject;

    /// <summary>
    /// Stays false until the cursor has been outside every edge band during the current drag, so a
    /// drag that starts at a screen edge does not pan the camera straight away.
    /// </summary>
    private bool _alreadyWasInSpawnZone = false;
    private bool _movingLayout = false;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Does nothing while no layout is active; _movingLayout makes CancelMoving run only once, on
    /// the first frame after the button is released.
    /// </summary>
    private void Update()
    {
        if (LayoutActive == null)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            _movingLayout = true;
            UpdateLayoutScreenZone();
            UpdateLayoutPosition();

            if (layoutScreenZone == LayoutScreenZone.MoveZone)
            {
                // The pan goes through CamController.GetMovePos and is scaled by deltaTime, so its
                // speed does not depend on frame rate.
                CamController.Instance.Pivot.position += CamController.GetMovePos(MoveDirection) * _moveSpeed * Time.deltaTime;
            }
        }
        else if (_movingLayout)
        {
            CancelMoving();
        }
    }

    /// <summary>
    /// Update layout screen zone
    /// If layout animated
    /// </summary>
    private void UpdateLayoutScreenZone()
    {
        if (LayoutActive == null)
        {
            return;
        }
        LayoutScreenZone newZone = LayoutScreenZone.NoZone;
        Vector2 dir = Vector2.zero;

        var mousePos = (Vector2)Input.mousePosition; // mouse position
        var res = TouchHandler.Resolution;

        bool isMoveZone = false;

        // Only the nearer edge on each axis is tested. Example: with a width of 1920 and a band of
        // 20 percent, x = 1800 gives (1920 - 1800) / 1920 * 100 = 6.25, which is inside the band,
        // so dir gains right.
        if (mousePos.x > res.x / 2)
        {
            if ((res.x - mousePos.x) / res.x * 100 <= moveZonePercent_x)
            {
                isMoveZone = true;
                dir += Vector2.right;
            }
        }
        else
        {
            if (mousePos.x / res.x * 100 <= moveZonePercent_x)
            {
                isMoveZone = true;
                dir += Vector2.left;
            }
        }

        if (mousePos.y > res.y / 2)
        {
            if ((res.y - mousePos.y) / res.y * 100 <= moveZonePercent_y)
            {
                isMoveZone = true;
                dir += Vector2.up;
            }
        }
        else
        {
            if (mousePos.y / res.y * 100 <= moveZonePercent_y)
            {
                isMoveZone = true;
                dir += Vector2.down;
            }
        }

        // A cursor in a corner lies in two bands, so dir becomes diagonal (for example right plus
        // up) and is not normalised.
        if (isMoveZone)
        {
            // An edge band counts as MoveZone only after the drag has passed through the inner
            // area; before that it counts as NoZone.
            if (_alreadyWasInSpawnZone)
            {
                newZone = LayoutScreenZone.MoveZone;
            }
            else
            {
                newZone = LayoutScreenZone.NoZone;
            }
        }
        else
        {
            _alreadyWasInSpawnZone = true;
            newZone = LayoutScreenZone.SpawnZone;
        }

        MoveDirection = dir;

        UpdateLayoutScreenZone(newZone);
    }

    public Pyrotechnics CreateLayout(Pyrotechnics pref)
    {
        var instance = Instantiate(pref.gameObject);
        // Starts at the origin until the first raycast in Update moves it under the cursor.
        instance.transform.position = Vector3.zero;
        Pyrotechnics pyro = instance.GetComponent<Pyrotechnics>();

        // Starts as CanBeInstalled; the layout's own trigger callbacks then switch the state as it
        // overlaps or leaves objects tagged Pyro.
        pyro.SetIsLayout(true);
        pyro.UpdateInstallState(PyroInstallState.CanBeInstalled);
        LayoutActive = pyro;
        return pyro;
    }

    public Pyrotechnics CreateObject(Pyrotechnics pref, Vector3 pos)
    {
        var instance = Instantiate(pref.gameObject, pos, Quaternion.identity);
        Pyrotechnics pyro = instance.GetComponent<Pyrotechnics>();

        pyro.SetIsLayout(false);
        pyro.UpdateInstallState(PyroInstallState.Installed);

        // Only CreateObject raises this event; layouts placed by dragging do not.
        OnSpawnNewPyroObject?.Invoke(pyro);
        return pyro;
    }

    private void SpawnObject()
    {
        LayoutActive.SetIsLayout(false);
        LayoutActive.UpdateInstallState(PyroInstallState.Installed);
        LayoutActive = null;
    }

    private void RemoveLayout()
    {
        Destroy(LayoutActive.gameObject);
        LayoutActive = null;
    }

    private void UpdateLayoutPosition()
    {
        var ray = CamController.Camera.ScreenPointToRay(Input.mousePosition);
        var hits = Physics.RaycastAll(ray);

        // Every hit tagged Polygon moves the layout, so with several such hits the last one in the
        // returned array sets the position; with none, the layout stays where it was.
        foreach (var hit in hits)
        {
            if (hit.transform.tag == "Polygon")
            {
                LayoutActive.transform.position = hit.point;

            }
        }
    }

    /// <summary>
    /// Spawn pyrotechnics if layout can be installed, else remove layout
    /// </summary>
    private void CancelMoving()
    {
        _alreadyWasInSpawnZone = false;

        _movingLayout = false;
        if (LayoutActive == null)
        {
            return;
        }

        // Any other state, such as Installed, leaves the layout in LayoutActive untouched.
        switch (LayoutActive.InstallState)
        {
            case PyroInstallState.CanBeInstalled:
                SpawnObject();
                break;
            case PyroInstallState.NotCanBeInstalled:
                RemoveLayout();
                break;
        }
    }

    /// <summary>
    /// Writes the zone only when it changes, and raises no event either way.
    /// </summary>
    private void UpdateLayoutScreenZone(LayoutScreenZone zone)
    {
        if (layoutScreenZone == zone)
        {
            return;
        }

        layoutScreenZone = zone;
    }
}
