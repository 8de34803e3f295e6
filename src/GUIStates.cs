/*
 * Declares a serializable enum of two values, MAIN (0) and OPTIONS (1).
 */
using System;
using UnityEngine;

[System.Serializable]
public enum GUIStates
{
    MAIN,
    OPTIONS
}
