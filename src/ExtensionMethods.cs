using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Small helpers used all over the game. The class is in the global namespace so the extensions
/// are found without a using directive; most can also be called as plain static methods.
/// </summary>
public static class ExtensionMethods {

    /// <summary>
    /// Wraps a message in an Exception, for Debug.LogException.
    /// </summary>
    public static Exception ToException(this string message) {
        return new Exception(message);
    }

    /// <summary>
    /// The date as YYMMDD, e.g. 17 May 2024 gives 240517, so a later day is always a larger number.
    /// </summary>
    public static int DateToInt(this DateTime date) {
        return (date.Year % 100) * 10000 + date.Month * 100 + date.Day;
    }

    #region Types

    public static bool IsSameOrSubclassOf<T>(this Type type) {
        return type != null && (type == typeof(T) || type.IsSubclassOf(typeof(T)));
    }

    /// <summary>
    /// Checks the object's own type; a null object gives false.
    /// </summary>
    public static bool IsSameOrSubclassOf<T>(this object obj) {
        return obj != null && obj.GetType().IsSameOrSubclassOf<T>();
    }

    /// <summary>
    /// Like Type.IsSubclassOf, false for T itself.
    /// </summary>
    public static bool IsSubclassOf<T>(this Type type) {
        return type.IsSubclassOf(typeof(T));
    }

    /// <summary>
    /// True when a bubble in the list is of the type or a subclass of it; empty entries are skipped.
    /// </summary>
    public static bool ContainsType(this List<BubbleGridObj> bubbles, Type type) {
        foreach (BubbleGridObj bubble in bubbles) {
            if (bubble != null && (bubble.GetType() == type || bubble.GetType().IsSubclassOf(type))) return true;
        }
        return false;
    }

    #endregion

    #region Collections

    public static T GetRandomItem<T>(this List<T> list) {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T LastItem<T>(this List<T> list) {
        return list[list.Count - 1];
    }

    public static T LastItem<T>(this T[] array) {
        return array[array.Length - 1];
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this List<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// For example [1, 2, 3]; a null list gives "null".
    /// </summary>
    public static string ContentToString<T>(this List<T> list) {
        if (list == null) return "null";
        return "[" + string.Join(", ", list) + "]";
    }

    #endregion

    #region Numbers

    /// <summary>
    /// Modulo that is never negative: -1 mod 3 is 2, where -1 % 3 is -1.
    /// </summary>
    public static int Mod(this int value, int divisor) {
        return ((value % divisor) + divisor) % divisor;
    }

    public static float Mod(this float value, float divisor) {
        return ((value % divisor) + divisor) % divisor;
    }

    public static bool IsEven(this int value) {
        return value % 2 == 0;
    }

    public static bool IsPositive(this float value) {
        return value > 0;
    }

    public static int ToInt(this bool value) {
        return value ? 1 : 0;
    }

    /// <summary>
    /// Maps value linearly from [from1, to1] onto [from2, to2], without clamping; e.g. 15.5 remapped
    /// from (5, 26) to (0.05, 0.02) gives 0.035.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2) {
        return from2 + (value - from1) * (to2 - from2) / (to1 - from1);
    }

    /// <summary>
    /// Maps t from 0..1 onto min..max; e.g. 0.5 with (0.5, 0.8) gives 0.65.
    /// </summary>
    public static float Remap01(this float t, float min, float max) {
        return min + t * (max - min);
    }

    /// <summary>
    /// Exponential ease in: 0 at 0, about 0.03 at 0.5 and 1 at 1.
    /// </summary>
    public static float EaseInExpo(this float t) {
        return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
    }

    #endregion

    #region Unity

    public static Vector2 ToVector2(this Vector3 vector) {
        return new Vector2(vector.x, vector.y);
    }

    public static void SetPositionY(this Transform transform, float y) {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetPositionZ(this Transform transform, float z) {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public static void SetLocalPositionX(this Transform transform, float x) {
        Vector3 localPosition = transform.localPosition;
        localPosition.x = x;
        transform.localPosition = localPosition;
    }

    public static void SetLocalScaleX(this Transform transform, float x) {
        Vector3 localScale = transform.localScale;
        localScale.x = x;
        transform.localScale = localScale;
    }

    public static Color SetAlpha(this Color color, float alpha) {
        color.a = alpha;
        return color;
    }

    /// <summary>
    /// Sets the text and fits the font size to it once, between fontSizeMin and fontSizeMax: auto
    /// sizing is on for one mesh update, then off again with the fitted size kept, so the size is
    /// not recalculated every frame.
    /// </summary>
    public static void SetTextAndAutoSize(this TMP_Text textComponent, string text) {
        textComponent.enableAutoSizing = true;
        textComponent.text = text;
        textComponent.ForceMeshUpdate();
        float fittedSize = textComponent.fontSize;
        textComponent.enableAutoSizing = false;
        textComponent.fontSize = fittedSize;
    }

    #endregion
}
