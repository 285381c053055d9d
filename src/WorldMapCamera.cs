/*
 * Scrolls the map camera vertically between two marker transforms. Start places it at the current
 * level's height. MoveCamera drags it by the finger's movement in world units, and SetVelocity
 * starts a glide that Update applies and damps toward zero. ResetValues must run when a drag
 * begins so the first MoveCamera measures from the touch point.
 */
using UnityEngine;
using DG.Tweening;
using Lordarex; 

public class WorldMapCamera : MonoBehaviour
{
	const float cameraVelocityDamping = 4f;

	public Transform highestCameraPosTrans;
	public Transform lowestCameraPosTrans;

	float screenYPosLastFrame;
	float velocityWorld;

	void Start()
	{
		float yPos = ProgressionManager.pm.GetCurrentLevelWorldPosition().y;
		yPos = ClampBetweenLowestAndHighestYPos(yPos);
		transform.SetPositionY(yPos);
	}

	private void Update()
	{
		if (Mathf.Abs(velocityWorld) > 0)
		{
			transform.Translate(new Vector3(0, velocityWorld * Time.deltaTime, 0));
			transform.SetPositionY(ClampBetweenLowestAndHighestYPos(transform.position.y));
			velocityWorld = Utils.Damp(velocityWorld, 0f, cameraVelocityDamping, Time.deltaTime); 
		}
	}
	
	float ClampBetweenLowestAndHighestYPos(float yPos)
	{
		return Mathf.Clamp(yPos, lowestCameraPosTrans.position.y, highestCameraPosTrans.position.y); 
	}

	public void ResetValues(float screenY)
	{
		screenYPosLastFrame = screenY; 
		velocityWorld = 0;
	}

	public void MoveCamera(float screenY)
	{
		float yPosWorld = Camera.main.ScreenToWorldPoint(new Vector3(0, screenY, GetCameraDepth())).y;
		float yPosOfLastFrameInWorld = Camera.main.ScreenToWorldPoint(new Vector3(0, screenYPosLastFrame, GetCameraDepth())).y;
		
		// Moving by last minus current makes the map follow the finger, so dragging up lowers the
		// camera.
		transform.Translate(new Vector3(0, yPosOfLastFrameInWorld - yPosWorld, 0));
		transform.SetPositionY(Mathf.Clamp(transform.position.y, lowestCameraPosTrans.position.y, highestCameraPosTrans.position.y));
		
		screenYPosLastFrame = screenY; 
	}

	public void SetVelocity(float velocityYScreen)
	{
		float yPosZeroScreenInWorld = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, GetCameraDepth())).y;
		float yPosVelocityInWorld = Camera.main.ScreenToWorldPoint(new Vector3(0, velocityYScreen, GetCameraDepth())).y;
		
		// Converts a screen-space speed to world units as the world gap between screen Y 0 and Y =
		// velocity, negated like the drag so the glide keeps its direction.
		velocityWorld = yPosZeroScreenInWorld - yPosVelocityInWorld;
	}

	private float GetCameraDepth()
	{
		return -Camera.main.transform.position.z; 
	}
}
