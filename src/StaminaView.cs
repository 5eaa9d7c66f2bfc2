using UnityEngine;

/// <summary>
/// The stamina bar shown during gameplay.
/// </summary>
public class StaminaView : MonoBehaviour
{
}
