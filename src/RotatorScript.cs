/*
 * Spins the object t at 90 degrees per second about a local axis, resets every child to world
 * identity rotation each frame, and keeps swapping the children's meshes for random ones from
 * glitchMeshes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotatorScript : MonoBehaviour
{
    public Transform t;
    public Transform[] points;
    public Transform tCam;
    public MeshFilter[] mfPoints;
    public Mesh[] glitchMeshes;
    void Start ()
    {
        // GetComponentsInChildren includes this object's own Transform and puts it first, which is
        // why Update starts at index 1.
        points = GetComponentsInChildren<Transform>();
        mfPoints = GetComponentsInChildren<MeshFilter>();
        StartCoroutine(Rotate(Vector3.right));
        StartCoroutine(MeshGlitch());
    }
    IEnumerator MeshGlitch()
    {
        while(true)
        {
            for (int i = 0; i < mfPoints.Length; i++)
            {
                mfPoints[i].mesh = glitchMeshes[Random.Range(0,glitchMeshes.Length)];
                yield return new WaitForSeconds(0.025f);
            }
            // Each pass swaps one filter's mesh every 0.025 s and then pauses a second, so with 8
            // filters one cycle lasts 1.2 s.
            yield return new WaitForSeconds(1f);
        }
    }
    IEnumerator Rotate(Vector3 normal)
    {
        float time = 0f;
        while(true)
        {
            t.Rotate(normal, 90f *  Time.deltaTime);
            time = Mathf.MoveTowards(time, 1f, Time.deltaTime * 4f);
            yield return null;
        }
    }
    void Update()
    {
        //reset the children's rotations.
        for (int i = 1; i < points.Length; i++)
        {
            points[i].rotation = Quaternion.identity;
        }
    }
}
