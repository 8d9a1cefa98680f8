/*
 * Forwards a matching custom event to a named callback method on a target object through
 * SendMessage, passing an EventInfo that carries the listener and its user data.
 */
using UnityEngine;

public class EventData
{
	public string stringData;
}

public class EventListener : MonoBehaviour
{
	public GameObject target;
	public string targetByUniqueName;
	public CustomEvent eventType;
	public string callback;
	public EventData userData;

	public void HandleEvent(CustomEvent _eventType)
	{
		if (target == null)
		{
			// The name lookup runs only while target is null; once an object is found it is kept
			// in target for later events.
			target = GameObject.Find(targetByUniqueName);
			print("targetByUniqueName is: " + target);
		}

		if (target != null && callback != null && eventType == _eventType)
		{
			EventInfo eInfo = new EventInfo();
			eInfo.caller = this;
			eInfo.userData = userData;
			target.SendMessage(callback, eInfo, SendMessageOptions.RequireReceiver);
		}
		else
		{
			Debug.LogWarning("cannot handle event");
		}
	}
}
