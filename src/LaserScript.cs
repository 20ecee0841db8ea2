/*
 * Hazard beam. After 0.1 s, SetupLaser raycasts along the object's up axis, places the end marker
 * at the hit point, sizes the line and box collider to that length and starts the beam. If
 * startDelay or breakDelay is set, Unstable switches the beam on and off; otherwise it stays on.
 * While it is on, SetWidth jitters the line width and spins the mesh, and any trigger contact
 * kills the player. Reset runs on PlayerScript.restart and restarts the same cycle from the stored
 * hit.
 */
using UnityEngine;
using System.Collections;

public class LaserScript : MonoBehaviour
{
    public LineRenderer lr;
    public BoxCollider2D col;
    public Transform t;
    public Transform t_end;
    public Transform t_mesh;
    public MeshRenderer mr;
    public ParticleSystem ps;
    /// <summary>
    /// Stored by SetupLaser so that Reset can reuse it without casting again.
    /// </summary>
    RaycastHit2D hit;
    public float startDelay;
    public float breakDelay;

    bool on;

    public float minWidth = 0.75f;
    public float maxWidth = 1.5f;

    void Start()
    {
        on = false;
        StartCoroutine(SetupLaser());
    }

    void OnEnable()
    {
        PlayerScript.restart += Reset;
    }

    void OnDisable()
    {
        PlayerScript.restart -= Reset;
    }

    void Reset()
    {
        StopAllCoroutines();
        on = false;
        lr.enabled = false;
        ps.Stop();
        // A laser whose setup cast hit nothing never starts.
        if (!hit) return;
        StartCoroutine(SetWidth());
        if (startDelay != 0 || breakDelay != 0)
        {
            StartCoroutine(Unstable());
        } else
        {
            on = true;
            lr.enabled = true;
            ps.Play();
        }
    }

    IEnumerator Unstable()
    {
        on = false;
        yield return new WaitForSeconds(startDelay);
        while (true)
        {
            on = !on;
            if (on)
            {
                if (mr.isVisible && CameraScript.shakeMgt < 2f)
                {
                    // Shake is added only while the laser mesh is visible and the current shake is
                    // below 2.
                    CameraScript.shakeMgt += 1.5f;
                }
                lr.enabled = true;
                ps.Play();
            } else
            {
                lr.enabled = false;
                ps.Stop();
            }
            // breakDelay serves as both the on time and the off time: with startDelay 1 and
            // breakDelay 0.5, the beam turns on at 1 s, off at 1.5 s, on at 2 s, and so on.
            yield return new WaitForSeconds(breakDelay);
        }
    }

    IEnumerator SetWidth()
    {
        while (true)
        {
            if (on)
            {
                float width = Random.Range(minWidth, maxWidth);
                lr.widthMultiplier = width;
                t_mesh.Rotate(Vector3.up * 360 * 8 * Time.deltaTime);
            }
            // Width and spin update every 0.01 s, and only while the beam is on.
            yield return new WaitForSeconds(0.01f);
        }
    }

    void OnTriggerEnter2D()
    {
        if (on && !PlayerScript.dead)
        {
            PlayerScript.instance.Die();
        }
    }

    void OnTriggerStay2D()
    {
        if (on && !PlayerScript.dead)
        {
            PlayerScript.instance.Die();
        }
    }

    //main setup
    IEnumerator SetupLaser()
    {
        lr.enabled = false;
        yield return new WaitForSeconds(0.1f);
        //objects pos
        hit = Physics2D.Raycast(t.position + t.up/2f, t.up);
        if (hit)
        {
            t_end.position = new Vector3(hit.point.x, hit.point.y, 0);
            t_end.rotation = Quaternion.LookRotation(hit.normal);
        
            //lr pos
            lr.SetPosition(0, t.position+new Vector3(0,0,1));
            // Both points are pushed one unit along z, and the end point is extended one unit past
            // the hit along up.
            lr.SetPosition(1, t_end.position+t.up+new Vector3(0, 0, 1));
            Vector2 diff = new Vector2(t_end.position.x - t.position.x, t_end.position.y - t.position.y);
            float dis = Vector2.Distance(t_end.position, t.position);

            //collider
            col.size = new Vector2(1, 1 + dis);
            // The collider runs along local y from the emitter, with length 1 + dis and an offset
            // of half that; a hit 5 units away gives size (1, 6) and offset (0, 3).
            col.offset=new Vector2(0,(1+dis)/2f);
			StartCoroutine(SetWidth());
			if (startDelay != 0 || breakDelay != 0)
			{
			    StartCoroutine(Unstable());
			} else
			{
			    on = true;
			    lr.enabled = true;
			    ps.Play();
			}
        }
    }

    public void Setup()
    {

    }
}
