using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lordarex
{
	public static class Utils
	{
		public const string gameTitle = "Bubble Pop";

		/// <summary>
		/// The colour bubbles a level draws from when it names none.
		/// </summary>
		public static readonly List<Type> defaultBubbleTypes = new List<Type> { typeof(RedBubble), typeof(YellowBubble), typeof(BlueBubble), typeof(PinkBubble) };

		/// <summary>
		/// Every powerup, in the order they are unlocked.
		/// </summary>
		public static readonly List<Type> allPowerupTypes = new List<Type> { typeof(TornadoBubble), typeof(SunBubble), typeof(SnowBubble), typeof(ThunderBubble) };

		static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The first amount powerups of allPowerupTypes, as if that many were unlocked (a debug
		/// override).
		/// </summary>
		public static List<Type> GetPowerups(int amount)
		{
			return allPowerupTypes.GetRange(0, Mathf.Clamp(amount, 0, allPowerupTypes.Count));
		}

		public static IEnumerator ExecuteAfterDelay(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

		/// <summary>
		/// Calls the action once a frame until the duration has passed, starting this frame.
		/// </summary>
		public static IEnumerator ExecuteEveryFrameForDuration(float seconds, Action action)
		{
			float endTime = Time.time + seconds;
			while (Time.time < endTime)
			{
				action();
				yield return null;
			}
		}

		public static Vector2 GetRandomUnitVector2()
		{
			float angle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
			return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}

		/// <summary>
		/// The angle in degrees from the x axis of the direction from a to b, between -180 and 180.
		/// </summary>
		public static float GetAngleBetweenTwoPoints(Vector2 a, Vector2 b)
		{
			return Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// 1 or -1 with equal chance.
		/// </summary>
		public static int GetRandomPosOrNeg()
		{
			return UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
		}

		/// <summary>
		/// Seconds since 1 January 1970 UTC.
		/// </summary>
		public static int GetUnixTimestamp()
		{
			return (int)(DateTime.UtcNow - unixEpoch).TotalSeconds;
		}

		/// <summary>
		/// Minutes and seconds, e.g. 75 gives "01:15"; below zero counts as zero.
		/// </summary>
		public static string GetTimerFormatted(int seconds)
		{
			seconds = Mathf.Max(0, seconds);
			return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		}

		/// <summary>
		/// Moves current toward target by the same share each second whatever the frame rate: with
		/// smoothing 4 about 98% of the way is covered in one second.
		/// </summary>
		public static float Damp(float current, float target, float smoothing, float deltaTime)
		{
			return Mathf.Lerp(current, target, 1 - Mathf.Exp(-smoothing * deltaTime));
		}

		public static bool BuildIsForIOS()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
}

// Named by a using directive in GameMode.cs; nothing in it is used.
namespace Lordarex.Debugging
{
}
