/*
 * Breakable block: Damage disables the collider, places and fires a shared debris effect and a
 * flare, blinks, then hides. The block subscribes to the player restart event so that it can
 * restore itself.
 */
using UnityEngine;
using System.Collections;

public class BreakableScript : MonoBehaviour {
	Transform debris;
	bool dead;
	public MeshRenderer rend;
    public BoxCollider2D c;
    public Material blink_mat;
	public int debris_index;
	Material matDefault;

	void Start () {
	    matDefault = rend.sharedMaterial;	
        if (!c) c = GetComponent<BoxCollider2D>();
    }
    
	public void Damage () {
        // The dead flag keeps a second hit from restarting the break sequence.
        if (!dead) StartCoroutine(Deactivate());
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
        gameObject.SetActive(true);
        dead = false;
        c.enabled = true;
        rend.enabled = true;
        rend.material = matDefault;
    }

	IEnumerator Deactivate () {
		dead = true;
        c.enabled = false;
		rend.material = blink_mat;
	    bool second = true;

		if(!debris){
			// The debris object is looked up once from the shared pool and reused on later breaks.
			debris = DebrisManager.sharedDebris[debris_index];
		}
		debris.position = transform.position;
		debris.GetComponent<DebrisScript>().Boom();

	    SimpleFlare.instance.RunFlareAt(transform.position, 0.1f, 30f, 0.1f);

		for (int i = 0; i < 5; i++) {
	        rend.enabled = second;
			second = !second;
	        yield return new WaitForSeconds(0.02f);
	    }

        c.enabled = false;
        rend.enabled = false;
	}
}
