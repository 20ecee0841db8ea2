/*
 * Collectible key. Each instance adds one to Results.bonus_max at Start and spins its mesh in
 * short bursts. Touching the player plays the pick-up effects, raises the collected counters,
 * spins the whole object faster and then hides the mesh. While the key is enabled, its
 * PlayerScript.restart handler puts it back in its unpicked state.
 */
using UnityEngine;
using System.Collections;

public class KeyScript : MonoBehaviour
{
    public Transform t;
    public Transform mesh;

    bool picked;
    public CircleCollider2D c;
    public ParticleSystem ps;

    void Start()
    {
        // Counted in Start, which Reset does not call, so restarts leave the maximum unchanged.
        Results.bonus_max++;
        StartCoroutine(RotateMe());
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
        // Stops a pick-up still spinning out, so it cannot hide the key again.
        StopAllCoroutines();
        StartCoroutine(RotateMe());
        mesh.gameObject.SetActive(true);
        c.enabled = true;
        picked = false;
        t.eulerAngles = Vector3.zero;
        mesh.eulerAngles = Vector3.zero;
    }

    IEnumerator RotateMe()
    {
        float r = 0;
        float rot = 0;
        bool up = false;
        while (!picked)
        {
            up = !up;
            Vector3 dir = up ? Vector3.up : Vector3.forward;
            // Each burst lasts about 0.25 s at 720 degrees per second, roughly half a turn, on
            // alternating axes; then the mesh snaps upright and rests for 0.5 to 1.5 s.
            while (rot < 0.25f)
            {
                mesh.Rotate(dir * Time.deltaTime * 360f * 2f);
                rot += Time.deltaTime;
                yield return null;
            }
            mesh.eulerAngles=Vector3.zero;
            yield return new WaitForSeconds(Random.Range(0.5f,1.5f));
            rot = 0;
        }
        mesh.eulerAngles = Vector3.zero;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!picked && other.CompareTag("Player"))
        {
            StartCoroutine(Deactivate());
        }
    }

    IEnumerator Deactivate()
    {
        SoundManager.PlaySound(3);
        ps.Play();
        // With the collider off, no further trigger entry can start a second pick-up until Reset
        // turns it back on.
        this.c.enabled = false;
        Results.bonus_count++;
        Reset_GameManager.instance.keys++;
        GameManager.rhombsCount++;

        SimpleFlare.instance.RunFlareAt(t.position, 0.25f, 6f, -0.5f);
        float speed = 1f;
        // speed starts at 1 and grows by 10 per second, so the spin-up reaches 4 after about 0.3
        // s.
        while (speed < 4)
        {
            t.Rotate(Vector3.forward * 360f * speed * Time.deltaTime);
            speed += Time.deltaTime * 10f;
            yield return null;
        }
        CameraScript.cLight *= 1.5f;
        mesh.gameObject.SetActive(false);
    }
}
