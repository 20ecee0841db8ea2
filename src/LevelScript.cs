/*
 * 3D level marker for a menu. Start finds the child Mesh and Lock objects and the second material,
 * so Locked and the select calls must come after Start. Selecting lifts the mesh to y 0.2 and,
 * unless the level is locked, spins it with random blue-green colours. Deselecting resets the
 * colour, rotation and height. Activate either shakes and reddens a locked marker or fades the
 * camera and loads the given level index.
 */
using UnityEngine;
using System.Collections;

public class LevelScript : MonoBehaviour
{
    Transform t;
    Transform mesh;
    Transform lock_mesh;
    bool selected;
    bool locked;
    float speed;
    Material mat;
    public MeshGlitchScript mgs;
    Coroutine rotRoutine;

    void Start()
    {
        t = transform;
        mesh = t.Find("Mesh");
        lock_mesh = mesh.Find("Lock");
        mat=mesh.GetComponent<Renderer>().materials[1];
    }

    public void Locked(bool yes)
    {
        lock_mesh.gameObject.SetActive(yes);
        locked = yes;
    }

    public void Select()
    {
        selected=!selected;
        if (selected)
        {
            rotRoutine = StartCoroutine(Rot());
        }
        else
        {
            Stop();
        }
    }

    public void SelectON()
    {
        if (!selected)
        {
            selected = true;
            // Stopping every coroutine also cancels a Pos move still running, so only one height
            // tween is active.
            StopAllCoroutines();
            if (!locked) {
                rotRoutine = StartCoroutine(Rot());
            }
            StartCoroutine(Pos(0.2f));
        }
    }

    public void SelectOFF()
    {
        if (selected)
        {
            selected = false;
            mesh.GetComponent<Renderer>().materials[1].color = new Color(0.9f, 0.9f, 0.9f);
            StopAllCoroutines();
            mesh.localEulerAngles = Vector3.zero;
            StartCoroutine(Pos(0));
        }
    }

    public void Stop()
    {
        if (rotRoutine != null)
        {
            StopCoroutine(rotRoutine);
            rotRoutine = null;
        }
        mesh.localEulerAngles = Vector3.zero;
    }

    public void Activate(int index)
    {
        if (locked)
        {
            // speed is read only by Rot, so this bump shows only while Rot is running.
            speed += 5;
            mat.color = new Color(1f, Random.Range(0f, 0.25f), 0f);
            CameraScript.shakeMgt = 0.1f;
        } else
        {
            StartCoroutine(NextLevel(index));
        }
    }

    IEnumerator NextLevel(int index)
    {
        // Rot, if still running, eases this raised speed back toward 1.
        speed=10;

        Camera.main.SendMessage("Fade", mesh.transform);
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel(index);
    }

    IEnumerator Rot()
    {
        speed=2.5f;
        while (true)
        {
            // speed starts at 2.5 and eases toward 1; once it drops below 2, the colour is
            // randomised every frame.
            speed = Mathf.Lerp(speed, 1f, Time.deltaTime * 5f);
            mesh.Rotate(Vector2.up*360f*Time.deltaTime*speed);
            if (speed < 2)
            {
                Color rndmColor = new Color(0, Random.Range(0f, 1f),Random.Range(0.5f,1f));
                mat.color = rndmColor;
            }
            yield return null;
        }
    }

    IEnumerator Pos(float y)
    {
        // MoveTowards lands exactly on y, so the exact comparison ends the loop.
        while (mesh.localPosition.y != y)
        {
            mesh.localPosition = new Vector3(0, Mathf.MoveTowards(mesh.localPosition.y, y, Time.deltaTime * 5f), 0);
            yield return null;
        }
    }
}
