using System.IO;
using TMProOld;
using UnityEngine;

namespace HK_Alvevan
{
    /// <summary>
    /// The Arabic fonts, loaded once from the AssetBundle "fonts" in the plugin's data folder; each
    /// asset is named as its field.
    /// </summary>
    class FontReplacer
    {
        static readonly AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Plugin.ModFolder, "fonts"));
        public static Font TextFont = bundle.LoadAsset<Font>(nameof(TextFont));
        public static TMP_FontAsset customFont1 = bundle.LoadAsset<TMP_FontAsset>(nameof(customFont1));
        public static TMP_FontAsset customFont2 = bundle.LoadAsset<TMP_FontAsset>(nameof(customFont2));

        public static string GetFullPath(Transform transform)
        {
            return RTLPatches.GetGameObjectPath(transform.gameObject);
        }

        /// <summary>
        /// Draws the shadow clone only where the text's material draws an underlay.
        /// </summary>
        public static void ApplyUnderlayIfNeeded(TMP_Text text)
        {
            float alpha = text.fontMaterial.GetColor("_UnderlayColor").a;
            if (alpha > 0)
                TMPUnderlayManager.ApplyUnderlay(text, alpha);
        }
    }
}
