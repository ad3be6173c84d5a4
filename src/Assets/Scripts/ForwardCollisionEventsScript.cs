/*
 * Relays every 3D and 2D collision and trigger callback this object gets to receiver through
 * SendMessage, under the same method name. This lets a script on another GameObject handle physics
 * events for this collider.
 */
using UnityEngine;

public class ForwardCollisionEventsScript : MonoBehaviour
{
    /// <summary>
    /// Must be assigned, since every callback below calls SendMessage on it.
    /// </summary>
    public GameObject receiver;

    // --- 3D functions ---
    void OnCollisionEnter(Collision collision)
    {
        // SendMessage invokes the named method on each script attached to receiver;
        // DontRequireReceiver skips silently if none has it.
        receiver.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionExit(Collision collision)
    {
        receiver.SendMessage("OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionStay(Collision collision)
    {
        receiver.SendMessage("OnCollisionStay", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerEnter(Collider collision)
    {
        receiver.SendMessage("OnTriggerEnter", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit(Collider collision)
    {
        receiver.SendMessage("OnTriggerExit", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerStay(Collider collision)
    {
        receiver.SendMessage("OnTriggerStay", collision, SendMessageOptions.DontRequireReceiver);
    }


    // --- 2D functions ---
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Mirrors the 3D callbacks above, passing Collision2D or Collider2D under the 2D method
        // names.
        receiver.SendMessage("OnCollisionEnter2D", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        receiver.SendMessage("OnCollisionExit2D", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        receiver.SendMessage("OnCollisionStay2D", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        receiver.SendMessage("OnTriggerEnter2D", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        receiver.SendMessage("OnTriggerExit2D", collision, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        receiver.SendMessage("OnTriggerStay2D", collision, SendMessageOptions.DontRequireReceiver);
    }
}
