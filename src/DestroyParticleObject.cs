/*
 * Destroys its GameObject once the attached ParticleSystem is no longer alive, so spawned one-shot
 * effects clean themselves up.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DestroyParticleObject : MonoBehaviour
{
    private ParticleSystem ps;

    public virtual void Start()
    {
        ps = (ParticleSystem)GetComponent(typeof(ParticleSystem));
    }

    public virtual void Update()
    {
        if (ps && !ps.IsAlive()) Destroy(gameObject);
    }
}
