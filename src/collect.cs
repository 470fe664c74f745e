using UnityEngine;

/// <summary>
/// Marks a "collectable"; player_movement counts it by type: "cube" or "magic".
/// </summary>
public class collect : MonoBehaviour
{
    public string type;
}
