/*
 * Plays one hand's cheer: after a random delay it pops up from below with an elastic grow, swings
 * between mirrored tilt angles, then squashes down and out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class CheerHand : MonoBehaviour
{
    private Transform spriteTrans;

    void Awake()
    {
        spriteTrans = transform.GetChild (0);        
    }

    public void Cheer()
    {
        StartCoroutine (CheerAnim ());
    }

    IEnumerator CheerAnim()
    {
        // The random delay keeps hands from moving in unison.
        float waitTime = Random.Range (0, 0.2f);
        yield return new WaitForSeconds (waitTime);

        // Starts 8 units below and flattened to zero height, ready to grow in.
        spriteTrans.localPosition = new Vector2 (0, -8);
        spriteTrans.localScale = new Vector2 (1, 0);

        float inTime = Random.Range (0.9f, 1.1f);
        float upTime = Random.Range (0.2f, 0.4f);
        float outTime = Random.Range (0.4f, 0.6f);

        spriteTrans.DOLocalMoveY (0, inTime).SetEase (Ease.OutBack);
        spriteTrans.DOScale (1f, inTime + upTime).SetEase (Ease.OutElastic);

        // Int Random.Range excludes its maximum, so this is 2 or 3, giving 4 or 6 flash swings.
        int waves = Random.Range (2, 4);
        float angle = Random.Range (5f, 15f);
        if (Random.value > 0.5f)
        {
            angle *= -1;
        }
		spriteTrans.localRotation = Quaternion.AngleAxis (angle, Vector3.forward);
		// Rotates from angle to -angle across the whole animation; the Flash ease makes it swing
		// back and forth along the way.
		spriteTrans.DOLocalRotate (new Vector3 (0, 0, -angle), inTime + upTime + outTime).SetEase (Ease.InOutFlash, waves * 2, 0);

        // Waits until the pop-up and grow finish before starting the exit.
        yield return new WaitForSeconds (inTime + upTime);

        // Height shrinks to 0 while width doubles and the hand sinks back to -8, so it squashes
        // out where it came from.
        spriteTrans.DOScaleY (0, outTime).SetEase (Ease.InBack);
        spriteTrans.DOScaleX (2, outTime).SetEase (Ease.InBack);
        spriteTrans.DOLocalMoveY (-8, outTime).SetEase (Ease.InBack);

        yield return new WaitForSeconds (outTime);
    }

}
