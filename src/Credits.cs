/*
 * Plays credits on a CanvasGroup: three label-and-logo pages, then the fixed final lines, then the
 * localized closing words. Each page fades in, holds and fades out, and at the end scene 1 is
 * loaded. Start reads its texts from Main.strings, so that list must already be filled. Fading
 * stops the sequence and hides the group at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Credits : MonoBehaviour {
    public CanvasGroup cg;
    public Text labelText;
    public Text fwText;
    public Image logoImage;
    public string[] lines;
    public Sprite[] sprites;
    public string finalWords;
    public string[] finalLines = new string[2];

    void Start () {
        finalLines[0] = "<size=32>Music by</size>\nAlder Voss\nBrin Tallow\nCaro Mense";
        finalLines[1] = "<size=32>Translation by</size>\nDario Fenwick\nElsa Moravec";
        cg.alpha = 0;
        labelText.color = Color.white;
        fwText.color = Color.clear;
        lines = new string[3];
        // Entries 43 to 46 of Main.strings hold the three labels and the closing words. Any {0} in
        // the closing words becomes a line break.
        lines[0] = Main.strings[43].ToUpper();
        lines[1] = Main.strings[44].ToUpper();
        lines[2] = Main.strings[45].ToUpper();
        finalWords = Main.strings[46].ToUpper();
        fwText.text = string.Format(finalWords, System.Environment.NewLine);
    }
	
	void Update () {}

    public void Play(){
        StartCoroutine(PlayCredits());
    }

    public void Fading(){
        StopAllCoroutines();
        cg.alpha = 0;
    }
    
    IEnumerator PlayCredits(){
        UIManager.activeUI = this;
        yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < 3; i++){
		    labelText.text = lines[i];
			logoImage.sprite = sprites[i];

        	//Begin
        	while (cg.alpha != 1){
				cg.alpha = Mathf.MoveTowards(cg.alpha, 1, Time.deltaTime * 1);
            	yield return null;
        	}
        	yield return new WaitForSeconds(4f);
        	while (cg.alpha != 0){
				cg.alpha = Mathf.MoveTowards(cg.alpha, 0, Time.deltaTime * 2);
            	yield return null;
        	}
        	yield return new WaitForSeconds(0.5f);
		}

        //Showing final words
        labelText.color = Color.clear;
        logoImage.color = Color.clear;
        fwText.color = Color.white;

        for (int i = 0; i < finalLines.Length; i++){
            fwText.text = finalLines[i].ToUpper();
            while (cg.alpha != 1){
                cg.alpha = Mathf.MoveTowards(cg.alpha, 1, Time.deltaTime * 1);
                yield return null;
            }
            yield return new WaitForSeconds(2f);
            while (cg.alpha != 0){
                cg.alpha = Mathf.MoveTowards(cg.alpha, 0, Time.deltaTime * 1);
                yield return null;
            }

        }

        fwText.text = string.Format(finalWords, System.Environment.NewLine);
        while (cg.alpha != 1){
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1, Time.deltaTime * 1);
            yield return null;
        }
        yield return new WaitForSeconds(4f);
        while (cg.alpha != 0){
            cg.alpha = Mathf.MoveTowards(cg.alpha, 0, Time.deltaTime * 1);
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
        LoadingScreenManager.LoadScene(1, false);
    }
}
