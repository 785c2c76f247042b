/*
 * Defers loading an Image's sprite. When the Image has a sprite, InitData records its name and
 * fill settings and then clears it. OnEnable hides the image and waits for the base _resMgr, then
 * requests the sprite by imageName from an atlas of type BFImageType. OnAssetLoaded puts back the
 * saved enabled state, color, image type and fill settings. With no imageName, the enabled state
 * and color are restored right away.
 */
using System.Collections;
using Nova.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaVia
{
    public class ImageBundleConfig : IBaseBundleConfig
    {
        /// <summary>
        /// Static, so every instance requests its atlas under the same type.
        /// </summary>
        public static string BFImageType = "style_1";
        
        public bool isPopView;
        public string imageName;
        public Image.FillMethod fillMethod;
        public Image.Type imageType;
        public int fillOrigin;
        public float fillAmout;
        
        private Image _image;
        private bool oldImageEnableState;

        /// <summary>
        /// Color.clear marks the color as not yet captured; an image whose real color is fully
        /// transparent black is re-read on every enable.
        /// </summary>
        private Color _originalColor = Color.clear;
        /// <summary>
        /// When no sprite is assigned, nothing is recorded and the serialized values stay as they
        /// are.
        /// </summary>
        public override void InitData()
        {
            _image = GetComponent<Image>();
            if (_image.sprite != null)
            {
                imageName = _image.sprite.name;
                fillMethod = _image.fillMethod;
                imageType = _image.type;
                fillOrigin = _image.fillOrigin;
                fillAmout = _image.fillAmount;
                _image.sprite = null;
            }
        }
        public void OnEnable()
        {
            _image = GetComponent<Image>();
            //这种动画，图片只修改透明度，会导致图片直接展示最终效果而后透出， 这个要去除
            oldImageEnableState = _image.enabled;
            _image.enabled =  false;
            if (_image != null && _originalColor == Color.clear)
            {
                _originalColor = _image.color;
            }

            StartCoroutine(ChangeHolderAsset());
        }
        
        public override IEnumerator ChangeHolderAsset()
        {
            // Alpha is zeroed so the image stays invisible until OnAssetLoaded or the no-name
            // branch restores the captured color.
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0);
            while (_resMgr == null)
            {
                if (!string.IsNullOrEmpty(imageName))
                {
                    _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0);
                }

                yield return null;
            }
            if (!string.IsNullOrEmpty(imageName))
            {
                StartCoroutine(_resMgr.GetAtlasAsync(imageName, BFImageType, new AtlasLoadListener(this, "OnAssetLoaded", null)));
            }
            else
            {
                _image.enabled = oldImageEnableState;
                _image.color = _originalColor;
            }
        }
        
        /// <summary>
        /// The error code isn't checked; an asset that isn't a Sprite gives a null sprite through
        /// the as-cast.
        /// </summary>
        private void OnAssetLoaded(string name, Object spriteAsset, int error)
        {
            _image.enabled = oldImageEnableState;
            //这部分跟着之前txt里面的结构，需要强制改色
            _image.color = _originalColor;
            _image.sprite = spriteAsset as Sprite;
            _image.type = imageType;
            _image.fillMethod = fillMethod;
            _image.fillOrigin = fillOrigin;
            _image.fillAmount = fillAmout;
        }
    }
    
}
