/*
 * Broadcasts a TRIGGER event whenever this object's 2D collider enters a trigger.
 */
using UnityEngine;

namespace GameUI
{
    public class NodeTarget : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D collider)
        {
            EventCenter.Send(EventType.TRIGGER);
        }
    }
}
