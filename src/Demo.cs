/*
 * Hides this object when SectionScript.demo is set.
 */
using UnityEngine;

public class Demo : MonoBehaviour {
	void Start () {
        if (SectionScript.demo) gameObject.SetActive(false);
	}
}
