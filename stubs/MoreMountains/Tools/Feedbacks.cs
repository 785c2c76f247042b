// Stand-in for the MoreMountains Feedbacks plug-in (MoreMountains.Feedbacks): MMFeedbacks plays
// nothing. Also the namespaces src/ only imports (MoreMountains.FeedbacksForThirdParty,
// MoreMountains.CorgiEngine), from which nothing is used.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        public virtual void Initialization() { }
        public virtual void PlayFeedbacks() { }
        public virtual void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1f) { }
        public virtual void StopFeedbacks() { }
    }
}

namespace MoreMountains.FeedbacksForThirdParty { }

namespace MoreMountains.CorgiEngine { }
