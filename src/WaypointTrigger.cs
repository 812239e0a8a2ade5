/*
 * Component that only stores an integer index, m_Index, set per instance.
 */
using UnityEngine;

public class WaypointTrigger : MonoBehaviour
{
    public int m_Index;

    public WaypointTrigger()
    {
    }
}
