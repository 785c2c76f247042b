// Stand-in for MoreMountains Tools' MMCooldown: a countdown the owner drives by calling Update each
// frame. Start sets CurrentDurationLeft to ConsumptionDuration (state Consuming); it falls by
// Time.deltaTime to 0, where the cooldown is Idle and Ready again.
using System;
using UnityEngine;

namespace MoreMountains.Tools
{
    [Serializable]
    public class MMCooldown
    {
        public enum CooldownStates { Idle, Consuming }

        public bool Unlimited = false;
        public float ConsumptionDuration = 2f;
        public float CurrentDurationLeft;
        public CooldownStates CooldownState = CooldownStates.Idle;

        public virtual void Initialization()
        {
            CurrentDurationLeft = 0f;
            CooldownState = CooldownStates.Idle;
        }

        /// <summary>True when no countdown is running.</summary>
        public virtual bool Ready() => Unlimited || CooldownState == CooldownStates.Idle;

        public virtual void Start()
        {
            if (Unlimited) return;
            CurrentDurationLeft = ConsumptionDuration;
            CooldownState = ConsumptionDuration > 0 ? CooldownStates.Consuming : CooldownStates.Idle;
            if (CooldownState == CooldownStates.Idle) CurrentDurationLeft = 0f;
        }

        public virtual void Update()
        {
            if (CooldownState != CooldownStates.Consuming) return;
            CurrentDurationLeft -= Time.deltaTime;
            if (CurrentDurationLeft <= 0f)
            {
                CurrentDurationLeft = 0f;
                CooldownState = CooldownStates.Idle;
            }
        }
    }
}
