using UnityEngine;
using System;

namespace MoreMountains.Tools
{
    /// <summary>
    /// A class used to store transitions : a decision, a state to go if the decision is true, a state to go if the decision is false. 
    /// </summary>
    [Serializable]
    public class AITransition
    {
        public AIDecision Decision;
        /// <summary>
        /// The target states are stored as name strings.
        /// </summary>
        public string TrueState;
        public string FalseState;
    }
}
