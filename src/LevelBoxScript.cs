/*
 * Toggles its selected state on the A key and eases the CanvasGroup alpha toward 1 when selected
 * or 0.25 when not; Select also sets the layout min height to 80 or 40.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBoxScript : MonoBehaviour
{
    public LayoutElement le;
    public CanvasGroup cg;

    bool selected;

    void Start()
    {
        if (!le)
        {
            le = GetComponent<LayoutElement>();
        }
        if (!cg)
        {
            cg = GetComponent<CanvasGroup>();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            Select(!selected);
        }
        cg.alpha = Mathf.Lerp(cg.alpha, selected ? 1.0f : 0.25f, Time.deltaTime * 5);
    }

    public void Select(bool yes)
    {
        selected = yes;
        le.minHeight = selected ? 80 : 40;
    }
}
