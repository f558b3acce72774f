/*
 * Marks one route waypoint; NavigationRoute.RebuildNodeList fills Parent and Next, and the gizmo
 * draws it in its group colour.
 */
using UnityEngine;

public class NavigationNode : MonoBehaviour
{
    [SerializeField][HideInInspector] public NavigationRoute Parent;
    [SerializeField][HideInInspector] public NavigationNode Next;

    public int GroupID;
    public Color GroupColor = Color.grey;

    public void OnDrawGizmos()
    {
        float sz = 0.5f;
        Gizmos.color = GroupColor;
        Gizmos.DrawWireSphere(transform.position, sz);
    }

}
