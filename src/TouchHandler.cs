/*
 * Base input component that reads Unity's mouse or touch input each frame and turns it into
 * gesture callbacks for subclasses to override. With touchControl off, the left mouse button
 * yields click, double click, drag (or rotate while Left Control is held), release and scroll
 * calls; with it on, one finger yields click, double click, move and cancel, and two fingers yield
 * either a pan or a pinch. Drag deltas can be rescaled from the current screen size to
 * _baseResolution so speeds match across screens. The mouse and single-touch paths share the same
 * start, last-position and last-time fields, using zero as an unset marker.
 */
using UnityEngine;
using System;



public class TouchHandler : MonoBehaviour
{

    /// <summary>
    /// Set in both the constructor and Awake and cleared in OnDestroy; the last TouchHandler
    /// constructed or awakened wins.
    /// </summary>
    public static TouchHandler Instance { get; protected set; }

    [SerializeField] private bool touchControl = true;
    [SerializeField] protected float _doubleClickMaxTime = 0.1f;
    [SerializeField] protected float _doubleClickMaxDistance = 5;
    [SerializeField] protected float _distanceToMove = 3;
    Touch _lastTouch;
    [SerializeField] private float _doubleMoveDeltaPosOffset = 2;

    [SerializeField] protected bool _deltaPositionRelativeToResolution = true;
    [SerializeField] protected Vector2 _baseResolution = new Vector2(667, 1125);
    /// <summary>
    /// Static and shared by all handlers; it is filled from Screen in Awake, so the factors below
    /// need Awake to have run.
    /// </summary>
    protected static Vector2 _curResolution;


    public static event Action<Touch> OnDoubleClick_event;

    private Vector2 _mouseLeftStartPosition = Vector2.zero;
    private Vector2 _mouseLeftLastPosition = Vector2.zero;
    private float _mouseLeftLastTime;

    private Vector2 _doubleMoveLastPos = Vector2.zero;
    private float _swapLastDistance;

    public TouchHandler()
    {
        Instance = this;
    }

    public static Vector2 Resolution => _curResolution;

    /// <summary>
    /// Example: on a 1334×2250 screen both factors are 0.5 (667/1334 and 1125/2250), so a 10 px
    /// drag is reported as 5.
    /// </summary>
    public float ResolutionFactorX => _baseResolution.x / _curResolution.x;
    public float ResolutionFactorY => _baseResolution.y / _curResolution.y;

    public Vector2 RelativeDeltaPos(Vector2 deltaPos)
    {
        return new Vector2(deltaPos.x * ResolutionFactorX, deltaPos.y * ResolutionFactorY);
    }

    /// <summary>
    /// Two fingers count as moving together when their frame deltas differ by at most
    /// _doubleMoveDeltaPosOffset; deltas (5,0) and (6,1) differ by about 1.41, which passes the
    /// default of 2.
    /// </summary>
    public bool IsDoubleMove(Vector3 deltaPosTouch1, Vector3 deltaPosTouch2)
    {
        if ((deltaPosTouch1 - deltaPosTouch2).magnitude <= _doubleMoveDeltaPosOffset)
            return true;
        else
            return false;
    }

    #region Monobehaviour methods
    protected virtual void Awake()
    {
        Instance = this;

        _curResolution = new Vector2(Screen.width, Screen.height);
        // Touches also drive the Input mouse-button queries, such as the click raycast in
        // PyrotechnicsController.
        Input.simulateMouseWithTouches = true;
    }

    protected virtual void OnDestroy()
    {
        Instance = null;
    }

    protected virtual void Update()
    {
        UpdateTouchHandler();
    }

    #endregion

    protected virtual void ResetActionValues()
    {
        // Zeroing the last time makes the next press count as a first press, which can never be a
        // double click.
        _mouseLeftLastPosition = Vector2.zero;
        _mouseLeftLastTime = 0;
    }

    protected virtual void UpdateTouchHandler()
    {
        #region MOUSE CONTROL
        if (!touchControl)
        {
            if (Input.GetMouseButtonUp(0))
            {
                _mouseLeftLastPosition = Vector2.zero;
                _mouseLeftStartPosition = Vector2.zero;
                OnMouseUp();
            }

            if (Input.GetMouseButtonDown(0))
            {
                // On the very first press deltaTime becomes 0, and the deltaTime > 0 test below
                // turns it into a single click.
                if (_mouseLeftLastTime == 0)
                    _mouseLeftLastTime = Time.time;

                var deltaTime = Time.time - _mouseLeftLastTime;

                _mouseLeftLastTime = Time.time;

                _mouseLeftStartPosition = Input.mousePosition;

                // Example with _doubleClickMaxTime 0.1: presses at 5.00 s and 5.08 s give 0.08 and
                // a double click, while presses 0.3 s apart give a single click.
                if (deltaTime > 0 && deltaTime <= _doubleClickMaxTime)
                    OnMouseDoubleClick();
                else
                    OnMouseClick();
            }

            if (Input.GetMouseButton(0))
            {
                // The first held frame seeds the last position from the cursor, so its delta is
                // zero instead of a jump measured from the origin.
                if (_mouseLeftLastPosition == Vector2.zero)
                    _mouseLeftLastPosition = Input.mousePosition;

                Vector2 deltaPos = (Vector2)Input.mousePosition - _mouseLeftLastPosition;
                _mouseLeftLastPosition = Input.mousePosition;

                if (_deltaPositionRelativeToResolution)
                    deltaPos = RelativeDeltaPos(deltaPos);

                if (Input.GetKey(KeyCode.LeftControl))
                    OnMouseRotate(deltaPos);
                else
                {
                    // Dead zone: closer than _distanceToMove pixels to the press point nothing
                    // moves, and the return also skips the scroll check for this frame. Clearing
                    // the start point afterwards makes later frames measure distance from the
                    // screen origin instead of the press point.
                    if (((Vector2)Input.mousePosition - _mouseLeftStartPosition).magnitude < _distanceToMove)
                        return;
                    _mouseLeftStartPosition = Vector2.zero;
                    OnMouseMove(deltaPos);
                }
            }

            if (Input.mouseScrollDelta.magnitude > 0)
            {
                OnMouseScroll();
                return;
            }
        }
        #endregion
        #region TOUCH CONTROL
        else if (Input.touchCount > 0)
        {
            switch (Input.touchCount)
            {
                case 1:
                    Touch touch = Input.GetTouch(0);
                    // Any single-finger frame ends a pinch, so a later pinch starts from a fresh
                    // distance.
                    _swapLastDistance = 0;


                    if (touch.phase == TouchPhase.Began)
                    {
                        if (_mouseLeftLastTime == 0)
                            _mouseLeftLastTime = Time.time;

                        var deltaTime = Time.time - _mouseLeftLastTime;

                        _mouseLeftLastTime = Time.time;

                        _mouseLeftStartPosition = touch.position;

                        // Uses the same timing rule as the mouse path, plus a limit on how far the
                        // finger moved in this frame.
                        if (touch.deltaPosition.magnitude <= _doubleClickMaxDistance && deltaTime > 0 && deltaTime <= _doubleClickMaxTime)
                        {
                            OnDoubleClick(touch);
                            OnDoubleClick_event?.Invoke(touch);
                        }
                        else
                            OnClick(touch);
                    }

                    if (touch.phase == TouchPhase.Moved)
                    {
                        if (_mouseLeftLastPosition == Vector2.zero)
                            _mouseLeftLastPosition = touch.position;

                        _mouseLeftLastPosition = touch.position;

                        if ((touch.position - _mouseLeftStartPosition).magnitude < _distanceToMove)
                            return;

                        _mouseLeftStartPosition = Vector2.zero;

                        // Touch is a struct, so this scales only the local copy handed to OnMove.
                        if (_deltaPositionRelativeToResolution)
                            touch.deltaPosition = RelativeDeltaPos(touch.deltaPosition);

                        OnMove(touch);
                    }

                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        // Clearing both positions lets the next touch start with a fresh dead zone
                        // and drag.
                        _mouseLeftLastPosition = Vector2.zero;
                        _mouseLeftStartPosition = Vector2.zero;
                        OnCanceled(touch);
                    }
                    break;

                case 2:
                    var touch1 = Input.GetTouch(0);
                    var touch2 = Input.GetTouch(1);

                    if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
                    {
                        Touch[] curTouches = { touch1, touch2 };

                        if (IsDoubleMove(touch1.deltaPosition, touch2.deltaPosition))
                        {
                            // Pan: the two frame deltas are averaged, so (4,2) and (6,2) give
                            // (5,2).
                            Vector2 deltaPos = (touch1.deltaPosition + touch2.deltaPosition) / 2;

                            if (_deltaPositionRelativeToResolution)
                                deltaPos = RelativeDeltaPos(deltaPos);

                            OnDoubleMove(curTouches, deltaPos);
                        }
                        else
                        {
                            // Pinch: the finger separation, rescaled when enabled, is compared
                            // with the previous frame's, and the first pinch frame only records
                            // it. Example: 200 then 210 reports +10 to OnSwap; 210 then 195
                            // reports -15.
                            Vector2 deltaPos = touch2.position - touch1.position;

                            if (_deltaPositionRelativeToResolution)
                                deltaPos = RelativeDeltaPos(deltaPos);

                            float curDistance = deltaPos.magnitude;

                            if (_swapLastDistance == 0)
                                _swapLastDistance = curDistance;

                            float swapDeltaDistance = curDistance - _swapLastDistance;
                            _swapLastDistance = curDistance;

                            if (Mathf.Abs(swapDeltaDistance) > 0)
                                OnSwap(curTouches, swapDeltaDistance);
                        }
                    }
                    else
                    {
                        // A finger that is not moving, or a third finger in the default case,
                        // resets the pinch baseline.
                        _swapLastDistance = 0;
                    }

                    break;

                default:
                    _swapLastDistance = 0;
                    break;
            }
        }
        #endregion
    }

    protected virtual void OnMouseMove(Vector2 deltaPos)
    {
    }

    protected virtual void OnMouseRotate(Vector2 deltaPos)
    {
        Debug.Log("OnMouseRotate BASE");
    }

    protected virtual void OnMouseClick()
    {
    }

    protected virtual void OnMouseDoubleClick()
    {
    }

    protected virtual void OnMouseScroll()
    {
    }

    protected virtual void OnMouseUp()
    {

    }

    protected virtual void OnMove(Touch touch)
    {
    }

    protected virtual void OnDoubleMove(Touch[] touches, Vector2 deltaPos)
    {
        Debug.Log("OnDoubleMove");
    }

    protected virtual void OnSwap(Touch[] touches, float deltaDistance)
    {
        Debug.Log("OnSwap");
    }

    protected virtual void OnClick(Touch touch)
    {
    }

    protected virtual void OnDoubleClick(Touch touch)
    {
    }

    protected virtual void OnCanceled(Touch touch)
    {
    }
}
