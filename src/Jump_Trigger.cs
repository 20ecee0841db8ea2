/*
 * When activated, sets a camera shake, plays its particle system and sends a Jump_Trigger message
 * to the object tagged Player, which is found once at Start.
 */
using UnityEngine;

public class Jump_Trigger : MonoBehaviour
{
    Transform player;

    void Start()
    {
        player=GameObject.FindGameObjectWithTag("Player").transform;
    }

    public void Activate()
    {
        CameraScript.shakeMgt = 1f;
        GetComponent<ParticleSystem>().Play();
        player.SendMessage("Jump_Trigger");
    }
}
