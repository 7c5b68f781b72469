/*
 * Swaps the font of a Text or TextMesh on the same object to the one listed for the current user
 * language, and can also apply a per-language font size and line spacing. UpdateFont runs on every
 * enable and can be called again after the language changes. Fonts are loaded from Resources under
 * Fonts/ and kept in a static dictionary shared by all instances, so once a font name has loaded
 * successfully it is not loaded again. The size and spacing the text had before its first override
 * are captured as defaults and reused for languages that have no entry of their own.
 */
using Dramevio.Core;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.Common.Localization;
using System;
using System.Collections.Generic;

namespace Dramevio.PreSchool
{
    /// <summary>
    /// One instance per object, since it drives the single Text or TextMesh found there.
    /// </summary>
    [DisallowMultipleComponent]
    public class FontLocalizedVariants : MonoBehaviour
    {
        /// <summary>
        /// Pairs a language with the name of a font asset under Resources/Fonts.
        /// </summary>
        private class FontVariant
        {
            public LanguageCode LanguageCode;
            public string FontName;

            public FontVariant(LanguageCode languageCode, string fontName)
            {
                this.LanguageCode = languageCode;
                this.FontName = fontName;
            }
        }

        /// <summary>
        /// Array.Find takes the first matching entry, so ja_JP resolves to
        /// hiragino-kaku-gothic-std-w8 and the later ja_JP entries are never reached; every other
        /// listed language gets mini.
        /// </summary>
        private static readonly FontVariant[] overrideFonts = new FontVariant[]
        {
            new FontVariant(LanguageCode.ja_JP, "hiragino-kaku-gothic-std-w8"),
            new FontVariant(LanguageCode.zh_CN, "mini"),
            new FontVariant(LanguageCode.zh_TW, "mini"),
            new FontVariant(LanguageCode.en_US, "mini"),
            new FontVariant(LanguageCode.de_DE, "mini"),
            new FontVariant(LanguageCode.id_ID, "mini"),
            new FontVariant(LanguageCode.ko_KR, "mini"),
            new FontVariant(LanguageCode.th_TH, "mini"),
            new FontVariant(LanguageCode.vi_VN, "mini"),
            new FontVariant(LanguageCode.es_MX, "mini"),
            new FontVariant(LanguageCode.ms_MY, "mini"),
            new FontVariant(LanguageCode.ru_RU, "mini"),
            new FontVariant(LanguageCode.ar_SA, "mini"),
            new FontVariant(LanguageCode.ja_JP, "mini"),
            new FontVariant(LanguageCode.ja_JP, "mini")
        };

        /// <summary>
        /// Shared cache keyed by font name and created on first need. Fonts that fail to load are
        /// not stored, so the load is tried again on the next call.
        /// </summary>
        private static Dictionary<string, Font> loadedFonts;

        [SerializeField]
        private FontOverrideParams[] _fontParamsOverrideByLanguages;
        /// <summary>
        /// Holds the size and spacing the text had before any override and is captured once;
        /// LanguageCode None marks that it is not tied to a language.
        /// </summary>
        private FontOverrideParams _defaultFontParams;
        private Text _uiTextComponent;
        private TextMesh _textMeshComponent;

        private void Awake()
        {
            _uiTextComponent = GetComponent<Text>();
            _textMeshComponent = GetComponent<TextMesh>();
        }

        private void OnEnable()
        {
            UpdateFont();
        }

        public void UpdateFont()
        {
            // A language missing from overrideFonts logs an error but still reaches the size and
            // spacing step below.
            FontVariant fontVariant = Array.Find(overrideFonts, item => item.LanguageCode == AppSettings.Instance.UserSettings.Language);
            if (fontVariant != null)
            {
                bool wasChanged = false;
                // The Text component wins when both components exist; the TextMesh check runs only
                // when there is no Text.
                if (_uiTextComponent != null)
                {
                    if (_uiTextComponent.font.name != fontVariant.FontName)
                    {
                        wasChanged = true;
                    }
                }
                else if (_textMeshComponent != null)
                {
                    if (_textMeshComponent.font.name != fontVariant.FontName)
                    {
                        wasChanged = true;
                    }
                }
                // Nothing is loaded or assigned when the font name already matches.
                if (wasChanged)
                {
                    if (loadedFonts == null)
                    {
                        loadedFonts = new Dictionary<string, Font>();
                    }

                    Font font = null;
                    if (loadedFonts.ContainsKey(fontVariant.FontName))
                    {
                        font = loadedFonts[fontVariant.FontName];
                    }
                    else
                    {
                        font = Resources.Load<Font>("Fonts/" + fontVariant.FontName);
                        if (font != null)
                        {
                            loadedFonts.Add(fontVariant.FontName, font);
                        }
                    }

                    if (font != null)
                    {
                        if (_uiTextComponent != null)
                        {
                            _uiTextComponent.font = font;
                        }
                        // A TextMesh also gets its renderer's material switched to the font's
                        // material, since the TextMesh draws through that renderer.
                        if (_textMeshComponent != null)
                        {
                            _textMeshComponent.font = font;
                            _textMeshComponent.GetComponent<MeshRenderer>().sharedMaterial = font.material;
                        }
                    }
                    else
                    {
                        Debug.LogError("Font " + fontVariant.FontName + " not found");
                    }
                }
            }
            else
            {
                Debug.LogError("Font variant not found for language " + AppSettings.Instance.UserSettings.Language);
            }

            // Size and spacing are handled only when the inspector list has entries.
            if (_fontParamsOverrideByLanguages != null && _fontParamsOverrideByLanguages.Length > 0)
            {
                FontOverrideParams fontParams = Array.Find(_fontParamsOverrideByLanguages, item => item.LanguageCode == AppSettings.Instance.UserSettings.Language);
                // A language without its own entry falls back to the captured defaults; on the
                // first call, before any defaults exist, such a language changes nothing.
                if (fontParams == null && _defaultFontParams != null)
                {
                    fontParams = _defaultFontParams;
                }
                if (fontParams != null)
                {
                    if (_uiTextComponent != null)
                    {
                        // Defaults are read from the component just before the first override is
                        // written, so they hold the values the component had until then.
                        if (_defaultFontParams == null)
                        {
                            _defaultFontParams = new FontOverrideParams()
                            {
                                FontSize = _uiTextComponent.fontSize,
                                LanguageCode = LanguageCode.None,
                                LineSpacing = _uiTextComponent.lineSpacing
                            };
                        }

                        _uiTextComponent.fontSize = fontParams.FontSize;
                        _uiTextComponent.lineSpacing = fontParams.LineSpacing;
                    }
                    else if (_textMeshComponent != null)
                    {
                        if (_defaultFontParams == null)
                        {
                            _defaultFontParams = new FontOverrideParams()
                            {
                                FontSize = _textMeshComponent.fontSize,
                                LanguageCode = LanguageCode.None,
                                LineSpacing = _textMeshComponent.lineSpacing
                            };
                        }
                        _textMeshComponent.fontSize = fontParams.FontSize;
                        _textMeshComponent.lineSpacing = fontParams.LineSpacing;
                    }
                }
            }
        }

        [Serializable]
        public class FontOverrideParams
        {
            /// <summary>
            /// Compared with the current user language to pick this entry.
            /// </summary>
            public LanguageCode LanguageCode;
            public int FontSize;
            public float LineSpacing;
        }
    }
}
