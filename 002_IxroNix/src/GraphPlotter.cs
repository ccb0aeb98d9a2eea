using UnityEngine;

/// <summary>
/// Debug graph of one bull simulation value; DebugUI holds one each for anger, sideways and kick.
/// </summary>
public class GraphPlotter : MonoBehaviour
{
}
