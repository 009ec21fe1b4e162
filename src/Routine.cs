/*
 * Coroutines that watch one text component frame by frame. TMPTextChanges and TextChanges
 * reprocess text that has changed, and WaitAndApply waits one frame and then adds the underlay and
 * swaps two named fonts. Per-component state lives in static dictionaries keyed by the component,
 * and an entry is removed once its component is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace HK_Alvevan
{
    class Routine
    {
        /// <summary>
        /// For each component, the texts already seen or produced, so its own output is not
        /// processed again.
        /// </summary>
        private static Dictionary<TMProOld.TMP_Text, HashSet<string>> processedTexts = new Dictionary<TMProOld.TMP_Text, HashSet<string>>();
        private static Dictionary<UnityEngine.UI.Text, string> lastText = new Dictionary<UnityEngine.UI.Text, string>();
        public static IEnumerator TMPTextChanges(TMProOld.TMP_Text tmp, string oldText)
        {
            if (!processedTexts.ContainsKey(tmp))
            {
                processedTexts[tmp] = new HashSet<string>();
            }

            while (true)
            {
                yield return null;

                // Unity's null check also covers destroyed objects; the loop ends, and the
                // component's entry is dropped, once it is gone.
                if (tmp == null || tmp.IsDestroyed())
                {
                    processedTexts.Remove(tmp);
                    yield break;
                }
                string currentText = tmp.text;

                // For example, if Process turns "x" into "y", then "y" is stored and skipped on
                // later frames. "x" is not stored, so if "x" is set again it is processed again.
                if (!processedTexts[tmp].Contains(currentText))
                {
                    string replacement = AssemblyLoader.Process(currentText);
                    if (currentText != replacement)
                    {
                        tmp.text = replacement;
                        processedTexts[tmp].Add(replacement);
                    }
                    else
                    {
                        processedTexts[tmp].Add(currentText);
                    }
                }
            }
        }
        public static IEnumerator TextChanges(Text uiText, string oldText)
        {
            // Records the text at start, so only later changes are processed.
            lastText[uiText] = uiText.text;
            while (true)
            {
                yield return null;

                if (uiText == null || uiText.IsDestroyed())
                {
                    lastText.Remove(uiText);
                    yield break;
                }
                if (!lastText.ContainsKey(uiText))
                {
                    lastText[uiText] = uiText.text;
                }
                if (uiText.text != lastText[uiText])
                {
                    uiText.font = FontReplacer.TextFont;
                    string replacement = Reverse.Process(AssemblyLoader.Process(uiText.text));

                    if (uiText.text != replacement)
                    {
                        uiText.text = replacement;
                    }
                    // Records the value after the write, so this coroutine's own replacement is
                    // not seen as a new change on the next frame.
                    lastText[uiText] = uiText.text;
                }
            }
        }
        public static IEnumerator WaitAndApply(TMProOld.TMP_Text tmp)
        {
            // Waits one frame so the patched setter has finished and the processed text is in
            // place.
            yield return null;
            // Unity's bool conversion is false for a destroyed component, too.
            if (!tmp) yield break;
            FontReplacer.ApplyUnderlayIfNeeded(tmp);

            if (tmp.font.name == "perpetua_tmpro")
            {
                // Keeps the current material, switches the font, takes the atlas from the material
                // the new font brings, and then puts the old material back with that atlas. The
                // glyphs come from the new font while the material's other settings stay.
                var mat = tmp.fontMaterial;
                tmp.font = FontReplacer.customFont1;
                var tex = tmp.fontMaterial.GetTexture("_MainTex");
                tmp.fontMaterial = mat;
                tmp.fontMaterial.SetTexture("_MainTex", tex);
            }
            if (tmp.font.name == "TrajanPro-Bold SDF")
            {
                var mat = tmp.fontMaterial;
                tmp.font = FontReplacer.customFont2;
                var tex = tmp.fontMaterial.GetTexture("_MainTex");
                tmp.fontMaterial = mat;
                tmp.fontMaterial.SetTexture("_MainTex", tex);
            }
        }
    }
}
