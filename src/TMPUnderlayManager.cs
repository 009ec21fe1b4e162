/*
 * Gives a TMP text a cloned sibling that draws the same text with a black underlay colour in its
 * own material. ApplyUnderlay makes one clone per original, keyed by instance id, and later calls
 * only refresh it. UpdateUnderlay copies text, font, size, colour and alignment and builds the
 * material. SetupUnderlayTransform copies the layout once, when the clone is created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMProOld;

namespace HK_Alvevan
{
    public static class TMPUnderlayManager
    {
        /// <summary>
        /// Maps an original's instance id to its clone.
        /// </summary>
        static Dictionary<int, TMP_Text> duplicates = new Dictionary<int, TMP_Text>();
        /// <summary>
        /// Marks originals whose clone is being instantiated, so a call that re-enters during
        /// Instantiate returns instead of making a second clone.
        /// </summary>
        static HashSet<int> isCreatingSet = new HashSet<int>();
        /// <summary>The underlay material last made for each clone, keyed by the clone's instance id.</summary>
        static Dictionary<int, Material> underlayMaterials = new Dictionary<int, Material>();

        public static void ApplyUnderlay(TMP_Text original, float colorA)
        {
            if (original == null) return;

            int originalId = original.GetInstanceID();

            if (duplicates.TryGetValue(originalId, out var existingDuplicate))
            {
                if (existingDuplicate != null)
                {
                    UpdateUnderlay(original, existingDuplicate, colorA);
                    return;
                }
                else
                {
                    // A destroyed clone reads as null here. Its entry is removed without making a
                    // new one; the next call creates it again.
                    duplicates.Remove(originalId);
                    return;
                }
            }

            if (isCreatingSet.Contains(originalId)) return;

            isCreatingSet.Add(originalId);
            // Instantiate copies the whole GameObject, children included, under the same parent,
            // so the clone is a sibling.
            var clone = UnityEngine.Object.Instantiate(original.gameObject, original.transform.parent);
            clone.name = original.gameObject.name + "_Underlay";
            isCreatingSet.Remove(originalId);

            TMP_Text duplicate = clone.GetComponent<TMP_Text>();
            if (duplicate == null)
            {
                // A clone with no TMP_Text on its root is destroyed and not recorded.
                UnityEngine.Object.Destroy(clone);
                return;
            }

            duplicates[originalId] = duplicate;
            UpdateUnderlay(original, duplicate, colorA);
            SetupUnderlayTransform(original.transform as RectTransform, duplicate.transform as RectTransform);
        }

        static void UpdateUnderlay(TMP_Text original, TMP_Text duplicate, float colorA)
        {
            duplicate.text = original.text;
            duplicate.font = original.font;
            duplicate.fontSize = original.fontSize;
            duplicate.color = original.color;
            duplicate.alignment = original.alignment;

            Material mat = original.fontMaterial;
            // A new material per call so the underlay colour does not change the original's shared
            // material; the one made by the previous call is destroyed.
            Material dupMat = new Material(mat);
            if (underlayMaterials.TryGetValue(duplicate.GetInstanceID(), out var previousMat))
                UnityEngine.Object.Destroy(previousMat);
            underlayMaterials[duplicate.GetInstanceID()] = dupMat;

            var tex = mat.GetTexture("_MainTex");
            if (tex != null) dupMat.SetTexture("_MainTex", tex);

            // colorA sets only the alpha; for example, 0.5 gives black at half opacity.
            dupMat.SetColor("_UnderlayColor", new Color(0, 0, 0, colorA));
            duplicate.fontMaterial = dupMat;
        }
        /// <summary>
        /// Runs only when the clone is created, so later moves of the original are not followed.
        /// </summary>
        static void SetupUnderlayTransform(RectTransform original, RectTransform duplicate)
        {
            if (original == null || duplicate == null) return;

            duplicate.anchoredPosition = original.anchoredPosition;
            duplicate.sizeDelta = original.sizeDelta;
            duplicate.anchorMin = original.anchorMin;
            duplicate.anchorMax = original.anchorMax;
            duplicate.pivot = original.pivot;
            duplicate.localScale = original.localScale;
            duplicate.localRotation = original.localRotation;

            Vector3 offsetPos = original.localPosition;
            offsetPos.z += 1f;
            // Setting localPosition last keeps the original's x and y and shifts only z by one
            // unit.
            duplicate.localPosition = offsetPos;
        }
    }
}
