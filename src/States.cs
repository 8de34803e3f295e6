/*
 * Declares a serializable enum of six values, STANDING (0) to SPRINTING (5), in declared order.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum States
{
    STANDING,
    WALKING,
    JUMPING,
    CROUCHING,
    CROUCHWALKING,
    SPRINTING
}
