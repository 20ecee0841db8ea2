/*
 * Sets up a level scene. On Awake it registers itself as LevelSetup.instance, detaches the start
 * and finish markers, and loads the global and game manager prefabs from Resources when their
 * instances are missing. AddComponents creates Start and Finish objects with trigger colliders,
 * line renderers and BorderScript, then RecreateLines fits the lines and colliders to the four
 * border points. AlignToGround drops the player start onto the ground below it, and
 * OrganizeObjects groups root objects under Objects or Background. Gizmos draw the borders, the
 * camera limits and the start point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("Fenvotor/Level Setup")]
public class LevelSetup : MonoBehaviour
{
    [System.NonSerialized] public static LevelSetup instance;

    [Header("Camera Limits")]
    public Vector2 camLimit_a = new Vector2(-8f, -8f);
    /// <summary>
    /// camLimit_a is the lower-left corner and camLimit_b the upper-right corner of the camera
    /// area; the gizmos turn red when that order breaks.
    /// </summary>
    public Vector2 camLimit_b = new Vector2(8f, 8f);

    public Transform start;
    public Transform finish;
    [Header("Start and Finish")]
    public Vector3 start_a = new Vector3(-4, -4, .1f);
    public Vector3 start_b = new Vector3(-4, 4, .1f);
    public Vector3 finish_a = new Vector3(4, -4, .1f);
    public Vector3 finish_b = new Vector3(4, 4, .1f);
    public LineRenderer startLine;
    public LineRenderer finishLine;
    public BoxCollider2D startCollider;
    public BoxCollider2D finishCollider;
    public BorderScript startScript;
    public BorderScript finishScript;

    [Header("Player")]
    public Vector3 playerStartPoint = Vector3.zero;

    void Awake()
    {
        instance = this;
        // Assigning parent keeps world positions, so the markers stay in place but no longer
        // follow this object.
        start.parent = null;
        finish.parent = null;
        if (!GlobalGameManager.instance){
            Instantiate(Resources.Load("GlobalGameManager"));
        }
        if (!Reset_GameManager.instance){
            Instantiate(Resources.Load("GameManagerAndUI"));
        }
    }

    public void AddComponents()
    {
        // Assigns the line, collider and script fields that RecreateLines uses, so it must run
        // before that method; each call creates a fresh Start and Finish pair.
        name = "LevelSetup";
        gameObject.transform.position = Vector3.zero;
        gameObject.transform.SetAsFirstSibling();

        // start
        start = new GameObject("Start").transform;
        start.SetParent(transform);
        startCollider = start.gameObject.AddComponent<BoxCollider2D>();
        startCollider.isTrigger = true;
        startLine = start.gameObject.AddComponent<LineRenderer>();
        startLine.SetWidth(.5f, .5f);
        startLine.material = Resources.Load("Border") as Material;
        startScript = start.gameObject.AddComponent<BorderScript>();
        // The flag tells the two BorderScript instances apart: false for start, true for finish.
        startScript.finish = false;

        // finish
        finish = new GameObject("Finish").transform;
        finish.SetParent(transform);
        finishCollider = finish.gameObject.AddComponent<BoxCollider2D>();
        finishCollider.isTrigger = true;
        finishLine = finish.gameObject.AddComponent<LineRenderer>();
        finishLine.SetWidth(.5f, .5f);
        finishLine.material = Resources.Load("Border") as Material;
        finishScript = finish.gameObject.AddComponent<BorderScript>();
        finishScript.finish = true;

        RecreateLines();
    }

    public void RecreateLines()
    {
        // start
        float lWidth = 4f;
        startLine.SetPosition(0, start_a);
        startLine.SetPosition(1, start_b);
        // The collider is 4 wide and as tall as the line, shifted right by half its width so it
        // lies just past the line. For start_a (-4,-4) and start_b (-4,4), the offset is (-2,0)
        // and the size (4,8), covering x from -4 to 0.
        startCollider.offset = (start_a + start_b)/2f + new Vector3(lWidth/2f, 0f);
        startCollider.size = new Vector2(lWidth, Mathf.Abs((start_a - start_b).y));
        // finish
        finishLine.SetPosition(0, finish_a);
        finishLine.SetPosition(1, finish_b);
        finishCollider.offset = (finish_a + finish_b)/2f + new Vector3(lWidth/2f, 0f);
        finishCollider.size = new Vector2(lWidth, Mathf.Abs((finish_a - finish_b).y));
    }

    public void AlignToGround()
    {
        // Casts 100 units straight down; with no hit the point is left unchanged.
        RaycastHit2D hit = Physics2D.Raycast(playerStartPoint, -Vector2.up, 100f);
        if (hit)
        {
            playerStartPoint = hit.point;
        }
    }

    public void OrganizeObjects()
    {
        // objects
        GameObject objects;
            // Existing Objects and Background roots are reused by name and created only when
            // absent.
            GameObject foundObjects = GameObject.Find("Objects");
            if (!foundObjects){
                objects = new GameObject("Objects");
            }
            else {
                objects = foundObjects;
            }

        // background
        GameObject background;
            GameObject foundBackground = GameObject.Find("Background");
            if (!foundBackground){
                background = new GameObject("Background");
            } 
            else {
                background = foundBackground;
            }

        objects.transform.position = Vector3.zero;
        background.transform.position = Vector3.zero;

        // Looks at every loaded GameObject; what is nested stays with its parent.
        GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];

        foreach(GameObject item in allObjects){
            // Only root objects with children are regrouped; players, this object and the two
            // group roots stay where they are.
            if (!item.CompareTag("Player") && item != this.gameObject && item != background && item != objects && item.transform.childCount > 0 && item.transform.parent == null)
            {
                if (item.isStatic){
                    item.transform.SetParent(background.transform);
                }
                else {
                    item.transform.SetParent(objects.transform);
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        // Starting and Finish borders
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(start_a, start_b);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(finish_a, finish_b);

        // Camera limits
        if (camLimit_a.x > camLimit_b.x || camLimit_a.y > camLimit_b.y)
        {
            // Limits given in the wrong order also draw a red diagonal across the red outline.
            Gizmos.color = Color.red;
            Gizmos.DrawLine(camLimit_a, camLimit_b);
        }
        else
        {
            Gizmos.color = Color.yellow;
        }
        Gizmos.DrawLine(camLimit_a, new Vector2(camLimit_a.x, camLimit_b.y));
        Gizmos.DrawLine(camLimit_a, new Vector2(camLimit_b.x, camLimit_a.y));
        Gizmos.DrawLine(camLimit_b, new Vector2(camLimit_a.x, camLimit_b.y));
        Gizmos.DrawLine(camLimit_b, new Vector2(camLimit_b.x, camLimit_a.y));

        // Start Position
        Gizmos.color = Color.magenta;
        // A one-unit wire cube centred on playerStartPoint.
        Gizmos.DrawWireCube(playerStartPoint, Vector3.one);
    }
}
