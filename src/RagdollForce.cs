/*
 * Gives every Rigidbody on this object and its children the same starting velocity once, in Start.
 */
using UnityEngine;

public class RagdollForce : MonoBehaviour
{

	public Vector3 startingVelocity = Vector3.zero;

	void Start ()
	{
		Rigidbody[] children = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody child in children)
		{
			child.velocity = startingVelocity;
		}
	}
	
	void Update(){
	}
}
