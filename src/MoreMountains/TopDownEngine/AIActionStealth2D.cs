/*
 * Hides a character. Entering the state sets the brain's IsStealth flag, disables the "Model"
 * child's sprite renderer and deactivates its "AdventurerShadow" object. PerformAction does
 * nothing, so the character stays hidden until something reverses these settings.
 */
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class AIActionStealth2D : MoreMountains.Tools.AIAction
    {

        protected SpriteRenderer image;
        protected GameObject shadow;


        protected override void Initialization()
        {
            image = transform.Find("Model").GetComponent<SpriteRenderer>();
            shadow = image.transform.Find("AdventurerShadow").gameObject;
        }

        public override void PerformAction()
        {
            
        }
        protected virtual void Stealth()
        {
            _brain.IsStealth = true;
            image.enabled = false;
            shadow.SetActive(false);
        }
        public override void OnEnterState()
        {
            base.OnEnterState();
            Stealth();

        }

    }

}
