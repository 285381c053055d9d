/*
 * Animates a line's end point from its current position out to three times the given vector over
 * 0.4 s, then resets it to the origin.
 */
using DG.Tweening;
using UnityEngine;

public class ThunderBubbleRail : MonoBehaviour
{
    LineRenderer line;

    Vector3 move;

    Tween tween;


    void Awake()
    {
        line = GetComponent<LineRenderer>();
    }


    public void RailAnim(Vector3 angle)
    {
        line.sortingLayerName = "Default";
        // Order -1 draws the line behind order-0 renderers in the Default layer.
        line.sortingOrder = -1;

        float dur = 0.4f;
        Vector3 endPos = angle * 3;

        tween = DOTween.To(() => move, x => move = x, endPos, dur).OnUpdate(UpdateLinePos).OnComplete(ResetValues);
    }


    void UpdateLinePos()
    {
        line.SetPosition(1, move);
    }


    public void ResetValues()
    {
        if (tween != null)
            tween.Kill();

        move = Vector3.zero;
        line.SetPosition(1, Vector3.zero);
    }
}
