/*
 * Keeps four local-space control points for a cubic Bézier and returns world-space positions,
 * velocities and directions through Bezier and this object's transform.
 */
using UnityEngine;
public class BezierCurve : MonoBehaviour
{
    public Vector3[] points;

    public Vector3 GetPoint (float t)
    {
        return transform.TransformPoint( Bezier.GetPoint(points[0], points[1], points[2], points[3], t) );
    }

    public Vector3 GetVelocity (float t)
    {
        // The derivative is a vector, so subtracting transform.position removes the translation
        // TransformPoint adds, leaving only rotation and scale applied.
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
    }

    public Vector3 GetDirection (float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; it seeds the four
    /// points every getter indexes.
    /// </summary>
    public void Reset ()
    {
        points = new Vector3[]
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }
}
