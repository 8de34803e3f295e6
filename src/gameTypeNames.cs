/*
 * Declares a serializable enum of four values: TimeAttack (0), FreeMode (1), CatOps (2) and
 * TimeTrial (3).
 */
using System;
using UnityEngine;

[System.Serializable]
public enum gameTypeNames
{
    TimeAttack,
    FreeMode,
    CatOps,
    TimeTrial
}
