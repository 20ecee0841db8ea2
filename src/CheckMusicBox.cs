/*
 * On Awake, creates the MusicBox prefab from Resources if no instance exists yet.
 */
using UnityEngine;

public class CheckMusicBox : MonoBehaviour {
    void Awake(){
        if (!MusicBox.instance){
            GameObject mb = Instantiate(Resources.Load("MusicBox", typeof(GameObject))) as GameObject;
        }
    }
}
