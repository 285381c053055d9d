/*
 * Drives the character's Animator: idle blinking and looking around, one-shot gestures such as
 * wave, cheer and bubble throw, and per-scene state. Scene changes move or reparent the object and
 * swap event subscriptions, so puzzle-board events trigger sad and happy reactions only while on
 * the puzzle board. One-shots play one at a time, and queued requests wait until the OneShot layer
 * is back in its Empty state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SunnyAnimation : MonoBehaviour
{
	public static SunnyAnimation sunnyAnim;

	public Animator animator;

	public GameObject propeller;

	[Header("Sounds")]
	public SoundQue chainReactionSQ;
	public SoundQue loseSQ;
	public SoundQue shootSQ;
	public SoundQue winSQ;

	float blinkTimer;
	float lookTimer;
	/// <summary>
	/// Ranges in seconds for the random look timer; SetRandomLookTimer picks which one applies.
	/// </summary>
	Vector2 lookUpTime = new Vector2(4f, 8f);
	Vector2 lookForwardTime = new Vector2(5, 16);
	float lookBlend;

	/// <summary>
	/// Stays −1 until Start looks up the OneShot layer.
	/// </summary>
	int oneShotLayerIndex = -1;
	int frameWhenOneShotAnimDelayEnd;
	/// <summary>
	/// −1 means no one-shot is playing. The field starts at 0, so the first Update that finds the
	/// layer empty resets it to −1.
	/// </summary>
	int currentOneShotAnim;

    BoardEnum currentScene;

    Queue<int> animationQueue = new Queue<int>();
    [HideInInspector]
    public bool loadBubbleWait;

    void Awake()
    {
        sunnyAnim = this;
    }

    void SetCurrentOneShotAnim(int index)
	{
		currentOneShotAnim = index;
		animator.SetInteger("OneShotAnim", index);
	}

	void Start()
	{
		oneShotLayerIndex = animator.GetLayerIndex("OneShot");
		SetRandomBlinkTimer();
		SetRandomLookTimer();
	}

    public void ChangedScene(BoardEnum newScene, Vector3 position)
    {
        transform.parent = null;

        // With no parent, localPosition is the world position.
        transform.localPosition = position;

        ChangedScene(newScene);
    }

    public void ChangedScene(BoardEnum newScene, Transform parent)
    {
        transform.parent = parent;

        transform.localPosition = Vector3.zero;

        ChangedScene(newScene);
    }

    void ChangedScene(BoardEnum newScene)
    {
        // Leaving runs before entering, so puzzle event handlers are removed before being added
        // again and never stack.
        if(currentScene != BoardEnum.none)
        {
            LeftScene(currentScene);
        }

        EnteredScene(newScene);

        currentScene = newScene;
    }

    void EnteredScene(BoardEnum scene)
    {
        switch (scene) {
            case BoardEnum.Puzzle:
                Reset();

                GameMode.OnGiveUpMethods += SadAnim;
                GameMode.OnWinMethods += OnGameWin;
                CycleManager.CycleEndedMethods += OnCycleEnded;
                BoardManager.bm.Puzzle.RemoveLevelMethods += Reset;
                propeller.SetActive(false);
                break;
            case BoardEnum.Map:
                animator.SetBool("IsFlying", true);
                propeller.SetActive(true);
                break;
        }   
    }

    void LeftScene(BoardEnum scene)
    {
        switch (scene)
        {
            case BoardEnum.Puzzle:
                GameMode.OnGiveUpMethods -= SadAnim;
                GameMode.OnWinMethods -= OnGameWin;
                CycleManager.CycleEndedMethods -= OnCycleEnded;
                BoardManager.bm.Puzzle.RemoveLevelMethods -= Reset;
                StopBeingSadAnim();
                break;
            case BoardEnum.Map:
                break;
        }
    }

    void Reset()
    {
        animator.SetBool("IsFlying", false);
        animator.SetBool("IsSad", false);
    }

	void Update()
	{
		// Queued one-shots take priority over the idle timers; the head is retried each frame
		// until PlayOneShot accepts it.
		if (currentOneShotAnim == -1) {
            if(animationQueue.Count > 0) {
                PlayOneShot(animationQueue.Peek());
            } else {
			    if (blinkTimer > 0) {
				    ChangeBlinkTimer(-Time.deltaTime);
			    } else {
				    SetRandomBlinkTimer();
			    }

			    if (lookTimer > 0) {
				    ChangeLookTimer(-Time.deltaTime);
			    } else {
				    // When the timer runs out, the look blend is tweened over half a second toward
				    // 1 if it is below 0.5 and not flying, otherwise toward 0.
				    if (IsLookingForward() && !animator.GetBool("IsFlying")) {
					    DOTween.To(() => lookBlend, x => lookBlend = x, 1, 0.5f).OnUpdate(SetLookBlend);
				    } else {
					    DOTween.To(() => lookBlend, x => lookBlend = x, 0, 0.5f).OnUpdate(SetLookBlend);
				    }

				    SetRandomLookTimer();
			    }
            }
		} else {
			// The two-frame wait covers the frames before the animator leaves Empty for the new
			// state; only after that does reaching Empty again mean the one-shot has ended.
			if (Time.frameCount >= frameWhenOneShotAnimDelayEnd && OneShotIsInEmpty()) {
				SetCurrentOneShotAnim(-1);
			}
		}
	}

	void SetRandomBlinkTimer()
	{
		SetBlinkTimer(UnityEngine.Random.Range(2f, 10f));
	}

	void SetBlinkTimer(float timer)
	{
		blinkTimer = timer;
		animator.SetFloat("BlinkTimer", blinkTimer);
	}

	void ChangeBlinkTimer(float timer)
	{
		blinkTimer += timer;
		animator.SetFloat("BlinkTimer", blinkTimer);
	}

	void SetRandomLookTimer()
	{
		// The blend is read before any running tween moves it. At blend 0, just after a tween
		// toward 1 starts, the next wait is 4–8 s; at blend 1 it is 5–16 s.
		float timer = (IsLookingForward() ? UnityEngine.Random.Range(lookUpTime.x, lookUpTime.y) : UnityEngine.Random.Range(lookForwardTime.x, lookForwardTime.y));
		SetLookTimer(timer);
	}

	void SetLookTimer(float timer)
	{
		lookTimer = timer;
	}

	void ChangeLookTimer(float timer)
	{
		lookTimer += timer;
	}

    bool IsLookingForward()
	{
		return lookBlend < 0.5f;
	}

	void SadAnim()
	{
		animator.SetBool("IsSad", true);
		SoundEffectManager.sem.PlaySound(loseSQ);
	}

	void StopBeingSadAnim()
	{
		animator.SetBool("IsSad", false);
	}

	void SetLookBlend()
	{
		animator.SetFloat("LookBlend", lookBlend);
	}

    [ContextMenu("Wave ^^")]
	void PlayWave()
	{
		PlayOneShot(0);
	}

    [ContextMenu("Cheer!!")]
    void PlayCheer()
	{
		PlayOneShot(1);
	}

    [ContextMenu("Throw bubble")]
    public void PlayLoadBubble()
    {
        loadBubbleWait = true;
        PlayOneShot(2, true);
    }

    void PlayOneShot(int index, bool addToQueue = false)
	{
		// A busy request is dropped unless addToQueue is set. Only PlayLoadBubble queues, so a
		// wave or cheer requested during another one-shot is lost.
		if (currentOneShotAnim != -1 || !OneShotIsInEmpty()) {
            if (addToQueue) {
                animationQueue.Enqueue(index);
            }
			return;
		}

        // Removes the request from the queue once it actually starts.
        if(animationQueue.Count > 0 && index == animationQueue.Peek()) {
            animationQueue.Dequeue();
        }

		SetCurrentOneShotAnim(index);

		frameWhenOneShotAnimDelayEnd = Time.frameCount + 2;
	}

	void OnCycleEnded(bool newCycleIsComingUp, int numberOfBubblesDamaged, int numberOfBubblesDropped)
	{
		// Half of the cycle ends that lead to another cycle trigger a wave or cheer.
		if (newCycleIsComingUp && UnityEngine.Random.value > 0.5f) {
			RunHappyAnimation();
		}
	}

	void OnGameWin()
	{
		RunHappyAnimation();
	}

    public void RunHappyAnimation()
    {
        if (UnityEngine.Random.value > 0.5f) {
            PlayWave();
        } else {
            PlayCheer();
        }
    }

    bool OneShotIsInEmpty()
	{
		return animator.GetCurrentAnimatorStateInfo(oneShotLayerIndex).IsName("Empty") && !animator.IsInTransition(oneShotLayerIndex);
	}

    /// <summary>
    /// Clears the wait flag that PlayLoadBubble sets.
    /// </summary>
    void OnBubbleReleased()
    {
        loadBubbleWait = false;
    }

    public void HappyAnimEvent()
    {
        SoundEffectManager.sem.PlaySound(chainReactionSQ);
    }
}
