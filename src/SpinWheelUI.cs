/*
 * Runs a prize wheel popup. Start reads a CSV sheet whose first data column is both the fallback
 * reward and the first slot. Each slot gets its reward, or the fallback while that reward type is
 * locked. Button presses move spinState from WaitingForInput to Spinning to Complete. The spin
 * picks a random slot, turns the wheel onto it, shows its reward card and relabels the button to
 * claim. The next press grants the reward and hides the popup.
 */
using System.Collections;
using Lordarex;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class SpinWheelUI : UIElement
{
    public static SpinWheelUI sw;

    [Header("Child refs")] 
    public DoozyUI.UIButton button;
    public TMP_Text buttonText;
    public Transform wheelContainer;
    public Transform wheel;
    public ParticleSystem confettiParticle;
    public SpinWheelReward[] rewardSlots;
    public AnimationCurve spinCurve;
    [Header("Project refs")]
    public TextAsset csvDoc;
    public RewardSprites rewardSprites;
    public SoundQue spinSQ;
    public SoundQue spinCompleteSQ;
    
    SpinState spinState;
    int rewardSlotIndex = -1;
    Reward fallbackReward;

    void Awake()
    {
        sw = this;
    }

    void Start()
    {
        string[,] grid = CSVParser.GetSheet(csvDoc.text);
        //get fallback
        string fallbackName = grid[0, 1];
        RewardType fallbackRewardType = RewardParser.GetRewardType(grid[1, 1]);
        int fallbackAmount = int.Parse(grid[2, 1]);
        
        fallbackReward = new Reward(fallbackName, fallbackRewardType, fallbackAmount);
        

        // In the grid, the first index selects the row (0 name, 1 type, 2 amount) and the second
        // selects the column; column n fills slot n-1.
        for (int column = 1; column < grid.GetLength(1) ; column++)
        {
            RewardType rewardType = RewardParser.GetRewardType(grid[1, column]);
            if (RewardManager.IsRewardTypeUnlocked(rewardType))
            {
                string name = grid[0, column];
                int amount = int.Parse(grid[2, column]);
                Sprite sprite = rewardSprites.GetSprite(rewardType, amount);
                rewardSlots[column - 1].SetValues(new Reward(name, rewardType, amount), sprite);
            }
            else
            {
                Sprite sprite = rewardSprites.GetSprite(fallbackReward.rewardType, fallbackReward.amount);
                rewardSlots[column - 1].SetValues(fallbackReward, sprite);
            }
        }
    }

    [ContextMenu("Show")]
    public override void Show()
    {
        base.Show();
        spinState = SpinState.WaitingForInput;
        buttonText.SetText(LocalizationManager.lm.GetLocalizedText("spinwheel_button_spin"));
        // The rotation is reset here because the spin adds its angle to the wheel's current
        // rotation.
        wheel.rotation = Quaternion.identity;
        rewardSlotIndex = -1;
    }
    
    public void OnPressButton()
    {
        // Presses made while the wheel is spinning are ignored.
        if (spinState == SpinState.Spinning)
            return;

        if (spinState == SpinState.WaitingForInput)
        {
            StartCoroutine(SpinWheel());
        }
        else if (spinState == SpinState.Complete)
        {
            RewardManager.GiveReward(rewardSlots[rewardSlotIndex].reward, fallbackReward);
            Hide();
        }
        
    }
    
    IEnumerator SpinWheel()
    {
        spinState = SpinState.Spinning;
        button.transform.DOScale(0, 0.3f).SetEase(Ease.InBack);
        
        wheelContainer.DOShakeScale(3, 0.1f, 4, 90, true);
        PoolableAudioSource aSource = null;
        // The spin sound starts 0.96 seconds after the spin begins and is faded out when the wheel
        // stops.
        StartCoroutine(Utils.ExecuteAfterDelay(0.96f, () =>
        {
            aSource = SoundEffectManager.sem.PlaySound(spinSQ);
        }));

        rewardSlotIndex = Random.Range(0, rewardSlots.Length);
        
        // Each slot spans 45 degrees, -1080 adds three full turns and 22.5 centres the result on
        // the slot. For slot 2 this gives 90 - 1080 + 22.5 = -967.5 degrees.
        float rotation = (rewardSlotIndex * 45f) + -1080f + 22.5f;
        // The rotation is speed-based at 300 degrees per second with spinCurve as the ease, so the
        // duration grows with the angle.
        yield return wheel.DOLocalRotate(Vector3.forward * rotation, 300, RotateMode.LocalAxisAdd).SetSpeedBased().SetEase(spinCurve).WaitForCompletion();
        
        wheelContainer.DOShakeScale(0.6f, 0.3f, 14, 90, true).SetEase(Ease.OutQuint);
        confettiParticle.Play();
        aSource.FadeOutAndPool(0.18f);
        SoundEffectManager.sem.PlaySound(spinCompleteSQ);
        
        yield return new WaitForSeconds(0.5f);
        RewardManager.ShowCard(rewardSlots[rewardSlotIndex].reward, fallbackReward);
        buttonText.SetText(LocalizationManager.lm.GetLocalizedText("spinwheel_button_claim"));

        yield return button.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        
        // The state becomes Complete only after the claim button has finished scaling in.
        spinState = SpinState.Complete;
    }

    enum SpinState
    {
        WaitingForInput,
        Spinning,
        Complete
    }
}
