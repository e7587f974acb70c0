/// <summary>
/// A firework's placement state, which Program prints during layout.
/// </summary>
public enum PyroInstallState
{
    CanBeInstalled,
    NotCanBeInstalled,
    Installed
}
