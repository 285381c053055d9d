/*
 * Spins this transform about its local z axis at a constant rate; clockwise makes the step
 * negative in Start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	private Vector3 rot = new Vector3();
	public float rotationSpeed = 10;
	public bool	clockwise = true;

	private float move = 10;

	void Start ()
	{
		if (clockwise)
		{
			move = -move;
		}
	}
	
	void OnDisable()
	{
		// rot keeps its value, so on re-enable the next Update jumps back to the stored angle.
		transform.localEulerAngles = Vector3.zero;
	}
	
	void Update ()
	{
		// Lerping toward rot.z + move changes z by move × deltaTime × rotationSpeed each frame, so
		// speed 10 turns 100 degrees per second.
		rot = Vector3.Lerp(rot, new Vector3(rot.x, rot.y, rot.z + move), Time.deltaTime * rotationSpeed);
		transform.localEulerAngles = rot;
	}
}
