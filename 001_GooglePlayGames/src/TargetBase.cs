/*
 * Gives targets no-op Trigger and Freeze for subclasses to override.
 */
using UnityEngine;

public class TargetBase : MonoBehaviour, ITargetTrigger, ITargetFreezer {

	public virtual void Trigger () {
	
	}

	public virtual void Freeze () {
		
	}
}
