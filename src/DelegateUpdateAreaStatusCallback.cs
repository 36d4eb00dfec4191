/// <summary>
/// Called when a map area's status is shown; index is -1 for a status set without the unlock animation.
/// </summary>
public delegate void DelegateUpdateAreaStatusCallback(int index);
