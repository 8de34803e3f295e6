/*
 * Serializable settings with a 120-second timer and a 100,000 target score by default.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TimeAttackInfo
{
    public float gameTimer;
    public int targetScore;

    public TimeAttackInfo()
    {
        // 120 seconds is two minutes.
        gameTimer = 120f;
        targetScore = 100000;
    }
}
