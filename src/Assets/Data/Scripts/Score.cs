/*
 * Holds one score value with the time it was recorded.
 */
using System;

[Serializable]
public class Score {
  public int value;
  public DateTime timestamp;

  public Score(int value, DateTime timestamp) {
    this.value = value;
    this.timestamp = timestamp;
  }
}
