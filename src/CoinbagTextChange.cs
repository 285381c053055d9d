/*
 * Floating "+N" label that adds up coin amounts while it is visible and shakes on each call.
 * GoDown drops and shrinks it, then Hide resets the total.
 */
using Lordarex;
using DG.Tweening;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class CoinbagTextChange : MonoBehaviour
{
    public SoundEffect[] coinEnterSounds;
    
    TMP_Text textComp;
    Vector3 localPosition;
    int totalChange = 0;

    void Awake()
    {
        localPosition = transform.localPosition;
        textComp = GetComponent<TMP_Text>();
    }

    void Start()
    {
        Hide();
    }

    public void Increase(int amount, bool shouldIncrease)
    {
        if (!gameObject.activeSelf)
        {
            // When the label reappears after GoDown, its position and scale are restored from the
            // values captured in Awake.
            transform.localPosition = localPosition;
            transform.localScale = Vector2.one;
            gameObject.SetActive(true);
        }

        if (shouldIncrease)
        {
            totalChange += amount;
            // Example: a first amount of 2 gives index (2-1)/2 = 0; a total of 3 gives index 1.
            int index = (totalChange - 1) / 2; //either plays 0,1 or 2,3. amount can be more than 4. -1 to see first jump as a 2.
            SoundEffectManager.sem.PlaySound(coinEnterSounds[index]);
        }
        
        textComp.SetText("+{0}", totalChange);
        
        // Completing the earlier shake first stops repeated calls from stacking scale offsets.
        transform.DOKill(true);
        transform.DOShakeScale(0.5f, 0.2f, 10, 90, true);
    }

    public void GoDown(float time)
    {
        transform.DOLocalMoveY(localPosition.y - 200f, time).SetEase(Ease.InBack, 8);
        // Hide runs when the shrink completes, which also clears the running total.
        transform.DOScale(0, time).SetEase(Ease.InBack, 8).OnComplete(Hide);
    }

    public void Hide()
    {
        totalChange = 0;
        gameObject.SetActive(false);
    }
}
