/// <summary>
/// Kinds of selectable object; Button is the only member.
/// </summary>
public enum SelectableType
{
    Button
}
