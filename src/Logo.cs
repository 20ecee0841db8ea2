/*
 * Animates a logo made of child meshes. Start hides every letter and stores its mesh, then Intro
 * reveals the letters in order, each flickering through random letter meshes before settling.
 * Enter replays a shorter glitch only while wait shows no animation running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class Logo : MonoBehaviour
{
    MeshFilter[] letters;
    Mesh[] meshes;

    public Mesh[] shapes;

    bool wait;

    public Text info;

    public MainMenuScript mm;

    // Use this for initialization
    void Start()
    {
        letters = GetComponentsInChildren<MeshFilter>();

        meshes = new Mesh[letters.Length];

        for (int i = 0; i < letters.Length; i++)
        {
            letters[i].GetComponent<Renderer>().enabled = false;
            meshes[i] = letters[i].mesh;
        }

        StartCoroutine(Intro());
    }

   IEnumerator Intro()
    {
        wait = true;
        yield return new WaitForSeconds(0.5f);

        int i = 0;

        while (i < letters.Length)
        {
            letters[i].GetComponent<Renderer>().enabled = true;

            for (int j = 0; j < 5; j++)
            {
                letters[i].mesh = meshes[Random.Range(0, meshes.Length)];
                // One random mesh per physics step, five steps per letter.
                yield return new WaitForFixedUpdate();
            }

            letters[i].mesh = meshes[i];

            i++;
            yield return null;
        }

        i = 0;


        wait = false;
    }
	
    public void Enter()
    {
		if (!wait)
		{
			StartCoroutine(Glitch());
		}

        // Sent by name to MainMenuScript's UpdateLabelText coroutine. This and the help text are
        // set even when the glitch is skipped.
        string content = "Hello World";
        mm.StartCoroutine("UpdateLabelText", content);
        
        info.text = "<color=white>Arrows</color> - navigation;\n<color=white>Z</color> - Accept; <color=white>Esc</color> - Quit";
    }

    IEnumerator Glitch()
    {
        wait = true;

        int i = 0;

        while (i < letters.Length)
        {
            // Each letter shows a random mesh for 0.1 s, one letter after another.
            letters[i].mesh = meshes[Random.Range(0, meshes.Length)];
            yield return new WaitForSeconds(0.1f);
            letters[i].mesh = meshes[i];

            i++;
            yield return null;
        }

        wait = false;
    }
    void Update()
    {

    }
}
