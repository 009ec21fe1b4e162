/*
 * Prepares Arabic text for right-to-left display in TMProOld TMP_Text and in UnityEngine.UI.Text.
 * Prefixes on both text setters skip text with no Arabic letters or digits, then test the object's
 * hierarchy path against an excluded list and a forced list. A list entry matches when each of its
 * parts appears anywhere in the path, ignoring case and order. Matched text is rewritten through
 * AssemblyLoader.Process, and UI Text also through Reverse.Process, before the setter stores it.
 * Unforced TMP text also gets an alignment flip, layout tweaks and a WaitAndApply coroutine for
 * the font swap and underlay.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HarmonyLib;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace HK_Alvevan
{
    class RTLPatches
    {
        private static readonly Dictionary<Text, bool> alreadyScaled = new Dictionary<Text, bool>();
        [HarmonyPatch(typeof(TMProOld.TMP_Text), nameof(TMProOld.TMP_Text.text), MethodType.Setter)]
        class Patch_TMP_Text_SetText
        {
            /// <summary>
            /// For example, a path containing "Inventory", "Shards" and "Amount" matches the first
            /// entry, and its text is left untouched.
            /// </summary>
            private static readonly List<string[]> excludedPaths = new List<string[]>
            {
                new[] {"Inventory", "Shards", "Amount"},
                new[] {"Inventory", "Shards", "Limit"},
                new[] {"Shop Menu(Clone)", "Item cost"},
                new[] {"Needle Shift", "Geo", "Add Text"}
            };
            /// <summary>
            /// The last entry is a single string with slashes in it, so it matches only when those
            /// names appear consecutively in the path.
            /// </summary>
            private static readonly List<string[]> forcedPaths = new List<string[]>
            {
                new[] {"Inventory", "Pane Name"},
                new[] {"Quest List", "Text Type"},
                new[] {"Quest List", "Text Name"},
                new[] {"Collectable Get Msg(Clone)", "Text Container", "Text"},
                new[] {"Inventory", "Quests", "Toggle Completed Action", "Text"},
                new[] {"Quest Board(Clone)", "Container", "Action Confirm", "Text"},
                new[] {"Quest Board(Clone)", "Container", "Action Cancel", "Text"},
                new[] {"Inventory", "Quests", "Needed Text Template", "Needed Text"},
                new[] {"Inventory", "Tools", "Cancel Action", "Text"},
                new[] {"Inventory", "Tools", "Change Crest Prompt", "Change Crest Button", "Text"},
                new[] {"Inventory", "Map", "World Map", "Map Marker Action", "Text"},
                new[] {"Inventory", "Map", "Marker Change Action", "Text"},
                new[] {"Inventory", "Map", "Map Key", "Text"},
                new [] { "Shop Menu/Action Cancel/Text" }
            };
            /// <summary>
            /// The nudge already given to each arrow prompt label, so a new text moves it only by
            /// the difference.
            /// </summary>
            private static readonly Dictionary<TMProOld.TMP_Text, float> promptLabelNudges = new Dictionary<TMProOld.TMP_Text, float>();

            static void Postfix(TMProOld.TMP_Text __instance, ref string value) {
              
            }
            static void Prefix(TMProOld.TMP_Text __instance, ref string value)
            {
                string path = FontReplacer.GetFullPath(__instance.transform);
                // Skips the clones TMPUnderlayManager creates, whose names end in "_Underlay".
                // Those clones copy text that is already processed, so processing it again here
                // would apply it twice.
                if (__instance == null || !ContainsArabic(value)||path.EndsWith("_Underlay")) return;

                foreach (var excluded in excludedPaths)
                {
                    bool match = true;
                    foreach (var part in excluded)
                    {
                        if (path.IndexOf(part, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            match = false;
                            break;
                        }
                    }
                    if (match) return;
                }
                foreach (var forced in forcedPaths)
                {
                    bool match = true;
                    foreach (var part in forced)
                    {
                        if (path.IndexOf(part, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            match = false;
                            break;
                        }
                    }
                    // A forced match makes the text right-to-left and processes it, but skips the
                    // alignment flip, the layout tweaks and the coroutine below.
                    if (match)
                    {
                        __instance.isRightToLeftText = true;
                            _ = __instance.text;
                            value = AssemblyLoader.Process(value);
                        return;
                    }
                }
                // Only TopLeft becomes TopRight; other left alignments are not changed.
                if (__instance.alignment == TMProOld.TextAlignmentOptions.TopLeft)
                {
                    __instance.alignment = TMProOld.TextAlignmentOptions.TopRight;
                }
                if (path.Contains("Arrow Prompt New(Clone)/Labels"))
                {
                    float nudge = 0;
                    // The first literal is nudged 0, the second 0.1, and any other text 0.15. For
                    // example, the second literal followed by other text moves the label up 0.1
                    // and then another 0.05.
                    if (value == "تفقد") nudge = 0;
                    else if (value == "ادخل") nudge = 0.1f;
                    else nudge = 0.15f;
                    promptLabelNudges.TryGetValue(__instance, out float applied);
                    __instance.rectTransform.anchoredPosition += new Vector2(0, nudge - applied);
                    promptLabelNudges[__instance] = nudge;
                }
                if (path.Contains("_UIManager/UICanvas/AchievementsMenuScreen/Content/ScrollRect/AchievementListUI/Cell/Title"))
                {
                    // Auto-sizing is turned off so that the fixed size of 42 holds for achievement
                    // titles.
                    __instance.enableAutoSizing = false;
                    __instance.fontSize = 42;   
                }

                __instance.isRightToLeftText = true;
                    value = AssemblyLoader.Process(value);
                    // The coroutine starts here and does its work on the next frame, after this
                    // setter has stored the processed text.
                    BepinexCoroutines.Instance.StartRoutine(Routine.WaitAndApply(__instance));
            }
        }

        [HarmonyPatch(typeof(UnityEngine.UI.Text), nameof(UnityEngine.UI.Text.text), MethodType.Setter)]
        class Patch_Text_SetText
        {
            /// <summary>
            /// The list is empty, so the excluded loop below never returns early.
            /// </summary>
            private static readonly List<string[]> excludedPaths = new List<string[]>();
            private static readonly List<string[]> forcedPaths = new List<string[]>
            {
                 new [] { "ExtrasMenuScreen", "Title" },
                 new [] { "SaveSlots", "LocationText" },
                 new [] { "CutsceneScreen", "PressToSkipText" },
            };
            static void Prefix(UnityEngine.UI.Text __instance, ref string value)
            {
                if (__instance == null || !ContainsArabic(value)) return;

                string path = GetGameObjectPath(__instance.gameObject);

                foreach (var excluded in excludedPaths)
                {
                    bool match = true;
                    foreach (var part in excluded)
                    {
                        if (path.IndexOf(part, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            match = false;
                            break;
                        }
                    }
                    if (match) return;
                }
                foreach (var forced in forcedPaths)
                {
                    bool match = true;
                    foreach (var part in forced)
                    {
                        if (path.IndexOf(part, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            match = false;
                            break;
                        }
                    }
                    if (match)
                    {
                        // The forced branch runs the same steps as the fall-through below it.
                        // Overflow in both directions turns off wrapping and clipping, so lines
                        // stay as Reverse produced them.
                        __instance.font = FontReplacer.TextFont;
                        __instance.horizontalOverflow = HorizontalWrapMode.Overflow;
                        __instance.verticalOverflow = VerticalWrapMode.Overflow;
                        value = AssemblyLoader.Process(value);
                        value = Reverse.Process(value);
                        return;
                    }
                }
                __instance.font = FontReplacer.TextFont;
                __instance.horizontalOverflow = HorizontalWrapMode.Overflow;
                __instance.verticalOverflow = VerticalWrapMode.Overflow;
                value = AssemblyLoader.Process(value);
                value = Reverse.Process(value);
            }
        }

        /// <summary>
        /// Builds "Root/Child/Leaf" by walking the parents; a null object gives the literal "null".
        /// </summary>
        public static string GetGameObjectPath(GameObject obj)
        {
            if (obj == null) return "null";

            string path = obj.name;
            Transform current = obj.transform.parent;

            while (current != null)
            {
                path = current.name + "/" + path;
                current = current.parent;
            }

            return path;
        }
        public static bool ContainsArabic(string text)
        {
            // The ranges cover Unicode Arabic letters U+0621–U+063A and U+0641–U+064A and the
            // Arabic-Indic digits U+0660–U+0669. A single such character is enough for a match.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"[\u0621-\u063A\u0641-\u064A\u0660-\u0669]");
        }
    }
}
