/*
 * Tests the Arabic text support by creating TMP_Text and uGUI Text components and checking what
 * their text, alignment, font and position become. Setting text is expected to shape Arabic at
 * once through AssemblyLoader.Process. Font swaps and underlay clones only show up after
 * MonoBehaviour.RunFrame, so the tests that check them run a frame first. Each test builds its
 * objects by path through At, and several cases depend on that path: excluded, forced and
 * arrow-prompt paths.
 */
using System.Linq;
using HK_Alvevan;
using TMProOld;
using UnityEngine;
using UnityEngine.UI;

public class TextTests : GameTest
{
    const string Greeting = "السلام عليكم";
    /// <summary>
    /// Expected output of Process for Greeting. The idempotence test also feeds it back in to show
    /// that already-shaped text comes back unchanged.
    /// </summary>
    const string ShapedGreeting = "\uFE8D\uFEDF\uFEB4\uFEFC\uFEE1 \uFECB\uFEE0\uFEF4\uFEDC\uFEE2";

    /// <summary>
    /// The font asset carries only a name because font replacement is chosen by that name. TopLeft
    /// alignment is a baseline, so a switch to TopRight, or its absence, can be seen.
    /// </summary>
    static TMP_Text Tmp(string path, string fontName)
    {
        var tmp = At(path).AddComponent<TMP_Text>();
        tmp.font = new TMP_FontAsset { name = fontName };
        tmp.alignment = TextAlignmentOptions.TopLeft;
        return tmp;
    }

    [Fact]
    public void ShapingJoinsLettersAndMergesLamAlefInLogicalOrder()
    {
        Assert.Equal(ShapedGreeting, AssemblyLoader.Process(Greeting));
    }

    [Fact]
    public void ShapingLeavesTextWithoutArabicLettersAsItIs()
    {
        Assert.Equal("<b>Score: 42</b>", AssemblyLoader.Process("<b>Score: 42</b>"));
        Assert.Equal(ShapedGreeting, AssemblyLoader.Process(ShapedGreeting));
        Assert.Equal("", AssemblyLoader.Process(""));
        Assert.Null(AssemblyLoader.Process(null));
    }

    [Fact]
    public void ArabicTmpTextTurnsRightToLeftAndTakesCustomFont1NextFrame()
    {
        var tmp = Tmp("Canvas/Title", "perpetua_tmpro");
        // Captured before the text is set, so the test can check that the same material instance
        // survives the font swap and only its _MainTex is taken from the custom font.
        var material = tmp.fontMaterial;
        tmp.text = Greeting;
        Assert.Equal(ShapedGreeting, tmp.text);
        Assert.True(tmp.isRightToLeftText);
        Assert.Equal(TextAlignmentOptions.TopRight, tmp.alignment);

        // Font replacement is expected on the next frame, not in the text setter.
        MonoBehaviour.RunFrame();
        Assert.Same(FontReplacer.customFont1, tmp.font);
        Assert.Same(material, tmp.fontMaterial);
        Assert.Same(FontReplacer.customFont1.material.GetTexture("_MainTex"), material.GetTexture("_MainTex"));
    }

    [Fact]
    public void TrajanTmpTextTakesCustomFont2()
    {
        var tmp = Tmp("Canvas/Heading", "TrajanPro-Bold SDF");
        tmp.text = Greeting;
        MonoBehaviour.RunFrame();
        Assert.Same(FontReplacer.customFont2, tmp.font);
    }

    [Fact]
    public void UnderlayMaterialGetsOneShadowCloneBehindTheText()
    {
        var tmp = Tmp("Canvas/Shadowed", "perpetua_tmpro");
        tmp.fontMaterial.SetColor("_UnderlayColor", new Color(0, 0, 0, 0.5f));
        tmp.text = Greeting;
        MonoBehaviour.RunFrame();
        // Setting new text and running another frame checks that the existing underlay clone is
        // kept in sync, not duplicated.
        tmp.text = "مرحبا";
        MonoBehaviour.RunFrame();

        var clone = Assert.Single(Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None), t => t.gameObject.name == "Shadowed_Underlay");
        Assert.Equal(tmp.text, clone.text);
        Assert.Equal(0.5f, clone.fontMaterial.GetColor("_UnderlayColor").a);
        // The clone must sit exactly one unit further along local z than the original text.
        Assert.Equal(tmp.transform.localPosition.z + 1, clone.transform.localPosition.z);
    }

    [Fact]
    public void ArrowPromptLabelIsNudgedUpOnceHoweverOftenItsTextIsSet()
    {
        var label = Tmp("Arrow Prompt New(Clone)/Labels/Enter", "perpetua_tmpro");
        label.text = "ادخل";
        // Assigning identical text a second time must leave the offset at 0.1, so the nudge is not
        // reapplied on every assignment.
        label.text = "ادخل";
        Assert.Equal(0.1f, label.rectTransform.anchoredPosition.y);
        label.text = "افتح";
        Assert.Equal(0.15f, label.rectTransform.anchoredPosition.y);
    }

    [Fact]
    public void ExcludedPathsAndLatinTextAreLeftAloneAndForcedPathsOnlyTurnRightToLeft()
    {
        var excluded = Tmp("Inventory/Shards/Amount", "perpetua_tmpro");
        var latin = Tmp("Canvas/Latin", "perpetua_tmpro");
        var forced = Tmp("Inventory/Pane Name", "perpetua_tmpro");
        excluded.text = Greeting;
        latin.text = "Continue";
        forced.text = Greeting;
        MonoBehaviour.RunFrame();

        Assert.Equal(Greeting, excluded.text);
        Assert.False(excluded.isRightToLeftText || latin.isRightToLeftText);
        Assert.Equal("Continue", latin.text);
        Assert.Equal(ShapedGreeting, forced.text);
        Assert.True(forced.isRightToLeftText);
        // Forced paths are shaped and turned right-to-left but keep their alignment and original
        // font.
        Assert.Equal(TextAlignmentOptions.TopLeft, forced.alignment);
        Assert.Equal("perpetua_tmpro", forced.font.name);
    }

    [Fact]
    public void UguiTextTakesTextFontAndOverflowsAndIsShapedThenReversed()
    {
        var text = At("Canvas/Label").AddComponent<Text>();
        text.text = Greeting;
        Assert.Same(FontReplacer.TextFont, text.font);
        Assert.Equal(HorizontalWrapMode.Overflow, text.horizontalOverflow);
        Assert.Equal(VerticalWrapMode.Overflow, text.verticalOverflow);
        // For uGUI Text the expected string is the shaped greeting with its characters in reverse
        // order.
        Assert.Equal(new string(ShapedGreeting.Reverse().ToArray()), text.text);

        text.text = "<b>" + Greeting + "</b>";
        // Rich-text tags stay in place, and only the text between them is reversed.
        Assert.Equal("<b>" + new string(ShapedGreeting.Reverse().ToArray()) + "</b>", text.text);
    }
}
