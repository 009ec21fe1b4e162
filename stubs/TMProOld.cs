// Stand-in for TMProOld, the game's own copy of TextMesh Pro: text and font state only, no mesh.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace TMProOld
{
    public enum TextAlignmentOptions { TopLeft = 257, TopRight = 260 }

    public class TMP_FontAsset : Object
    {
        /// <summary>A font asset's material samples its own atlas.</summary>
        public Material material = new Material();

        public TMP_FontAsset() => material.SetTexture("_MainTex", new Texture2D(0, 0) { name = "Atlas" });
    }

    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        TMP_FontAsset fontAsset;

        public virtual string text { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public bool isRightToLeftText { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableAutoSizing { get; set; }
        public float fontSize { get; set; }
        public Material fontMaterial { get; set; }

        /// <summary>As in TMP, a new font brings its own material onto the text.</summary>
        public TMP_FontAsset font
        {
            get => fontAsset;
            set
            {
                fontAsset = value;
                fontMaterial = value.material;
            }
        }
    }
}
