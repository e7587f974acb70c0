/*
 * Drives the main camera through an invisible Pivot transform that input methods move and rotate.
 * Each frame, Update moves the camera to the Pivot, either at once or smoothly. In Object mode the
 * pivot orbits the view centre, with pitch clamped. In View mode the pivot sits at a fixed height
 * and turns about the camera, and the camera is kept yawed toward the centre. SetMode saves the
 * distance, position, angle and zoom of the mode being left and rebuilds the other mode's position
 * from them. Rotate and ResetCamPos refresh the view centre from the pyrotechnics controller's
 * spawn point.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class CamController : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points at this instance.
    /// </summary>
    public static CamController Instance { get; protected set; }
    
    /// <summary>
    /// Created lazily as an empty scene object, so reading it before any setup still gives a usable
    /// transform.
    /// </summary>
    public Transform Pivot
    {
        get
        {
            if (_pivot == null)
            {
                _pivot = new GameObject().transform;
            }

            return _pivot;
        }
    }
    
    public Vector3 StartPos => _startPosition;

    public Vector3 StartAngle => _startAngle;

    public CameraMode Mode => _mode;

    /// <summary>
    /// In Object mode, the pitch limits are shifted by the x of the angle captured on the first
    /// switch to View mode.
    /// </summary>
    public float ObjectModeAngleMin_X => _objModAngleMin_x + _objModeFixedAngle.x;
    public float ObjectModeAngleMax_X => _objModAngleMax_x + _objModeFixedAngle.x;
    public float ViewModeAngleMin_x => _viewModeAngleMin_x;
    public float ViewModeAngleMax_x => _viewModeAngleMax_x;
    #endregion
    
    #region MethodsForUI

    /// <summary>
    /// Projects the stick input onto the ground plane relative to the camera's facing; the result
    /// keeps the camera vectors' lengths and is not normalised. For example, x=1, y=0 gives the
    /// camera's right vector with its y dropped.
    /// </summary>
    public static Vector3 GetMovePos(float x, float y)
    {
        Vector3 forward = Camera.transform.forward * y;
        Vector3 right = Camera.transform.right * x;
        
        return new Vector3(forward.x + right.x, 0, forward.z + right.z);
    }
    
    public static Vector3 GetMovePos(Vector2 move)
    {
        Vector3 forward = Camera.transform.forward * move.y;
        Vector3 right = Camera.transform.right * move.x;
        
        return new Vector3(forward.x + right.x, 0, forward.z + right.z);
    }

    /// <summary>
    /// Uses the spawn point while a pyro object is spawned; otherwise it uses a point
    /// _rotatePointDistance (80 by default) in front of the camera.
    /// </summary>
    public Vector3 GetTargetPos()
    {        
        if (PyrotechnicsController.Instance.SpawnedPyro != null)
        {
            return PyrotechnicsController.Instance.SpawnPoint;
        }
        return Camera.transform.position + Camera.transform.forward * _rotatePointDistance;
    }
    
    public float DistanceToTarget()
    {
        return (Camera.transform.position - _viewCentr).magnitude;
    }
    /// <summary>
    /// Zero means "not yet recorded", so the z of _viewModeStartPosBehindTarget (300 by default)
    /// serves as the fallback.
    /// </summary>
    public float ViewModLastDistance
    {
        get
        {
            if (_viewModLastDistance == 0)
            {
                return _viewModeStartPosBehindTarget.z;
            }

            return _viewModLastDistance;
        }
    }
    
    /// <summary>
    /// Falls back the same way, to the View-mode start distance rather than any Object-mode value.
    /// </summary>
    public float ObjModLastDistance
    {
        get
        {
            if (_objModLastDistance == 0)
            {
                return _viewModeStartPosBehindTarget.z;
            }

            return _objModLastDistance;
        }
    }
    #endregion
    #region Variables
    
    /// <summary>
    /// Returns null until Awake has set Instance, and caches Camera.main on first use.
    /// </summary>
    public static Camera Camera
    {
        get
        {
            if (Instance == null)
            {
                return null;
            }
            if (Instance.cam == null)
            {
                Instance.cam = Camera.main;
            }

            return Instance.cam;
        }
    }
    
    private Camera cam;
    [SerializeField] private Vector3 _viewCentr = Vector3.zero;
    
    [SerializeField] private Vector3 _startAngle;
    [SerializeField] private Vector3 _startPosition;
    [SerializeField] private bool _autoUpdateTransformOnStart = true;
    
    private CameraMode _mode = CameraMode.Object;
    
    private Vector3 _objectModeLastPos = Vector3.zero;
    private Vector3 _objectModeLastAngle = Vector3.zero;
    private Vector3 _viewModLastPos = Vector3.zero;
    private Vector3 _viewModLastAngle = Vector3.zero;
    private float _objectModeLastZoomDistance;
    private float _viewModLastZoomDistance;
    private float _viewModLastDistance;
    private float _objModLastDistance;
    
    private Vector3 axisY = Vector3.up;
    [SerializeField] private Vector3 axisX = Vector3.right;
    
    #region ObjectMode

    [SerializeField] private float _rotatePointDistance = 80;
    [SerializeField] private float _objModAngleMin_x = -45;
    [SerializeField] private float _objModAngleMax_x = 15;
    
    #endregion
    
    #region ViewMode
    
    [SerializeField] private Vector3 _viewModeBaseAngle;
    [SerializeField] public Vector3 _viewModeStartPosBehindTarget = new Vector3(0, 30, 300);
    [SerializeField] private Vector3 _viewModePosFromCurrent;
    [SerializeField] private float _viewModeAngleMin_x;
    [SerializeField] private float _viewModeAngleMax_x = 75;
    
    private float _currentZoomDistance;
    private float _viewModeAngle_x;
    private float _viewModeAngle_y;
    #endregion
    
    [SerializeField] private float _objModeZoomFactor = 1;
    
    public float _viewModeZoomDistanceMin = -30f;
    public float _viewModeZoomDistanceMax = 10f;
    [SerializeField] private float _viewModeZoomSpeed = 1.3f;
    
    [Range(0, 1)]
    [SerializeField] float _moveSpeedByZoomFactor = 0.5f;
    
    [SerializeField] private Vector3 _objModeFixedAngle = Vector3.zero;
    [SerializeField] private float _moveSmoothSpeed = 3f;
    [SerializeField] private float _rotateSmoothSpeed = 3f;
    
    #endregion

    
    public bool smoothTransform;
    
    private Transform _pivot;
    
    public static event Action OnUpdateCameraMode;
    
    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Without a camera, Update would fail every frame, so the whole object is disabled
        // instead.
        if (Camera == null)
        {
            Debug.Log("Main Camera is not found");
            gameObject.SetActive(false);
            return;
        }
        
        if (_autoUpdateTransformOnStart)
        {
            Camera.transform.position = StartPos;
            Camera.transform.eulerAngles = StartAngle;
        }

        AddPhysicsRaycaster();

        ResetCamPos();
    }

    /// <summary>
    /// SetMode comes first so that the state of the mode being left is saved. Only afterwards are
    /// the zoom and View-mode memories zeroed, so the next switch to View falls back to the default
    /// distance.
    /// </summary>
    public void ResetCamPos()
    {
        SetMode(CameraMode.Object);
        
        _currentZoomDistance = 0;
        _viewModLastDistance = 0;
        _viewModLastZoomDistance = 0;
        _objectModeLastZoomDistance = 0;
        _viewModLastPos = Vector3.zero;
        _viewModLastAngle = Vector3.zero;
        
        // Raises the pivot by the selected prefab's Height so that the start view is centred on
        // the object's height.
        Vector3 pivotPos = PyrotechnicsController.Instance.SelectedPyroPref != null ? StartPos + new Vector3(0, PyrotechnicsController.Instance.SelectedPyroPref.Height, 0) : StartPos;
        Pivot.position = pivotPos;
        Pivot.rotation = Quaternion.identity;

        _viewCentr = GetTargetPos();
    }

    /// <summary>
    /// Places the View-mode pivot on the ground-plane line from the centre through the last
    /// Object-mode position, nudged one unit against the pivot's forward. For example, centre
    /// (0,_,0), last position (0,_,-80) and forward (0,0,1) give direction (0,0,-1). With distance
    /// 300 this yields (0,30,-300) at the default height.
    /// </summary>
    private Vector3 GetViewModePos()
    {
        Vector3 correctedCentr = new Vector3(_viewCentr.x, 0, _viewCentr.z);
        Vector3 correctedLastPos = new Vector3(_objectModeLastPos.x, 0, _objectModeLastPos.z) - new Vector3(Pivot.transform.forward.x, 0, Pivot.transform.forward.z);
        
        Vector3 pos = (correctedLastPos - correctedCentr).normalized * ViewModLastDistance;
        Debug.Log("correctedCentr: " + correctedCentr + "; correctedLastPos: " + correctedLastPos + "; pos: " + pos);
        return new Vector3(correctedCentr.x + pos.x, _viewModeStartPosBehindTarget.y, correctedCentr.z + pos.z);
    }

    /// <summary>
    /// Mirrors GetViewModePos: it keeps the last Object-mode height and goes back out along the
    /// line from the centre to the last View-mode position, by the stored Object-mode distance.
    /// </summary>
    private Vector3 GetObjModePos()
    {
        Vector3 correctedCenter = new Vector3(_viewCentr.x, _objectModeLastPos.y, _viewCentr.z);
        Vector3 pos = (new Vector3(_viewModLastPos.x, _objectModeLastPos.y, _viewModLastPos.z) - correctedCenter).normalized * ObjModLastDistance;
        
        return new Vector3(correctedCenter.x + pos.x, _objectModeLastPos.y, correctedCenter.z + pos.z);
    }

    /// <summary>
    /// Moves the pivot along the line to the centre so that its distance becomes zoomDistance,
    /// never below min. For example, at current 100, request 60 and min 20, diff is 40, and the
    /// pivot moves 40 toward the centre. The requested value, not the clamped one, is stored as the
    /// zoom.
    /// </summary>
    public void SetZoomDistance(float zoomDistance, float min)
    {
        float currentDistance = (Pivot.position - _viewCentr).magnitude;
        float distanceToMove = zoomDistance - currentDistance;

        float newDistance = Mathf.Clamp(currentDistance + distanceToMove, min, float.MaxValue);

        float diff = currentDistance - newDistance;
        Vector3 movingPath = (_viewCentr - Pivot.position).normalized;

        Pivot.position += movingPath * diff;
        Debug.Log("newDistance: " + newDistance);
        _currentZoomDistance = zoomDistance;
    }

    /// <summary>
    /// The first Rotate undoes the pivot's current yaw and pitch; the second applies 90 minus the
    /// start pitch. Both go through Rotate, so the view centre is refreshed as well.
    /// </summary>
    public void SetStartAngle()
    {
        Vector2 mult = new Vector2(0, 90 - StartAngle.x);
        Rotate(new Vector2(-Pivot.localEulerAngles.y, Pivot.localEulerAngles.x));
        Rotate(mult);

        Debug.Log("Pivot.localEulerAngles: " + Pivot.localEulerAngles);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Slerp is applied to positions, so the camera eases in along an arc. Each frame covers
        // deltaTime*speed of the remaining gap.
        if (smoothTransform)
        {
            Camera.transform.position = Vector3.Slerp(Camera.transform.position, Pivot.position,
                Time.deltaTime * _moveSmoothSpeed);
            Camera.transform.rotation = Quaternion.Lerp(Camera.transform.rotation, Pivot.rotation,
                Time.deltaTime * _rotateSmoothSpeed);
        }
        else
        {
            Camera.transform.position = Pivot.position;
            Camera.transform.rotation = Pivot.rotation;
        }

        if (Mode == CameraMode.Object)
        {
            Pivot.LookAt(_viewCentr);
            Camera.transform.LookAt(_viewCentr);
            
            // Euler x comes back in the range 0..360. ClampAngle shifts the limits for values
            // above 180. For example, 350 with limits -45..15 becomes a check against 315..375 and
            // is kept; 300 is clamped to 315, and the pivot orbits 15 degrees back.
            float newAngle = ClampAngle(Pivot.localEulerAngles.x, ObjectModeAngleMin_X, ObjectModeAngleMax_X);
            float pivotMultAngle_x = 0;
            
            if (Pivot.localEulerAngles.x  < newAngle || Pivot.localEulerAngles.x > newAngle)
            {
                pivotMultAngle_x = newAngle - Pivot.localEulerAngles.x;
                Pivot.RotateAround(_viewCentr, Pivot.right, pivotMultAngle_x);
            }
        }
        else
        {
            float newAngle = ClampAngle(Pivot.localEulerAngles.x, ViewModeAngleMin_x, ViewModeAngleMax_x);
            float pivotMultAngle_x = 0;
            
            if (Pivot.localEulerAngles.x  < newAngle || Pivot.localEulerAngles.x > newAngle)
            {
                pivotMultAngle_x = newAngle - Pivot.localEulerAngles.x;
                // Rotates about the camera rather than the centre, so clamping in View mode only
                // tilts the view and does not move it.
                Pivot.RotateAround(Camera.transform.position, Pivot.right, pivotMultAngle_x);
            }
            
            Vector3 direction = _viewCentr - Camera.transform.position;
            Quaternion rotation = Quaternion.LookRotation(direction);
            Vector3 angle = rotation.eulerAngles;

            // Keeps the camera's pitch, turns its yaw toward the centre, and zeroes its roll.
            Vector3 cameraAngle = new Vector3(Camera.transform.eulerAngles.x, angle.y, 0);
            Camera.transform.eulerAngles = cameraAngle;
            
            // Pins the View-mode pivot to the fixed height, whatever the rotations did.
            Pivot.position = new Vector3(Pivot.position.x, _viewModeStartPosBehindTarget.y, Pivot.position.z);
        }
    }

    /// <summary>
    /// Adds a raycaster to the camera only if none exists in the scene, so that EventSystem pointer
    /// events reach 3D colliders.
    /// </summary>
    private void AddPhysicsRaycaster()
    {
        var raycasterObj = FindObjectOfType<UnityEngine.EventSystems.PhysicsRaycaster>();
        if (raycasterObj == null)
        {
            Camera.gameObject.AddComponent<UnityEngine.EventSystems.PhysicsRaycaster>();
        }
    }

    /// <summary>
    /// Folds the angle by 360 at most once. The limits are then raised by 360 for angles above 180,
    /// so that negative limits match Unity's 0..360 euler output.
    /// </summary>
    private static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }

        if (angle > 180)
        {
            max += 360f;
            min += 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }
    
    #region Methods
    /// <summary>
    /// Calling this with the current mode does nothing and raises no event. The event fires after
    /// the new pivot pose is applied.
    /// </summary>
    public void SetMode(CameraMode mode)
    {
        if (mode == Mode)
            return;
        
        _mode = mode;
        switch (mode)
        {
            case CameraMode.Object:
                _viewModLastDistance = (Pivot.position - new Vector3(_viewCentr.x, Pivot.position.y,_viewCentr.z)).magnitude;
                _viewModLastPos = Pivot.position;
                _viewModLastAngle = Pivot.eulerAngles;
                _viewModLastZoomDistance = _currentZoomDistance;
                
                Pivot.position = GetObjModePos();
                Pivot.eulerAngles = _objectModeLastAngle;
                _currentZoomDistance = _objectModeLastZoomDistance;
                break;
            case CameraMode.View:
                _objModLastDistance = (Pivot.position - new Vector3(_viewCentr.x, Pivot.position.y,_viewCentr.z)).magnitude;
                _objectModeLastPos = Pivot.position;
                _objectModeLastAngle = Pivot.eulerAngles;
                _objectModeLastZoomDistance = _currentZoomDistance;
                
                Pivot.position = GetViewModePos();
                Pivot.eulerAngles = new Vector3( _viewModLastAngle.x, Pivot.eulerAngles.y, _viewModLastAngle.z);
                _currentZoomDistance = _viewModLastZoomDistance;

                // A zero vector means the angle has not been captured yet, so only the first entry
                // into View mode sets it.
                if (_objModeFixedAngle == Vector3.zero)
                {
                    _objModeFixedAngle = Pivot.eulerAngles;
                }
                break;
        }
        
        OnUpdateCameraMode?.Invoke();
    }

    /// <summary>
    /// angles.x yaws around world up through the centre in both modes. In Object mode, angles.y
    /// pitches around the centre; in View mode, the pitch is clamped and applied about the camera
    /// position.
    /// </summary>
    public void Rotate(Vector2 angles)
    {
        _viewCentr = GetTargetPos();

        switch (Mode)
        {
            case CameraMode.Object:
                Pivot.RotateAround(_viewCentr, axisY, angles.x);
                Pivot.RotateAround(_viewCentr, Pivot.right, -angles.y);
                break;
            case CameraMode.View:
                Pivot.RotateAround(_viewCentr, axisY, angles.x);

                float newAngle = ClampAngle(Pivot.localEulerAngles.x - angles.y, ViewModeAngleMin_x, ViewModeAngleMax_x);

                Pivot.RotateAround(Camera.transform.position, Pivot.right, newAngle - Pivot.localEulerAngles.x);
                break;
        }
    }

    /// <summary>
    /// Positive zoomAdd moves the pivot toward the centre and lowers the tracked zoom. In View
    /// mode, with a tracked zoom of -13 and zoomAdd 26 (20*1.3), the value would be -39; diff is
    /// then -9, the tracked zoom is clamped to -30, and the pivot moves 26-9=17, landing exactly on
    /// the limit.
    /// </summary>
    public void Zoom(float zoomAdd, float minDistance, float maxDistance, float zoomSpeed)
    {
        float minZoomDistance = 0;
        float maxZoomDistance = 0;
        switch (Mode)
        {
            case CameraMode.Object:
                zoomAdd *= zoomSpeed;

                minZoomDistance = minDistance;
                maxZoomDistance = maxDistance;
                break;
            case CameraMode.View:
                zoomAdd *= _viewModeZoomSpeed;

                minZoomDistance = _viewModeZoomDistanceMin;
                maxZoomDistance = _viewModeZoomDistanceMax;
                break;
        }
        
        _currentZoomDistance -= zoomAdd;
        
        float diff = 0;
        if (_currentZoomDistance < minZoomDistance)
        {
            diff = _currentZoomDistance - minZoomDistance;
        }
        else if (_currentZoomDistance > maxZoomDistance)
        {
            diff = _currentZoomDistance - maxZoomDistance;
        }

        _currentZoomDistance = Mathf.Clamp(_currentZoomDistance, minZoomDistance, maxZoomDistance);

        Vector3 movingPath = (_viewCentr - Pivot.position).normalized;

        Pivot.position += movingPath * (zoomAdd + diff);
        
        Debug.Log("_currentZoomDistance: " + _currentZoomDistance);
    }
    #endregion
    
}
