/*
 * Casts a 2D laser against layers 0 and 8, draws it with a LineRenderer from the emitter to the
 * hit point, and sends Die to a Player it touches. Rotated lasers sweep continuously, while Fixed
 * lasers cycle on and off using delay as a phase timer. Update draws from the previous frame's hit
 * before casting a new one, so the drawn beam trails the raycast by one frame.
 */
using UnityEngine;
using System.Collections;

public class NewLaserScript : MonoBehaviour
{
    public enum LaserType { Rotated, Fixed };
    public LaserType type;

    Transform t, particle;
    Vector3 start_pos;
    LineRenderer line;
    MeshRenderer rend;
    RaycastHit2D hit;

    int hit_mask;
    float width;

    public float delay;
    public float speed = 1;
    public float end_delay = 1;

    void Start()
    {
        t = transform;
        start_pos = t.position;
        particle = t.Find("Particle");
        line = GetComponent<LineRenderer>();
        rend = GetComponent<MeshRenderer>();

        // Mask of layers 0 and 8, equal to 257 (1 + 256).
        hit_mask = 1 << 0 | 1 << 8;

        StartCoroutine(Pos_Jitter());
    }

    IEnumerator Pos_Jitter()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.01f);
        }
    }

    void Update()
    {
        // A RaycastHit2D tests true only when it has a collider, so a default hit means the beam
        // is off.
        if (hit)
        {
            // Particles start and the shake fires only on the off-to-on transition, and the shake
            // happens only if the renderer is visible to some camera.
            if (!line.enabled)
            {
                line.enabled = true;
                particle.GetComponent<ParticleSystem>().Play();
                if (rend.isVisible)
                {
                    CameraScript.shakeMgt = 2;
                }
            }
            if (hit.collider.CompareTag("Player"))
            {
                // Sent every frame while the beam touches the player.
                hit.collider.SendMessage("Die");
            }
            line.SetPosition(0, t.position);
            // The end is pushed one unit past the hit along t.up so the beam overlaps the surface,
            // and z stays at the emitter's depth.
            line.SetPosition(1, new Vector3(hit.point.x + t.up.x, hit.point.y + t.up.y, t.position.z));
            particle.position = hit.point;
            particle.rotation = Quaternion.LookRotation(hit.normal);
        }
        else
        {
            if (line.enabled)
            {
                line.enabled = false;
                particle.GetComponent<ParticleSystem>().Stop();
            }
        }

        // A new random width between 1 and 2 each frame makes the beam flicker.
        width = Random.Range(1, 2f);
        if (type == LaserType.Rotated)
        {
            hit = Physics2D.Raycast(t.position, t.up, 100, hit_mask);
            // Sweeps 90 degrees per second, one full turn every 4 s.
            t.Rotate(Vector3.forward * 90 * Time.deltaTime);
        }

        if (type == LaserType.Fixed)
        {
            // With speed 1 and end_delay 1, the beam is off for 1 s, on from 1 s to 2 s, then
            // resets. The starting delay value offsets the phase.
            delay += Time.deltaTime * speed;
            if (delay > 1)
            {
                hit = Physics2D.Raycast(t.position + t.up, t.up, 100, hit_mask);
            }
            else
            {
                hit = new RaycastHit2D();
            }

            if (delay > 1 + end_delay)
            {
                delay = 0;
            }
        }

        line.SetWidth(width, width);
    }
}
