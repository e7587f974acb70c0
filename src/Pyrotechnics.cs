using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of every firework: tracks placement state, tints the preview, and sets activ on click to
/// light the fuse.
/// </summary>
public class Pyrotechnics : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private int _id = 0;

    [SerializeField]
    private Sprite _sprite;

    /// <summary>
    /// Flag is true - new instance wich you are moving
    /// </summary>
    [SerializeField]
    private bool _isLayout = false;

    [SerializeField]
    private float _minDistance = 5f;

    [SerializeField]
    private float _maxDistance = 30f;

    [SerializeField]
    private float _startDistance = 15f;
    [SerializeField]
    private float _zoomSpeed = 3;

    [SerializeField]
    private float _height = 10;

    private PyroInstallState _installState = PyroInstallState.NotCanBeInstalled;
    public Vector3 ViewPos = new Vector3(0, 25, 120);
    public float ZoomMin = -30;
    public float ZoomMax = 10;
    public bool QuadActv;
    public bool activ;

    public PyroInstallState InstallState => _installState;
    public int Id => _id;

    /// <summary>
    /// True while this is a layout instance being moved
    /// </summary>
    public bool IsLayout => _isLayout;

    public Sprite Sprite { get { return _sprite; } }
    public float MinDistance => _minDistance;
    public float MaxDistance => _maxDistance;
    public float StartDistance => _startDistance;

    public float ZoomSpeed => _zoomSpeed;

    public float Height => _height;

    public static event Action<Pyrotechnics> OnUpdateInstallState;
    public static event Action<Pyrotechnics> OnPyroInstalled;

    /// <summary>
    /// Update is layout state - spawn new instance wich you are moving
    /// </summary>
    public static event Action<Pyrotechnics> OnUpdateLayoutState;

    public void UpdateInstallState(PyroInstallState newState)
    {
        // Same-state calls return early, so OnTriggerStay firing every frame raises no repeat
        // events.
        if (InstallState == newState)
        {
            return;
        }
        _installState = newState;
        Debug.Log("UpdateInstallState: " + newState);

        UpdateColor();
        OnUpdateInstallState?.Invoke(this);
    }

    public void SetIsLayout(bool layout)
    {
        if (IsLayout == layout)
        {
            return;
        }
        _isLayout = layout;
        Debug.Log("SetIsLayout: " + layout);

        OnUpdateLayoutState?.Invoke(this);
    }

    /// <summary>
    /// Try install to place
    /// </summary>
    public void Install()
    {
        // Only a layout in a free spot can be installed.
        if (!IsLayout || InstallState != PyroInstallState.CanBeInstalled)
        {
            return;
        }

        SetIsLayout(false);

        Debug.Log("pyro installed");
        OnPyroInstalled?.Invoke(this);
    }

    private void UpdateColor()
    {
        Debug.Log("Update install state indicator");

        var r = GetComponent<Renderer>();
        // Clones the material so the tint affects only this object; each state change makes a new
        // copy and destroys the one it replaces.
        Material oldMaterial = r.material;
        r.material = new Material(oldMaterial);
        Destroy(oldMaterial);
        switch (InstallState)
        {
            case PyroInstallState.CanBeInstalled:
                r.material.color = Color.green;
                break;
            case PyroInstallState.NotCanBeInstalled:
                r.material.color = Color.red;
                break;
            case PyroInstallState.Installed:
                r.material.color = Color.white;
                break;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!IsLayout)
        {
            return;
        }

        // Overlap with any object tagged Pyro marks the spot occupied; leaving one marks it free
        // even if another still overlaps.
        if (other.tag == "Pyro")
        {
            UpdateInstallState(PyroInstallState.NotCanBeInstalled);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!IsLayout)
        {
            return;
        }

        if (other.tag == "Pyro")
        {
            UpdateInstallState(PyroInstallState.CanBeInstalled);
        }
    }





    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicking any instance, layout or placed, lights it.
        activ = true;
    }

    private void OnDestroy()
    {
        // Removing a placed firework destroys every object tagged Exp in the scene. A discarded
        // layout has burst nothing, so it leaves the other fireworks' effects.
        if (IsLayout)
        {
            return;
        }

        foreach (var pyr in GameObject.FindGameObjectsWithTag("Exp"))
        {
            Destroy(pyr);
        }
    }
}
