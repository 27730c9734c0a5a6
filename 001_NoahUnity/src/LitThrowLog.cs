/*
 * Writes the given message to Unity's console at warning level.
 */
using UnityEngine;


public class LitThrowLog {
  public static void Log(string str) {
    Debug.LogWarning(str);
  }
}
