/*
 * Defers loading a Text component's font. InitData records the font name, or "fzcy_GBK" when there
 * is none, and clears the font. On enable, the text is hidden until the base _resMgr exists and
 * reports IsReady. Fonts are loaded by name and kept in a static dictionary shared by every
 * instance, so a name that is already cached is applied at once. The name "arial" in any letter
 * case is replaced by the fallback name before lookup.
 */
using System.Collections;
using System.Collections.Generic;
using Nova.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace SyvaVia
{
    public class TextBundleConfig : IBaseBundleConfig
    {
        public string text;
        public bool isPopView;
        private Color _originalColor;
        private Text _textT;
        /// <summary>
        /// 字体
        /// </summary>
        private static Dictionary<string, Font> _fontDic = new Dictionary<string, Font>();
        public override void InitData()
        {
            _textT = GetComponent<Text>();
            if (_textT != null)
            {
                if (_textT.font != null)
                {
                    text = _textT.font.name;
                }
                else
                {
                    text = "fzcy_GBK";
                }

                _textT.font = null;
            }
        }
        public void OnEnable()
        {
            _textT = GetComponent<Text>();
            _textT.enabled =  false;
            // The coroutine runs until its first yield, so a cached font can already be applied
            // before the color handling below.
            StartCoroutine(ChangeHolderAsset());
            if (_textT != null)
            {
                // Color.clear marks the color as not captured: the first enable records it, and
                // each later enable resets the text to it.
                if (_originalColor == Color.clear)
                {
                    _originalColor = _textT.color;
                }
                else
                {
                    _textT.color = _originalColor;
                }
            }
        }

        public void OnDisable()
        {
        }

        public override IEnumerator ChangeHolderAsset()
        {
            while (_resMgr == null)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    _textT.enabled = false;
                }

                yield return null;
            }

            while (!_resMgr.IsReady)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(text))
            {
                //利用PAA 更新字体，如果是arial字体强制修改
                if (text.ToLower() == "arial")
                {
                    text = "fzcy_GBK";
                }
                var fontName= text;
                // The cache fills only when a load completes, so instances enabled before then
                // each request the same font.
                if (!_fontDic.ContainsKey(fontName))
                {
                    _resMgr.GetAssetAsync(fontName, new AssetLoadListener(this, "OnAssetLoaded"));
                }
                else
                {
                    _textT.font = _fontDic[fontName];
                    _textT.enabled = true;
                }
            }
            else
            {
                _textT.enabled = true;
            }
        }

        private void OnAssetLoaded(string name, AssetRef asset, int error)
        {
            // An asset that isn't a Font caches null under that name, and later instances reuse
            // that entry instead of loading again.
            _fontDic[name] = asset.Asset as Font;
            _textT.font = _fontDic[name];
            _textT.enabled = true;
        }
    }
}
