/*
 * Base for pawn controllers, with a shared input lock: input stays disabled while any id remains
 * in the static list.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PlayerController : MonoBehaviour {

    public static bool inputEnabled = true;
    static List<string> inputDisabledIds = new List<string>();

    protected bool isActivePawn = false;

    public virtual void RegisterGestures() {
        isActivePawn = true;
    }

    public virtual void UnregisterGestures() {
        isActivePawn = false;
    }

    public static void DisableInput(string id) {
        // Each call adds an entry, so an id disabled twice needs two EnableInput calls; Remove
        // drops one matching entry.
        inputDisabledIds.Add(id);
        inputEnabled = false;
    }

    public static void EnableInput(string id) {
        inputDisabledIds.Remove(id);

        if (inputDisabledIds.Count == 0) {
            inputEnabled = true;
        }
    }

    public static void LogInputDisabledIds() {
        var debugString = "Disabled input id's: " + inputDisabledIds.Count;

        for (int i = 0; i < inputDisabledIds.Count; i++) {
            debugString += "\n" + inputDisabledIds[i];
        }

        Debug.Log(debugString);
    }
}
