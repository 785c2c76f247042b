/*
 * Reveals a stealthed character. Entering the state clears the brain's IsStealth flag, re-enables
 * the "Model" child's sprite renderer and activates its "AdventurerShadow" object. Initialization
 * needs both children to exist, or the chained lookup dereferences null.
 */
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class AIActionShowUpFromStealth2D : MoreMountains.Tools.AIAction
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
        protected virtual void ShowUp()
        {
            _brain.IsStealth = false;
            image.enabled = true;
            shadow.SetActive(true);
        }
        public override void OnEnterState()
        {
            base.OnEnterState();
            ShowUp();

        }

    }

}
