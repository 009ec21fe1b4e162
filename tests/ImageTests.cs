/*
 * These tests check the plug-in's picture patches through the component setters. The static
 * constructor writes 4x3 replacement PNGs for "logo" and "crest" into one folder per component
 * type before any test runs. Each title test makes Menu_Title active, sets a 2x2 original named
 * "logo" and checks that the component now holds the 4x3 picture. The scene test checks that
 * another scene, or a name with no file, keeps the very object that was set. The saving test turns
 * export on and checks that loading a scene writes each live picture once per name.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using HK_Alvevan;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ImageTests : GameTest
{
    /// <summary>
    /// Each subfolder is named after the component type whose setter reads from it.
    /// </summary>
    static readonly string Images = Path.Combine(ModFolder, "Images");

    /// <summary>
    /// Replacements are read once, at the first title-screen sprite, so they are put in place first;
    /// "crest" serves the scene check alone, since saving a scene may export any sprite alive.
    /// </summary>
    static ImageTests()
    {
        // The folder starts empty, so only the files written below exist when the plug-in first
        // reads it.
        if (Directory.Exists(Images))
            Directory.Delete(Images, true);
        foreach (var type in new[] { "SpriteRenderer", "Image", "RawImage" })
        {
            Directory.CreateDirectory(Path.Combine(Images, type));
            // At 4x3, the replacements differ from the 2x2 originals the tests set, so a replaced
            // picture can be told apart by size.
            File.WriteAllBytes(Path.Combine(Images, type, "logo.png"), Png(4, 3));
            File.WriteAllBytes(Path.Combine(Images, type, "crest.png"), Png(4, 3));
        }
    }

    /// <summary>A PNG's signature and IHDR header, all that the stand-in texture reads.</summary>
    static byte[] Png(int width, int height)
    {
        // 8 signature bytes, a 4-byte length, a 4-byte chunk type, 13 data bytes and a 4-byte
        // checksum make 33. Width lands at offset 16 and height at 20, where LoadImage reads them;
        // the checksum stays zero.
        var png = new byte[33];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(png, 0);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
        return png;
    }

    static Texture2D Texture(string name)
    {
        var texture = new Texture2D(2, 2) { name = name };
        texture.LoadImage(Png(2, 2));
        return texture;
    }

    static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 64);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// A replacement keeps the original's name and its 64 pixels per unit but takes the replacement
    /// file's 4x3 size.
    /// </summary>
    static void AssertReplaced(Sprite sprite)
    {
        Assert.Equal("logo", sprite.name);
        Assert.Equal((4, 3), (sprite.texture.width, sprite.texture.height));
        Assert.Equal(64, sprite.pixelsPerUnit);
    }

    [Fact]
    public void TitleSpriteRendererGetsTheReplacementPng()
    {
        // The active scene is static and shared by every test, so each test sets the scene it
        // needs itself.
        SceneManager.LoadScene("Menu_Title");
        var renderer = new GameObject("Logo").AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite("logo");
        AssertReplaced(renderer.sprite);
    }

    [Fact]
    public void TitleImageGetsTheReplacementPng()
    {
        SceneManager.LoadScene("Menu_Title");
        var image = new GameObject("Logo").AddComponent<Image>();
        image.sprite = Sprite("logo");
        AssertReplaced(image.sprite);
    }

    [Fact]
    public void TitleRawImageGetsTheReplacementPng()
    {
        SceneManager.LoadScene("Menu_Title");
        var rawImage = new GameObject("Logo").AddComponent<RawImage>();
        rawImage.texture = Texture("logo");
        // A RawImage has no sprite, so its texture's name and size are compared instead.
        Assert.Equal(("logo", 4, 3), (rawImage.texture.name, rawImage.texture.width, rawImage.texture.height));
    }

    [Fact]
    public void OtherScenesAndUnknownNamesKeepTheOriginal()
    {
        // "crest" has a replacement file, so only the scene keeps it from being replaced here.
        SceneManager.LoadScene("Town");
        var crest = Sprite("crest");
        var renderer = new GameObject("Logo").AddComponent<SpriteRenderer>();
        var image = new GameObject("Logo").AddComponent<Image>();
        var rawImage = new GameObject("Logo").AddComponent<RawImage>();
        renderer.sprite = crest;
        image.sprite = crest;
        rawImage.texture = crest.texture;
        Assert.Same(crest, renderer.sprite);
        Assert.Same(crest, image.sprite);
        Assert.Same(crest.texture, rawImage.texture);

        SceneManager.LoadScene("Menu_Title");
        // No "banner.png" exists, so even on the title screen the setter keeps the original.
        var unknown = Sprite("banner");
        renderer.sprite = unknown;
        Assert.Same(unknown, renderer.sprite);
    }

    [Fact]
    public void SavingExportsEachPictureOfALoadedSceneOncePerName()
    {
        // The flag is static, so the finally block turns it off again to keep other tests from
        // exporting.
        ImageReplacer.EnableSaving = true;
        try
        {
            new GameObject("Image").AddComponent<Image>().sprite = Sprite("saved_image");
            new GameObject("RawImage").AddComponent<RawImage>().texture = Texture("saved_raw");
            new GameObject("Renderer").AddComponent<SpriteRenderer>().sprite = Sprite("saved_renderer");
            // The pictures were set before this load, and the files are expected once sceneLoaded
            // has been raised.
            SceneManager.LoadScene("Town");
            var files = new[] { "Image/saved_image.png", "RawImage/saved_raw.png", "SpriteRenderer/saved_renderer.png" };
            foreach (var file in files)
            {
                var saved = new Texture2D(1, 1);
                Assert.True(saved.LoadImage(File.ReadAllBytes(Path.Combine(Images, file))));
                // The export keeps the original's 2x2 size.
                Assert.Equal((2, 2), (saved.width, saved.height));
                File.Delete(Path.Combine(Images, file));
            }

            // The files were deleted above, so their absence after a second load shows that each
            // name is exported only once.
            SceneManager.LoadScene("Town");
            foreach (var file in files)
                Assert.False(File.Exists(Path.Combine(Images, file)));
        }
        finally
        {
            ImageReplacer.EnableSaving = false;
        }
    }
}
