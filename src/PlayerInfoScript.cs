/*
 * Each frame, places this UI element at the main camera's screen point two world units below the
 * player, and skips this while player is unset or destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoScript : MonoBehaviour
{
    public Image img;
    public Text txt;
    public Transform player;
    public PlayerScript ps;
    Vector2 pos;

    int mgt;

    void Start()
    {
        
    }

    void Update()
    {
        if (player)
        {
            pos = new Vector2(player.position.x, player.position.y - 2);
            transform.position = Camera.main.WorldToScreenPoint(pos);
        }
    }
}
