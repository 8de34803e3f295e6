using System;
using UnityEngine;

[System.Serializable]
public class TimeAttackInfo
{
    public float gameTimer;
    public int targetScore;

    public TimeAttackInfo()
    {
        // 120 seconds is two minutes. The menu text promises a different score than this default.
        gameTimer = 120f;
        targetScore = 10000;
    }
}
