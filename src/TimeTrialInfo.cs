/*
 * Serializable settings with a 150,000 target score; gameTimer keeps its default of zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TimeTrialInfo
{
    public float gameTimer;
    public int targetScore;

    public TimeTrialInfo()
    {
        targetScore = 150000;
    }
}
