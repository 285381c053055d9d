/*
 * Pooled text popup showing a score. It picks a material, punches its scale from zero, rises 0.5
 * local units while wobbling, and returns to the pool after the same random duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ScoreParticle : PoolableObject {
    
    public Material defaultScoreMat;
    public Material fullScoreMat;

    TMP_Text textMesh;

    const int vibrato = 2;
    
    public void SetScore(int score, bool maxScore)
    {
        textMesh = GetComponent<TMP_Text>();
        if (!maxScore)
        {
            // The shared material is compared first so the instance material is only assigned when
            // it differs.
            if (textMesh.fontSharedMaterial != defaultScoreMat)
            {
                textMesh.fontMaterial = defaultScoreMat;
            }
        }
        else
        {
            if (textMesh.fontSharedMaterial != fullScoreMat)
            {
                textMesh.fontMaterial = fullScoreMat;
            }
        }
        textMesh.SetText(score.ToString());
        // A reused particle keeps its last scale, so it is reset to zero before the punch.
        transform.localScale = Vector3.zero;

        float duration = Random.Range(0.9f, 1.1f);
        transform.DOPunchScale(Vector3.one, duration, vibrato);
        transform.DOLocalMoveY(transform.localPosition.y + 0.5f, duration).SetEase(Ease.Linear);
        transform.DOShakeRotation(duration, new Vector3(0,0,40), 4, 90, true);



        // Pools after the same duration as the tweens, so the popup vanishes once its animation
        // ends.
        StartCoroutine(PoolAfterDuration(duration));
    }

    IEnumerator PoolAfterDuration(float duration)
    {
        yield return new WaitForSeconds(duration);
        PoolManager.pm.PoolObject(this);
    }
}
