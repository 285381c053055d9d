/*
 * Animates one background sprite through its first child with DOTween. `ApplySettings` kills the
 * previous tweens and builds a movement sequence and a scale sequence from the chosen enums, with
 * random amplitudes. It then gives each sequence a random start point and speed, so many sprites
 * never move in sync. All of these tweens share `tweenId`, as does the tween from `MoveToTheSide`,
 * which lets `StopLoopingAnimAndResetScale` kill them as one group. `GetSprites` fills `sprites`
 * with the normal sprite and three blurred variants, and `UpdateBlur` selects among them by index.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This script is one sprite within a BG that's animated or transformed in some way.
/// </summary>
public class BGSprite : MonoBehaviour {
	public BGAnimMove moveAnim;
	public BGAnimScale scaleAnim;
	public SpriteRenderer spriteRend;
	public Sprite[] sprites;

	Transform childTransform;
	/// <summary>
	/// A single id tags every tween of this sprite, so `DOTween.Kill(tweenId)` stops all of them
	/// together.
	/// </summary>
	string tweenId = "BGAnim0";
	Vector3 startScale = Vector3.one;

	void UpdateReferencesIfNeeded() {
		// The child is looked up lazily. `MoveToTheSide` reads `childTransform` without calling
		// this method, so it relies on an earlier `ApplySettings`.
		if (!childTransform) {
			childTransform = transform.GetChild(0);
		}
	}

	public void ApplySettings(BGAnimMove move, BGAnimScale scale, bool lookLeft, float moveTimeScale = 1, float scaleTimeScale = 1) {
		UpdateReferencesIfNeeded();

		childTransform.GetComponent<SpriteRenderer>().flipX = lookLeft;
		// Kills the old tweens under the old id before a new id is assigned. Killing after the
		// reassignment would leave the old tweens running.
		StopLoopingAnimAndResetScale();
		moveAnim = move;
		scaleAnim = scale;

		Sequence moveSeq = DOTween.Sequence();
		Sequence moveSeq2 = null;
		Sequence scaleSeq = DOTween.Sequence();
		// A fresh id is built from the time since the level loaded.
		tweenId = "BGAnim" + Time.timeSinceLevelLoad;
		moveSeq.SetId(tweenId);
		scaleSeq.SetId(tweenId);

		if (moveAnim == BGAnimMove.BopUpAndDown) {
			float moveAmount = Random.Range(0.2f, 2.5f);
			// The sprite rises over 7 s and returns over 7 s, looping forever as a 14 s cycle
			// before the time scale is applied.
			moveSeq.Append(childTransform.DOLocalMoveY(moveAmount, 7).SetEase(Ease.InOutCubic)).Append(childTransform.DOLocalMoveY(0, 7).SetEase(Ease.InOutCubic)).SetLoops(-1);
		} else if (moveAnim == BGAnimMove.BobLeftAndRight) {
			float moveAmount = Random.Range(0.2f, 3.5f);
			moveSeq.Append(childTransform.DOLocalMoveX(moveAmount, 7).SetEase(Ease.InOutCubic)).Append(childTransform.DOLocalMoveX(0, 7).SetEase(Ease.InOutCubic)).SetLoops(-1);
		} else if (moveAnim == BGAnimMove.FlyInADirectionAndRepeat) {
			// The parent is recentered on x so the child's flight spans -150 to 150.
			transform.SetLocalPositionX(0);
			float startPos = lookLeft ? 150 : -150;
			float endPos = lookLeft ? -150 : 150;
			childTransform.SetLocalPositionX(startPos);
			// The sprite crosses to the opposite side over 125 s, and the loop restarts it from
			// its start side.
			moveSeq.Append(childTransform.DOLocalMove(new Vector2(endPos, 0), 125).SetEase(Ease.Linear)).SetLoops(-1);
		} else if (moveAnim == BGAnimMove.FlyAndSine) {
			transform.SetLocalPositionX(0);
			float startPos = lookLeft ? 150 : -150;
			float endPos = lookLeft ? -150 : 150;
			childTransform.SetLocalPositionX(startPos);
			moveSeq.Append(childTransform.DOLocalMove(new Vector2(endPos, 0), 125).SetEase(Ease.Linear)).SetLoops(-1);

			float moveAmount = Random.Range(0.5f, 3.5f);
			moveSeq2 = DOTween.Sequence();
			// This second sequence runs alongside the first and adds a vertical bob to the flight.
			moveSeq2.Append(childTransform.DOLocalMoveY(moveAmount, 7).SetEase(Ease.InOutCubic)).Append(childTransform.DOLocalMoveY(0, 7).SetEase(Ease.InOutCubic)).SetLoops(-1);
		} else if (moveAnim == BGAnimMove.BobInEveryDirection) {
			float moveAmount = Random.Range(0.2f, 2.5f);
			moveSeq.Append(childTransform.DOLocalMoveY(moveAmount, 7).SetEase(Ease.InOutCubic)).Append(childTransform.DOLocalMoveY(0, 7).SetEase(Ease.InOutCubic)).SetLoops(-1);
			moveAmount = Random.Range(0.2f, 3.5f);
			moveSeq2 = DOTween.Sequence();
			moveSeq2.Append(childTransform.DOLocalMoveX(moveAmount, 7).SetEase(Ease.InOutCubic)).Append(childTransform.DOLocalMoveX(0, 7).SetEase(Ease.InOutCubic)).SetLoops(-1);
		}

		// A move value that matches no branch leaves `moveSeq` empty.
		if (scaleAnim == BGAnimScale.None) {
			childTransform.localScale = Vector2.one;
		} else if (scaleAnim == BGAnimScale.Cloudlike) {
			childTransform.localScale = new Vector2(1.045f, 0.955f);
			// The yoyo swaps 1.045×0.955 and 0.955×1.045 every 3 s.
			scaleSeq.Append(childTransform.DOScale(new Vector2(0.955f, 1.045f), 3).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
		} else if (scaleAnim == BGAnimScale.Subtle) {
			Vector2 size = childTransform.GetComponent<SpriteRenderer>().bounds.size;
			float largestSide = Mathf.Max(size.x, size.y);
			// Larger sprites wobble less: a largest side of 5 gives 0.05 (scale 0.95 to 1.05), and
			// 26 gives 0.02.
			float scaleAmount = largestSide.Remap(5, 26, 0.05f, 0.02f);
			float smallScale = 1 - scaleAmount;
			float largeScale = 1 + scaleAmount;
			childTransform.localScale = new Vector2(smallScale, largeScale);
			scaleSeq.Append(childTransform.DOScale(new Vector2(largeScale, smallScale), 3).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Yoyo);
		}

		moveSeq.fullPosition = Random.Range(0, moveSeq.Duration(false));
		scaleSeq.fullPosition = Random.Range(0, scaleSeq.Duration(false));

		// The speed factor is 0.15 to 0.6 times the caller's scale. For example, 0.3 stretches the
		// 14 s bob to about 46.7 s.
		moveSeq.timeScale = Random.Range(0.15f, 0.6f) * moveTimeScale;
		scaleSeq.timeScale = Random.Range(0.15f, 0.6f) * scaleTimeScale;

		moveSeq.Play();
		scaleSeq.Play();
		if (moveSeq2 != null) {
			moveSeq2.SetId(tweenId);
			// The start point is taken from moveSeq's duration; the speed, like moveSeq's, uses
			// moveTimeScale.
			moveSeq2.fullPosition = Random.Range(0, moveSeq.Duration(false));
			moveSeq2.timeScale = Random.Range(0.15f, 0.6f) * moveTimeScale;
			moveSeq2.Play();
		}
	}

	// Moves the sprite out to the side it is already on
	public void MoveToTheSide() {
		// The direction is chosen by comparing the child with this object's parent. The sprite
		// moves 50 units over 5 s, and the tween shares the id so a later kill stops it too.
		float side = childTransform.position.x > transform.parent.position.x ? 1 : -1;
		childTransform.DOLocalMoveX(50 * side, 5).SetEase(Ease.InSine).SetId(tweenId);
	}

	//Update sprites to match blur level in graphics settings
	public void UpdateBlur(int blurLevel){
		// Index 0 is the unblurred sprite, and indices 1 to 3 are the _blur_5, _blur_20 and
		// _blur_50 variants, in the order `GetSprites` stores them.
		spriteRend.sprite = sprites[blurLevel];
	}

	public void GetSprites() {
		Sprite normal = GetComponent<BGSprite>().spriteRend.sprite;
		Sprite[] tempSprites = new Sprite[]{
			normal, 
			Resources.Load<Sprite>(normal.name + "_blur_5"),
			Resources.Load<Sprite>(normal.name + "_blur_20"),
			Resources.Load<Sprite>(normal.name + "_blur_50")
		};

		// If the above doesn't find them, look them up in the cloud sprite sheets
		if (tempSprites[1] == null) {
			// The sheet search runs only when the _blur_5 lookup failed, and in that case it looks
			// for all three variants.
			Sprite[] sheetSprites = Resources.LoadAll<Sprite>("clouds_blur_5");
			string targetSpriteName = normal.name + "_blur_5";
			for(int i = 0; i < sheetSprites.Length; i++) {
				if (sheetSprites[i].name == targetSpriteName) {
					tempSprites[1] = sheetSprites[i];
					break;
				}
			}

			sheetSprites = Resources.LoadAll<Sprite>("clouds_blur_20");
			targetSpriteName = normal.name + "_blur_20";
			for(int i = 0; i < sheetSprites.Length; i++) {
				if (sheetSprites[i].name == targetSpriteName) {
					tempSprites[2] = sheetSprites[i];
					break;
				}
			}

			sheetSprites = Resources.LoadAll<Sprite>("clouds_blur_50");
			targetSpriteName = normal.name + "_blur_50";
			for(int i = 0; i < sheetSprites.Length; i++) {
				if (sheetSprites[i].name == targetSpriteName) {
					tempSprites[3] = sheetSprites[i];
					break;
				}
			}
		}

		GetComponent<BGSprite>().sprites = tempSprites;
	}

	public void StopLoopingAnimAndResetScale() {
		DOTween.Kill(tweenId);
		// This resets this object's own scale to `startScale`, while the scale tweens act on the
		// child.
		transform.localScale = startScale;
	}
}
