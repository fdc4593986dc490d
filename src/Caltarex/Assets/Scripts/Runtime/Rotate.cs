using UnityEngine;

[System.Serializable]
public class Rotate : MonoBehaviour {
	public Vector3 rotationAxis = Vector3.up; //3D axis used to rotate the object
	public float speed = 2; //Rotating speed
	private Transform tr; //Transform of the object

	/** Retrieves transform */
	public virtual void Start () {
		tr = GetComponent<Transform>();
	}

	/** Rotates object every frame */
	public virtual void Update () {
		// Turns by speed degrees every frame, so the turn rate follows the frame rate.
		tr.Rotate(rotationAxis * speed);
	}
}
