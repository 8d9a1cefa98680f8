/*
 * Payload sent with SendMessage: the listener that raised the event and its user data.
 */
using UnityEngine;

[System.Serializable]
public class EventInfo
{
    public EventListener caller;
    public EventData userData;
}
