/*
 * Marks a rectangular camera area in the editor. The object's position is the lower-left corner
 * and its child Right_Up is the upper-right corner. Both are read once in Start and drawn as a
 * yellow outline.
 */
using UnityEngine;

[ExecuteInEditMode] public class CameraLimits : MonoBehaviour {
    Transform t, child; 
    Vector2 left_down, right_up;
    public bool refresh;

    void Start () {
        t = transform;
        child = t.Find("Right_Up");
        left_down = t.position;
        right_up = child.position;
    }

    void OnDrawGizmos(){
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(left_down, new Vector2(left_down.x, right_up.y));
        Gizmos.DrawLine(new Vector2(left_down.x, right_up.y), right_up);
        Gizmos.DrawLine(right_up, new Vector2(right_up.x, left_down.y));
        Gizmos.DrawLine(new Vector2(right_up.x, left_down.y), left_down);
    }
}
