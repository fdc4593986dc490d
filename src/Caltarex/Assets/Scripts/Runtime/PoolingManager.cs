/*
 * Keeps inactive Transforms for reuse instead of creating and destroying them. AddObjects
 * pre-fills the pool with deactivated copies, Instantiate hands one out or clones the given prefab
 * when the pool is empty, and Destroy deactivates an object and returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class PoolingManager {
	private List<Transform> availableObjects;

	/** Instantiates list of available objects */
	public PoolingManager() {
		availableObjects = new List<Transform>();
	}

	/** Adds number of "count" for each object in "balls" */
	public virtual void AddObjects(Transform[] balls, int[] count) {
		for(int x=0; x < balls.Length; x++) {
			// count is read at each index of balls, so it needs at least balls.Length entries.
			for(int y=0; y < count[x]; y++) {
				Transform obj = UnityEngine.Object.Instantiate(balls[x]) as Transform;
				// The name holds only digits because LeadDestroyer parses names with int.Parse.
				obj.name = string.Empty + obj.GetInstanceID();
				availableObjects.Add(obj);
				obj.gameObject.SetActiveRecursively(false);
			}
		}
	}

	/** Instantiates an object given type */
	public virtual Transform Instantiate(Transform obj) {
		if(availableObjects.Count > 0) {
			// Any pooled object may be picked, whatever obj is; obj is used only when the pool is
			// empty.
			int pos = Random.Range(0, availableObjects.Count);
			Transform newInstance = availableObjects[pos];
	        availableObjects.Remove(availableObjects[pos]);
			newInstance.gameObject.SetActiveRecursively(true);
			return newInstance;
		} else {
			Transform newInstance = UnityEngine.Object.Instantiate(obj) as Transform;
			newInstance.name = string.Empty + newInstance.GetInstanceID();
			return newInstance;
		}
	}

	/** Destroys object given type */
	public virtual void Destroy(Transform obj) {
		obj.gameObject.SetActiveRecursively(false);
		availableObjects.Add(obj);
	}
}
