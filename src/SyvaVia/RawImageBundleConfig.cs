/*
 * Loads the Texture named by texture into the RawImage when it is enabled with no texture
 * assigned. The image is hidden by a zero alpha until the load finishes, and then the color
 * captured in Awake is restored. Before loading, a non-default material gets the ShaderCache
 * shader that has the same name as its current one.
 */
using System.Collections;
using Nova;
using Nova.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaVia
{
    public class RawImageBundleConfig : IBaseBundleConfig
    {
		public string texture;
		public bool isPopView;
        private Color _originalColor;

        private RawImage _rawImage;
        private AssetRef _asset;
        private GameObject _go;
        private static Material _blurEdgeMat;

        public override void InitData()
        {
        }

        public void Awake()
        {
			_rawImage = GetComponent<RawImage>();
			// Captured once, so every load restores the color the RawImage had at Awake.
			_originalColor = _rawImage.color;
        }

        public void OnEnable()
        {
			// Skipped when a texture is already present, so enabling again after a load does not
			// request it again.
			if (_rawImage.texture == null)
			{
				if (_rawImage.defaultMaterial != _rawImage.material)
				{
					_rawImage.material.shader = ShaderCache.GetShader(_rawImage.material.shader.name);
				}

				if (!string.IsNullOrEmpty(texture))
				{
					StartCoroutine(ChangeHolderAsset());
				}
			}
		}

        public void OnDisable()
        {
        }
        
        public override IEnumerator ChangeHolderAsset()
        {
	        Debug.LogError("--------------------------texture : "+this.texture);
	        _rawImage.enabled = true;
            // Hides the image through alpha while it stays enabled, until OnAssetLoaded or the
            // empty-name branch restores the color.
            _rawImage.color = new Color(_rawImage.color.r, _rawImage.color.g, _rawImage.color.b, 0);
			while (_resMgr == null)
			{
				if (string.IsNullOrEmpty(texture))
				{
					_rawImage.color = new Color(_rawImage.color.r, _rawImage.color.g, _rawImage.color.b, 0);
				}
				yield return null;
			}

			if (!string.IsNullOrEmpty(texture))
			{
				// This name is never requested, so such an image keeps its zero alpha.
				if (texture != "basebar_bg_rawimage")
				{
					_resMgr.GetAssetAsync(texture, new AssetLoadListener(this, "OnAssetLoaded"));
				}
			}
			else
			{
				_rawImage.color = _originalColor;
			}
        }

        /// <summary>
        /// Destroys _go and releases _asset when they are set.
        /// </summary>
        public virtual void Release()
        {
            if (_go != null)
            {
                Destroy(_go);
                _go = null;
            }

            if (_asset != null)
            {
                _asset.Release(true);
            }
        }

        /// <summary>
        /// The error code isn't checked; an asset that isn't a Texture makes the cast throw.
        /// </summary>
        private void OnAssetLoaded(string name, AssetRef asset, int error)
        {
            _rawImage.texture = (Texture)asset.Asset;
            _rawImage.color = _originalColor;
        }
    }
}
