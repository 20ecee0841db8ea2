using UnityEngine;
using System.Collections;

public class ComboScript : MonoBehaviour {
    Transform  t, player;
    PlayerScript ps;
    TextMesh tm;
	public static int combo;
	bool blinked;
	int ticks;
    
    void Start () {
		combo = 0;
        t = transform;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        ps = player.GetComponent<PlayerScript>();
		tm = t.GetComponent<TextMesh>();
		GetComponent<Renderer>().enabled = false;
	}

	public void Next(){
		// blinked keeps only one Blink running at a time.
		if(!blinked){
			StartCoroutine(Blink());
		}
		GetComponent<Renderer>().enabled = true;
		t.eulerAngles = Vector3.zero;
		ticks = 0;
	}

	public void Plus(){
		combo++;
		tm.text = "X" + combo.ToString();
		Next();
	}

	
	void Update () {
    }

    /// <summary>
    /// The count only advances while ps.s is false and the body is not kinematic. Next resets ticks, so
    /// each hit extends the window. Blinking starts at 11 ticks and the combo clears at 16.
    /// </summary>
    IEnumerator Blink(){
		ticks = 0;
		blinked = true;
        while(ticks < 16){
            if(!ps.s && !ps.rb.isKinematic) ticks++;
            if (ticks > 10) GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
            yield return new WaitForSeconds(0.1f);
        }
		combo = 0;
		GetComponent<Renderer>().enabled = false;
		blinked = false;
	}
}
