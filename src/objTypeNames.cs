/*
 * Declares a serializable enum of eleven values, from Food (0) to Trash (10).
 */
using System;
using UnityEngine;

[System.Serializable]
public enum objTypeNames
{
    Food,
    Kitchen,
    Appliance,
    Furniture,
    Electronics,
    Bedding,
    Games,
    Toy,
    Office,
    Toiletry,
    Trash
}
