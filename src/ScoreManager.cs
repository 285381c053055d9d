/*
 * Keeps the running score, paying for every popped or dropped grid object with a bonus that grows
 * within a turn. Each pop pays 10 plus 5 per earlier pop that turn, capped at 200. The turn
 * counter resets when the slingshot reloads, and the score resets when the level is removed. Each
 * award updates the UI, spawns a pooled score particle inside the camera view and raises
 * OnGotScoreMethods.
 */
using System.Collections.Generic;
using UnityEngine;


public class ScoreManager : MonoBehaviour {

    public static ScoreManager sm;

    public delegate void OnGotScore(int scoreGot);
    public static event OnGotScore OnGotScoreMethods;


    public Transform gameBoardCanvas;

    int score = 0;
    int gridObjsDestroyedThisTurn = 0;
    const int gridObjBaseScore = 10;
    const int increasedScorePerGridObj = 5;
    const int gridObjMaxScore = 200;

    void Awake()
    {
        sm = this;
    }


    public int GetScore() {
        return score;
    }

    void Start()
    {
        BoardManager.bm.Puzzle.RemoveLevelMethods += OnRemoveLevel;
    }

    void OnRemoveLevel()
    {
        score = 0;
        GameUI.gu.SetScore(score, false);
    }

    void OnEnable()
    {
        GridObject.OnGridObjectPoppedOrDroppedMethods += OnGridObjectPoppedOrDropped;
        Slingshot.OnShooterReloadedMethods += OnShooterReloaded;
    }
    void OnDisable()
    {
        GridObject.OnGridObjectPoppedOrDroppedMethods -= OnGridObjectPoppedOrDropped;
        Slingshot.OnShooterReloadedMethods -= OnShooterReloaded;
    }

    void OnGridObjectPoppedOrDropped(GridObject poppedGridObject)
    {
        // Calculate gained score
        int scoreToIncrease = Mathf.Clamp(gridObjBaseScore + (gridObjsDestroyedThisTurn * increasedScorePerGridObj),
            0, gridObjMaxScore);
        // Incremented after the score is computed, so the first pop pays 10 and the second 15. The
        // 39th pop pays 10 + 38 × 5 = 200, reaching the cap.
        gridObjsDestroyedThisTurn++;
        // increase score
        IncreaseScore(scoreToIncrease, poppedGridObject.transform.position);
    }

    public void IncreaseScore(int scoreToIncrease, Vector3 worldPos)
    {
        worldPos = ClampToGameCameraBounds(worldPos);
        score += scoreToIncrease;
        GameUI.gu.SetScore(score, true);

        bool maxScore = IsMaxScore(scoreToIncrease);

        // Particle
        Vector3 overlapCorrector = new Vector3(Random.Range(-0.2f,0.2f), Random.Range(-0.2f, 0.2f), 0);
        ScoreParticle scorePart = PoolManager.pm.RequestFromPool<ScoreParticle>(worldPos + overlapCorrector, true);
        scorePart.GetComponent<RectTransform>().SetParent(gameBoardCanvas);
        if (maxScore)
        {
            // Capped awards move to the front of the canvas's child order and use the full-score
            // look.
            scorePart.transform.SetAsFirstSibling();
            scorePart.SetScore(scoreToIncrease, true);
        }
        else
        {
            scorePart.SetScore(scoreToIncrease, false);
        }

        if (OnGotScoreMethods != null)
            OnGotScoreMethods(scoreToIncrease);
    }

    public static bool IsMaxScore(int score)
    {
        return (score == gridObjMaxScore);
    }

    /// <summary>
    /// Keeps x 0.3 units inside the screen edges. Keeps y between the slingshot dead zone plus a
    /// random 0–2 and the screen top minus a random 1.5–2.
    /// </summary>
    Vector3 ClampToGameCameraBounds(Vector3 worldPos)
    {
        float zDist = -Camera.main.transform.position.z;
        Vector3 minW = Camera.main.ScreenToWorldPoint(new Vector3(0,0, zDist));
        Vector3 maxW = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height, zDist));

        worldPos.x = Mathf.Clamp(worldPos.x, minW.x + 0.3f, maxW.x - 0.3f);

        float topAxisOffset = Random.Range(1.5f, 2);
        float botAxisOffset = Random.Range(0f, 2f);
        worldPos.y = Mathf.Clamp(worldPos.y, Slingshot.ss.deadZoneTop.position.y + botAxisOffset, maxW.y - topAxisOffset );

        return worldPos;
    }

    void OnShooterReloaded(List<BubbleGridObj> ammoMagazine)
    {
        gridObjsDestroyedThisTurn = 0;
    }
}
