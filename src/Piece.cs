/*
 * Detaches from its parent at start; when Repeat is called, it flickers its renderer and then
 * deactivates itself.
 */
using UnityEngine;

public class Piece : MonoBehaviour
{
    public Renderer rend;
    int col_count;
    bool blinked;

    void Start()
    {
        transform.parent = null;
    }

    public void Repeat()
    {
        // Repeated calls restart the blink instead of stacking several.
        StopAllCoroutines();
        StartCoroutine(Blink());
    }

    System.Collections.IEnumerator Blink()
    {
        blinked = true;
        yield return new WaitForSeconds(Random.Range(0.1f, 1f));
        // Ten toggles is an even count, so the renderer ends in its original state after about 0.2
        // s.
        for (int i = 0; i < 10; i++)
        {
            rend.enabled = !rend.enabled;
            yield return new WaitForSeconds(0.02f);
        }
        gameObject.SetActive(false);
    }
}
