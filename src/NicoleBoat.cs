using UnityEngine;

/// <summary>
/// Marks Nicole's sailboat ("NicoleBoatDynamic"), an object that must be unloaded; while its
/// object's SetIndicatorRed is on, the cost tooltip names the sailboat problem.
/// </summary>
public class NicoleBoat : MonoBehaviour
{
}
