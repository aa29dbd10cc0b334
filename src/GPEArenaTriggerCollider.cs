/*
 * Starts the linked arena manager's arena when an object tagged Player enters this 2D trigger.
 */
using UnityEngine;
public class GPEArenaTriggerCollider : MonoBehaviour
{
    public GpeArena arenaManager;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            arenaManager.LaunchArena();
        }
    }
}
