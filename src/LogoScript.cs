using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps rotating one random child about its Y axis to 90 degrees, then snaps it back.
/// </summary>
public class LogoScript : MonoBehaviour {

    Transform[] childs;
    
    public void Enter()
    {
    }

    public void Exit()
    {
    }

    public void Next(bool up)
    {
        

    }

    // Use this for initialization
    void Start () {

        childs = GetComponentsInChildren<Transform>();

        StartCoroutine(Glitch());
    }

    IEnumerator Glitch()
    {
        while (true)
        {
            // Starts at 1 because index 0 is this object's own transform; with no children
            // Random.Range(1, 1) returns 1 and indexing fails.
            var index = Random.Range(1, childs.Length);
            var t = childs[index];

            var new_rot = new Vector3(0f, 0f, 90f);

            // y is kept here, as at x 270 the angles read back may differ from those set.
            // MoveTowardsAngle reaches exactly 90, which ends the loop.
            var y = t.localEulerAngles.y;
            while (y != 90f)
            {
                y = Mathf.MoveTowardsAngle(y, 90f, Time.deltaTime * 360f);
                t.localEulerAngles = new Vector3(270f, y, 0f);
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            t.localEulerAngles = new Vector3(270f, 0f, 0f);
        }
    }
}
