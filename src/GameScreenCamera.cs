/*
 * Singleton that moves the game camera vertically toward a height supplied by GameMode, offset by
 * 1.4 and capped at maxPosY. UpdateCameraPos prepares the ForceField check first. It then runs
 * that check once if the camera stays put, or on every frame of the move tween. The start
 * animation snaps to the current target height, then sweeps the camera holder along a curved path
 * unless the level brief is skipped.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GameScreenCamera : MonoBehaviour
{
    const float cameraCenterOffset = 1.4f;
    const float startMoveSpeed = 15;
    const Ease startEase = Ease.OutQuad;
    const Ease updateEase = Ease.OutCubic;
    const float updateMoveSpeed = 8f;

    public static GameScreenCamera cs;
    public Transform cameraHolder;
    float maxPosY;


    void Awake()
    {
        cs = this;
    }


    void Start()
    {
        // Example: an orthographic size of 5 gives -(5 - 0.8) + 1.4 = -2.8, the highest camera y
        // allowed.
        maxPosY = -(Camera.main.orthographicSize - 0.8f) + cameraCenterOffset;
    }


    public IEnumerator GameCameraStartAnim()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, GetNewPositionY(), transform.localPosition.z);

        if (Variables.skipLevelBrief)
        {
            cameraHolder.transform.localPosition = new Vector3(0, 0, -10);
            yield break;
        }

        cameraHolder.transform.localPosition = new Vector3(0, -transform.localPosition.y, 10);
        Vector3[] waypoints = new Vector3[]
        {
            new Vector3(0f, 5 - transform.localPosition.y, -7),
            new Vector3(0f, 0, -10),
        };
        // Speed-based, so the sweep runs at 15 units per second whatever the path length.
        yield return cameraHolder.transform.DOLocalPath(waypoints, startMoveSpeed, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(startEase).SetSpeedBased().WaitForCompletion();
    }


    public IEnumerator UpdateCameraPos()
    {
        float newY = GetNewPositionY();

        ForceField.ff.PrepareForceFieldCheck();

        if (newY == transform.localPosition.y)
        {
            ForceField.ff.CheckIfUnder();
            yield break;
        }

        yield return transform.DOLocalMoveY(newY, updateMoveSpeed).SetEase(updateEase).SetSpeedBased().OnUpdate(ForceField.ff.CheckIfUnder).WaitForCompletion();
    }


    float GetNewPositionY()
    {
        float newPosY = GameMode.gm.GetNewCameraPosY(transform.position.y);
        
        if (newPosY == transform.position.y)
        {
            // An unchanged height is returned without the offset or the clamp.
            return newPosY;
        }

        newPosY += cameraCenterOffset;
        newPosY = Mathf.Clamp(newPosY, float.NegativeInfinity, maxPosY);
        
        return newPosY;
    }
}
