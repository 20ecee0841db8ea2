using UnityEngine;

/// <summary>
/// Runs in edit mode so Start captures the corners for gizmos. The rectangle spans this transform
/// to the child named Right_Up.
/// </summary>
[ExecuteInEditMode] public class CameraLimits : MonoBehaviour {
    Transform t, child; 
    Vector2 left_down, right_up;
    public bool refresh;

    /// <summary>
    /// Corners are read once, so moving either one later keeps the old outline.
    /// </summary>
    void Start () {
        t = transform;
        child = t.Find("Right_Up");
        left_down = t.position;
        right_up = child.position;
    }

    void OnDrawGizmos(){
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine((Vector3)left_down, (Vector3) new Vector2(left_down.x, right_up.y));
        Gizmos.DrawLine((Vector3) new Vector2(left_down.x, right_up.y), (Vector3) right_up);
        Gizmos.DrawLine((Vector3) right_up, (Vector3) new Vector2(right_up.x, left_down.y));
        Gizmos.DrawLine((Vector3)new Vector2(right_up.x, left_down.y), (Vector3) left_down);
    }
}
