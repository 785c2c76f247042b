using System.Collections;
using Nova.Resource;
using UnityEngine;

namespace SyvaVia
{
    /// <summary>
    /// A component whose asset comes from a bundle at runtime. InitData records the asset's name at
    /// edit time; ChangeHolderAsset waits for _resMgr, which is set once ResMgr is ready, then
    /// loads the asset.
    /// </summary>
    public abstract class IBaseBundleConfig : MonoBehaviour
    {
        protected ResMgr _resMgr;

        public abstract void InitData();

        public abstract IEnumerator ChangeHolderAsset();

        private void Update()
        {
            if (_resMgr == null && ResMgr.Get().IsReady)
            {
                _resMgr = ResMgr.Get();
            }
        }
    }
}
