/*
 * Menu selector that moves a highlighted index through the boxes with the V axis or the arrow
 * keys, wrapping at both ends, and tells every box whether it is selected. Fire1 loads the scene
 * at index plus one.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxSelectorScript : MonoBehaviour {
    public Transform[] boxs;
    public ScrollRect myScrollRect;
    int index;
    float v, vTimer;

    void Start(){
		index = 0;
    }

    void IndexUpdate(bool up)
    {
        // A held axis repeats only after vTimer drains, and at 5 per unscaled second that takes
        // 0.2 s.
        vTimer = 1.0f;
        int newIndex = index;
        if (up){
            newIndex--;
        } else {
            newIndex++; 
        }
        // Moving up from 0 gives Length-1, and moving down from the last box gives 0.
        if (newIndex < 0){
            newIndex = boxs.Length - 1;
        } else if (newIndex > boxs.Length - 1){
            newIndex = 0;
        } 
        index = newIndex;
        for (int b = 0; b < boxs.Length; b++){
			if(b == index){
                boxs[b].SendMessage("Select", true);
			} else {
				boxs[b].SendMessage("Select", false);
			}
		}
    }

    void Update()
    {
        v = Mathf.RoundToInt(Input.GetAxis("V"));
        if (v != 0){
            if(vTimer > 0){
                vTimer -= Time.unscaledDeltaTime * 5.0f;
            } else {
                if(v == 1){
                    IndexUpdate(true);
                } else if (v == -1){
                    IndexUpdate(false);
                }
            }
        } else {
            // Releasing the axis clears the timer, so the next press moves at once.
            vTimer = 0;
        }

        if(Input.GetButtonDown("Fire1") && Application.CanStreamedLevelBeLoaded(index+1))
        {
            Application.LoadLevel(index+1);
        }

        if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            IndexUpdate(false);
        }

        if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            IndexUpdate(true);
        }
    }
}
