/*
 * A ScriptableObject asset that stores one piece of text in five languages and returns the variant
 * matching TextLogic's current language. Without a TextLogic instance it returns the English text.
 * The fields default to empty strings, so a missing translation yields an empty string rather than
 * null.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(fileName = "TextTranslation", menuName = "Texts/Translation", order = 1)]
    public class TextTranslation : ScriptableObject
    {
        [TextArea]
        public string en = string.Empty;
        [TextArea]
        public string es = string.Empty;
        [TextArea]
        public string ch = string.Empty;
        [TextArea]
        public string ja = string.Empty;
        [TextArea]
        public string ru = string.Empty;

        public string GetText()
        {
            if (TextLogic.instance == null) return en;
            if (TextLogic.instance.currentLanguage == TextLanguage.EN) return en;
            if (TextLogic.instance.currentLanguage == TextLanguage.ES) return es;
            if (TextLogic.instance.currentLanguage == TextLanguage.CH) return ch;
            if (TextLogic.instance.currentLanguage == TextLanguage.JA) return ja;
            if (TextLogic.instance.currentLanguage == TextLanguage.RU) return ru;

            // Reached for any TextLanguage value not matched above, so English is the default.
            return en;
        }
    }
}
