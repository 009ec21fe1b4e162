// Stand-in for the game's UnityEngine.UI: plain components, no layout or rendering. Setters that the
// plug-in patches are kept from inlining.
using System.Runtime.CompilerServices;

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;
        public virtual Color color { get; set; }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public Font font { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
