/*
 * Serializable data holder with an integer goal and a float volume.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CatOpsInfo
{
    public int goal;
    public float volume;
}
