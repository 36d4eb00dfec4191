using UnityEngine;

/// <summary>
/// Base of the data tables loaded as assets.
/// </summary>
public class DataClassBase : ScriptableObject
{
}
