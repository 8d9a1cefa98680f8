/*
 * Holds a game object with its focus priority and z-index; ToString prints all three.
 */
using UnityEngine;

sealed class FocusObject
{
	public FocusPriority priority;

	public GameObject gameObject;
	public int zIndex;

    public override string ToString()
    {
        return "FocusObject: gameObject=" + gameObject + " priority=" + priority + " zIndex=" + zIndex;
    }
}
