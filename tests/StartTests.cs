/*
 * These tests check what starting the plug-in in GameTest's static constructor left behind: the
 * banner in the captured log, and Harmony listing the plug-in's ID among the owners of each of the
 * six patched members, which are the text, sprite and texture setters and Resources.Load(string,
 * Type).
 */
using System;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

public class StartTests : GameTest
{
    [Fact]
    public void StartLogsTheBannerAndAppliesEveryPatch()
    {
        Assert.Contains("localized into Arabic by the AlveVan", StartLog);
        var targets = new[]
        {
            AccessTools.PropertySetter(typeof(TMProOld.TMP_Text), "text"),
            AccessTools.PropertySetter(typeof(Text), "text"),
            AccessTools.PropertySetter(typeof(SpriteRenderer), "sprite"),
            AccessTools.PropertySetter(typeof(Image), "sprite"),
            AccessTools.PropertySetter(typeof(RawImage), "texture"),
            AccessTools.Method(typeof(Resources), "Load", new[] { typeof(string), typeof(Type) }),
        };
        foreach (var target in targets)
            Assert.Contains("ALVEVAN", Harmony.GetPatchInfo(target).Owners);
    }
}
