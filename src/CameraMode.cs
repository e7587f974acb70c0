/// <summary>
/// The two camera modes a value can hold: Object or View.
/// </summary>
public enum CameraMode
{
    Object,
    View
}
