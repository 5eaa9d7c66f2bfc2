using UnityEngine;

/// <summary>
/// Component that GlobalKey adds to its own object at Start.
/// </summary>
public class GlobalData : MonoBehaviour
{
}
