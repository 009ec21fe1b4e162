/*
 * These tests check the Resources.Load patch on language files. An asset whose name starts with
 * "EN_" is returned unchanged, while its decrypted text is exported once to TextAssets. After the
 * export is edited, the next load returns an asset of the same name whose text is the edit,
 * encrypted again. Other names and missing files come back as they are, and nothing is exported
 * for them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class TextAssetTests : GameTest
{
    /// <summary>The game's language file format: base64 of AES-256-ECB with PKCS7 padding.</summary>
    static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY____");
    static readonly string Exports = Path.Combine(ModFolder, "TextAssets");

    public TextAssetTests()
    {
        // Each test gets a fresh asset folder and no exports, so files written by one test cannot
        // change what another loads or finds exported.
        Resources.AssetFolder = Directory.CreateTempSubdirectory().FullName;
        if (Directory.Exists(Exports))
            Directory.Delete(Exports, true);
    }

    static string Encrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
    }

    static string Decrypt(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Key;
        return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(text), PaddingMode.PKCS7));
    }

    [Fact]
    public void EnglishFileIsExportedOnceAndThenItsEditReplacesTheAsset()
    {
        File.WriteAllText(Path.Combine(Resources.AssetFolder, "EN_Menu.txt"), Encrypt("Start game"));
        var original = (TextAsset)Resources.Load("EN_Menu", typeof(TextAsset));
        // The first load returns the original, and the plain text goes only to the export file.
        Assert.Equal(Encrypt("Start game"), original.text);
        var export = Path.Combine(Exports, "EN_Menu.txt");
        Assert.Equal("Start game", File.ReadAllText(export));

        File.WriteAllText(export, "ابدأ اللعبة");
        var edited = (TextAsset)Resources.Load("EN_Menu", typeof(TextAsset));
        Assert.Equal("EN_Menu", edited.name);
        // The replacement is encrypted in the game's format, so it is decrypted before comparing.
        Assert.Equal("ابدأ اللعبة", Decrypt(edited.text));
    }

    [Fact]
    public void OtherLanguagesAndMissingAssetsAreLeftAloneAndNotExported()
    {
        File.WriteAllText(Path.Combine(Resources.AssetFolder, "FR_Menu.txt"), "Jouer");
        Assert.Equal("Jouer", ((TextAsset)Resources.Load("FR_Menu", typeof(TextAsset))).text);
        Assert.Null(Resources.Load("EN_Missing", typeof(TextAsset)));
        Assert.False(Directory.Exists(Exports) && Directory.GetFiles(Exports).Length > 0);
    }
}
