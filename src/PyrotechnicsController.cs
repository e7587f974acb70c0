/*
 * Holds the list of pyrotechnics prefabs, the currently selected prefab and the spawned instance.
 * SelectPyroPref changes the selection and raises OnUpdateSelectedPyroPref; SelectAndSpawnPref
 * then asks PyroSpawner for an object at SpawnPoint and configures the camera for it. Each frame,
 * a released left click is raycast from the camera, and a hit object tagged Pyro whose
 * Pyrotechnics component is still a layout gets installed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PyrotechnicsController : MonoBehaviour
{
    public static PyrotechnicsController Instance { get; private set; }

    public List<Pyrotechnics> PyroPrefList => _pyroPrefList;

    [SerializeField] private float _viewModeObjectHeight = 10f;
    [SerializeField] private List<Pyrotechnics> _pyroPrefList = new List<Pyrotechnics>();

    [SerializeField]
    private GameObject CamContr;

    [SerializeField]
    private GameObject Quad;

    [SerializeField]
    private Vector3 _spawnPoint;

    /// <summary>
    /// Linear search that returns the first prefab with a matching Id, or null when none matches.
    /// </summary>
    public Pyrotechnics GetPyroPrefById(int id)
    {
        foreach (Pyrotechnics p in _pyroPrefList)
        {
            if (p.Id == id) return p;
        }
        return null;
    }

    public Pyrotechnics SelectedPyroPref { get; private set; }

    public static event Action OnUpdateSelectedPyroPref;

    public Pyrotechnics SpawnedPyro { get; private set; }

    public static event Action OnDestroySpawnedPyro;

    public Vector3 SpawnPoint
    {
        get
        {
            // Writes the selected prefab's Height into the stored y, so that height persists even
            // after the selection becomes null; x and z always come from the serialized point.
            if (SelectedPyroPref != null)
                _spawnPoint = new Vector3(_spawnPoint.x, SelectedPyroPref.Height, _spawnPoint.z);

            return _spawnPoint;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Update()
    {
        RaycastHit hit;
        if (Input.GetMouseButtonUp(0) && Physics.Raycast(CamController.Camera.ScreenPointToRay(Input.mousePosition), out hit))
        {
            Transform t = hit.transform;
            if (t.tag == "Pyro")
            {
                var pyro = t.GetComponent<Pyrotechnics>();
                if (pyro != null)
                {
                    if (pyro.IsLayout)
                    {
                        pyro.Install();
                    }
                }
            }
        }
    }

    public void CreateLayout()
    {
        if (SelectedPyroPref == null)
            return;

        PyroSpawner.Instance?.CreateLayout(SelectedPyroPref);
    }

    public void SelectPyroPref(int id)
    {
        Pyrotechnics pyro = GetPyroPrefById(id);
        // The event fires only on an actual change; an id with no matching prefab sets the
        // selection to null.
        if (SelectedPyroPref == pyro)
            return; 

        SelectedPyroPref = pyro;
        OnUpdateSelectedPyroPref?.Invoke();
    }

    public void SelectAndSpawnPref(int id)
    {
        SelectPyroPref(id);

        var camController = CamController.Instance;
        SpawnedPyro = PyroSpawner.Instance?.CreateObject(SelectedPyroPref, SpawnPoint);
               
        // Camera setup runs in this order: position reset, then a zoom range from the spawned
        // object's start and minimum distance, then the start angle; the view-mode values below
        // are written to the CamController on the serialized CamContr object.
        camController.ResetCamPos();
        camController.SetZoomDistance(SpawnedPyro.StartDistance, SpawnedPyro.MinDistance);
        camController.SetStartAngle();
        CamContr.GetComponent<CamController>()._viewModeStartPosBehindTarget = SpawnedPyro.ViewPos;
        CamContr.GetComponent<CamController>()._viewModeZoomDistanceMin = SpawnedPyro.ZoomMin;
        CamContr.GetComponent<CamController>()._viewModeZoomDistanceMax = SpawnedPyro.ZoomMax;
        Quad.SetActive(SpawnedPyro.QuadActv);
    }

    public void DestroySpawnedPyro()
    {
        if (SpawnedPyro == null)
            return;

        // Destroy takes effect at the end of the frame, so listeners of OnDestroySpawnedPyro run
        // while the object still exists.
        Destroy(SpawnedPyro.gameObject);
        OnDestroySpawnedPyro?.Invoke();
    }
}
