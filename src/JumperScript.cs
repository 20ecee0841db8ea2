/*
 * Jump or dash pad. Activate fires once per life: it tells the PlayerScript instance to jump or to
 * dash along dashDir, and plays a sound, a flare and a particle burst. Dash pads show meshes[1]
 * turned toward dashDir and blink out after use, while jump pads have no mesh. While the pad is
 * enabled, its PlayerScript.restart handler re-arms it and restores its visuals.
 */
using UnityEngine;
using System.Collections;

public class JumperScript : MonoBehaviour
{
    public Transform t;
    public Transform mesh;
    public bool dash;
    public Vector2 dashDir = new Vector2(0, 1);
    public ParticleSystem ps;
    public ParticleSystem psLoop;
    public MeshRenderer mr;
    bool activated;
    public MeshFilter mf;
    public Mesh[] meshes;

    void Start()
    {
        activated = false;
        if (dash)
        {
            mf.mesh = meshes[1];
            // A mostly horizontal direction rotates the mesh by -90 times x degrees, so (1,0)
            // turns -90 and (-1,0) turns +90; a downward direction flips it 180, and an upward one
            // leaves it as built.
            if (Mathf.Abs(dashDir.x) > Mathf.Abs(dashDir.y))
            {
                //right to left dir
                mesh.Rotate(Vector3.forward * 90f * -dashDir.x);
            } else
            if (dashDir.y < 0)
            {
                //up / down
                mesh.Rotate(Vector3.forward * 180f);
            }
        } else
        {
            mf.mesh = null;
        }
    }

    void OnEnable()
    {
        PlayerScript.restart += OnRestart;
    }

    void OnDisable()
    {
        PlayerScript.restart -= OnRestart;
    }

    void OnRestart()
    {
        // Stopping coroutines first keeps a running FadeMesh from switching the renderer off again
        // after it is re-enabled below.
        StopAllCoroutines();
        mr.enabled = true;
        psLoop.Play();
        activated = false;
    }

    public void Activate()
    {
        // Only the first activation after a restart has any effect.
        if (activated)
        {
            return;
        }
        activated = true;
        SoundManager.PlaySound(7);
        if (dash)
        {
            PlayerScript.instance.DashFromDash(dashDir);
        } else
        {
            PlayerScript.instance.Jump_Trigger();
        }
        SimpleFlare.instance.RunFlareAt(transform.position + Vector3.up / 2f, 0.5f, 20, 0.1f);
        psLoop.Stop();
        ps.Play();
        if (dash)
        {
            StartCoroutine(FadeMesh());
        }
    }

    IEnumerator FadeMesh()
    {
        int i = 0;
        // Ten toggles 0.02 s apart give a blink of about 0.2 s, after which the renderer stays off
        // until the next restart.
        while (i < 10)
        {
            i++;
            mr.enabled = !mr.enabled;
            yield return new WaitForSeconds(0.02f);
        }
        mr.enabled = false;
    }

    void OnDrawGizmos()
    {
        if (dash)
        {
            Gizmos.DrawRay(transform.position, dashDir);
        }
    }
}
