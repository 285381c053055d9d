using UnityEngine;

/// <summary>
/// Turns GameMode.gm.GetStarProgress() (0 to 1) into the level's stars and drives GameUI's meter.
/// The first two stars sit at a third and two thirds of the meter and are earned on the way up.
/// The full meter belongs to the third star, which only GetThirdStar gives: the win checks
/// ShouldGetThirdStar before the leftover objects drop and the ammo is shot out, since those fill
/// the meter for every win.
/// </summary>
public class StarMeter : MonoBehaviour
{
    public static StarMeter sm;

    public float firstStarProgress = 1f / 3f;
    public float secondStarProgress = 2f / 3f;

    /// <summary>
    /// Below 1, so the meter stops short of the part GameUI keeps for the third star.
    /// </summary>
    const float maxPercentageWithoutThirdStar = 0.99f;

    int stars;
    float percentageOnDisplay = -1f;

    /// <summary>
    /// Stars earned this session; they are never taken back, even when bought moves lower the
    /// progress.
    /// </summary>
    public int Stars { get { return stars; } }

    /// <summary>
    /// Set by the win when ShouldGetThirdStar holds; the next UpdateMeter fills the meter and gives
    /// the third star.
    /// </summary>
    public bool GetThirdStar { get; set; }

    void Awake()
    {
        sm = this;
    }

    /// <summary>
    /// Called at every level session start, before the game mode is initialized, so it only resets.
    /// </summary>
    public void Init()
    {
        stars = 0;
        GetThirdStar = false;
        percentageOnDisplay = 0f;

        GameUI.gu.ResetStars();
        GameUI.gu.SetStarMeter(0f);
    }

    /// <summary>
    /// A level won with the meter past the second star earns the third.
    /// </summary>
    public bool ShouldGetThirdStar()
    {
        if (stars >= 2) return true;
        return GameMode.gm.GetStarProgress() >= secondStarProgress;
    }

    public void UpdateMeter()
    {
        if (GameMode.gm == null) return;

        float progress = GameMode.gm.GetStarProgress();

        float percentage = GetThirdStar ? 1f : Mathf.Min(progress, maxPercentageWithoutThirdStar);
        // Colibri calls this every frame while it moves, so the meter tween restarts only on a
        // change.
        if (percentage != percentageOnDisplay)
        {
            percentageOnDisplay = percentage;
            GameUI.gu.SetStarMeter(percentage);
        }

        int starsOnMeter = GetStarsForProgress(progress);
        while (stars < starsOnMeter)
        {
            stars++;
            // GameUI queues the stars, so several earned at once fly in one after another.
            StartCoroutine(GameUI.gu.ShowGetStarWhenReady(stars));
        }
    }

    int GetStarsForProgress(float progress)
    {
        if (GetThirdStar) return 3;
        if (progress >= secondStarProgress) return 2;
        if (progress >= firstStarProgress) return 1;
        return 0;
    }
}
