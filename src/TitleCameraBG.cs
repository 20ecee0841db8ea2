/*
 * Animates a row of title letters, each with its own MeshRenderer and MaterialPropertyBlock.
 * StartGlitch either runs SimpleGlitch2, which sweeps from the last letter to the first and then
 * hands over to SimpleGlitch, or runs FadeOut, which hides the letters one by one and then loads a
 * scene. SimpleGlitch keeps rescheduling itself, and StopAllCoroutines in StartGlitch is what ends
 * that chain. The dark flag chooses between cColors and aColors for a letter once its flicker is
 * over.
 */
using UnityEngine;
using System.Collections;

public class TitleCameraBG : MonoBehaviour
{
	public static TitleCameraBG instance;

	public MeshRenderer[] rend = new MeshRenderer[7];
	public Mesh[] meshes = new Mesh[7];
	public Transform[] ltrs;

	MaterialPropertyBlock[] block = new MaterialPropertyBlock[7];
	public bool dark = true;

	public Material logoMat;

	public Color[] aColors;
	public Color[] bColors;
	public Color[] cColors;

	bool wait;

	void Awake()
	{
		instance = this;
		
		// rend and block must each have at least ltrs.Length entries. block is created with 7
		// slots, so more than 7 letters would overflow it.
		for(int i = 0; i < ltrs.Length; i++)
		{
			block[i] = new MaterialPropertyBlock();
			rend[i].GetPropertyBlock(block[i]);
			block[i].SetColor("_Color", Color.black);
			block[i].SetColor("_Color2", Color.grey);
			rend[i].SetPropertyBlock(block[i]);
		}
	}

	public void StartGlitch(bool off = false, int levelToLoad = 0)
	{ 
		// Only FadeOut sets wait, and nothing in this class clears it, so once a fade-out has
		// begun every later call returns here.
		if(wait)
		{
			return;
		}

		StopAllCoroutines();
		if(!off)
		{
			StartCoroutine(SimpleGlitch2());
		}
		else
		{
			Debug.Log("FadeOut");
			StartCoroutine(FadeOut(levelToLoad));
		}
	}

	public IEnumerator FadeOut(int levelToLoad)
	{
		wait = true;
		// Mathf.Sign returns only 1 or -1, so glitchMgt becomes exactly 4 or -4.
		AnalogGlitch.glitchMgt = 4 * Mathf.Sign(Random.Range(-1f, 1f));

		for(int i = ltrs.Length-1; i >= 0; i--)
		{
			int flicker = 0;
			ltrs[i].gameObject.SetActive(true);
			// Four toggles starting from active leave the letter active again. The letter is then
			// tilted and deactivated, so after the loop every letter is hidden.
			while(flicker < 4)
			{
				block[i] = new MaterialPropertyBlock();
				rend[i].GetPropertyBlock(block[i]);
				block[i].SetColor("_Color", bColors[0]);
				block[i].SetColor("_Color2", bColors[1]);
				rend[i].SetPropertyBlock(block[i]);

				ltrs[i].gameObject.SetActive(!ltrs[i].gameObject.activeInHierarchy);
				flicker++;
				yield return new WaitForSeconds(0.01f);
			}
			
			ltrs[i].localEulerAngles = new Vector3 ( Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f);
			ltrs[i].gameObject.SetActive(false);
		}

		LoadingScreenManager.LoadScene(levelToLoad, false);
	}

	public void ChangeColors(bool d)
	{
		dark = d;
	}

	public IEnumerator SimpleGlitch()
	{
		int i = Random.Range(0, ltrs.Length);
		int flicker = 0;
		AnalogGlitch.glitchMgt = Random.Range(-4f, 4f);
		// Six toggles bring the randomly chosen letter back to its starting active state. Its wide
		// random rotation is then reset to a tilt of ±10 degrees.
		while(flicker < 6)
		{
			block[i] = new MaterialPropertyBlock();
			rend[i].GetPropertyBlock(block[i]);
			block[i].SetColor("_Color", bColors[0]);
			block[i].SetColor("_Color2", bColors[1]);
			rend[i].SetPropertyBlock(block[i]);

			ltrs[i].gameObject.SetActive(!ltrs[i].gameObject.activeInHierarchy);
			ltrs[i].localEulerAngles = new Vector3 ( Random.Range(-180f, 5f), Random.Range(-180f, 5f), 0f);
			flicker++;
			yield return new WaitForSeconds(0.04f);
		}

		rend[i].GetPropertyBlock(block[i]);
		if(!dark)
		{
			block[i].SetColor("_Color", aColors[0]);
			block[i].SetColor("_Color2", aColors[1]);
		}
		else
		{
			block[i].SetColor("_Color", cColors[0]);
			block[i].SetColor("_Color2", cColors[1]);
		}
		rend[i].SetPropertyBlock(block[i]);

		ltrs[i].localEulerAngles = new Vector3 ( Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f);

		yield return new WaitForSeconds(Random.Range(0.5f, 4f));
		
		// Starts a new copy of itself after a random 0.5 to 4 second pause, which makes the glitch
		// repeat indefinitely.
		StartCoroutine(SimpleGlitch());
	}

	public IEnumerator SimpleGlitch2()
	{
		AnalogGlitch.glitchMgt = Random.Range(-4f, 4f);

		for(int i = ltrs.Length-1; i >= 0; i--)
		{
			int flicker = 0;
			ltrs[i].gameObject.SetActive(true);
			while(flicker < 4)
			{
				block[i] = new MaterialPropertyBlock();
				rend[i].GetPropertyBlock(block[i]);
				block[i].SetColor("_Color", bColors[0]);
				block[i].SetColor("_Color2", bColors[1]);
				rend[i].SetPropertyBlock(block[i]);
				
				ltrs[i].gameObject.SetActive(!ltrs[i].gameObject.activeInHierarchy);
				flicker++;
				yield return new WaitForSeconds(0.01f);
			}
			
			ltrs[i].localEulerAngles = new Vector3 ( Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f);
			
			rend[i].GetPropertyBlock(block[i]);
			if(!dark)
			{
				block[i].SetColor("_Color", aColors[0]);
				block[i].SetColor("_Color2", aColors[1]);
			}
			else
			{
				block[i].SetColor("_Color", cColors[0]);
				block[i].SetColor("_Color2", cColors[1]);
			}
			rend[i].SetPropertyBlock(block[i]);
		}

		StartCoroutine(SimpleGlitch());
	}

	public IEnumerator LogoGlitch()
	{
		yield return new WaitForSeconds(1f);

		for(int i = 0; i < ltrs.Length; i++)
		{
			// Three toggles, an odd number, leave each letter in the opposite active state from
			// where it began.
			for(int flicker = 0; flicker < 3; flicker++)
			{
				if(ltrs[i].gameObject.activeInHierarchy)
				{
					ltrs[i].gameObject.SetActive(false);
				}
				else
				{
					ltrs[i].gameObject.SetActive(true);
				}
				logoMat.color = new Color(0f, 0f, Random.Range(0.9f, 1f));
				yield return new WaitForSeconds(0.02f);
			}

			logoMat.color = new Color(0f, 0f, Random.Range(0.9f, 1f));
			AnalogGlitch.instance._colorDrift = Random.Range(-4f, 4f);
			yield return new WaitForSeconds(0.02f);
		}

		// Waits one frame at a time until logoMat.color is black, because the loop above only sets
		// blue shades.
		while(logoMat.color != Color.black)
		{
			yield return null;
		}

		for(int i = 0; i < ltrs.Length; i++)
		{
			yield return new WaitForSeconds(0.02f);
		}
	}
}
