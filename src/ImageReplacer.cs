/*
 * Swaps the images shown by SpriteRenderer, Image and RawImage components for PNG files kept in
 * one folder per component type, and can also export the game's images into those folders. Harmony
 * prefixes on the three setters change the assigned value before it is stored, but only in the
 * "Menu_Title" scene and while EnableReplacement is on. They call TryReplaceSprite or
 * TryReplaceTexture, which load every PNG once through LoadAllReplacements and look up a
 * "component/name" key. When EnableSaving is on, the SpriteRenderer postfix and
 * SaveAllImagesInScene write PNGs, first copying the pixels through a render texture so they can
 * be encoded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace HK_Alvevan
{
    class ImageReplacer
    {
        /// <summary>
        /// If Plugin.ModFolder is a rooted path, Path.Combine drops the first argument, so the
        /// result is ModFolder plus "Images".
        /// </summary>
        static string basePath = Path.Combine(Paths.PluginPath, Plugin.ModFolder, "Images");
        /// <summary>
        /// Holds "component_name" keys of images already written in this run, so each is exported
        /// at most once per run.
        /// </summary>
        static HashSet<string> savedTextures = new HashSet<string>();
        /// <summary>
        /// Keyed "component/file name without extension", for example "Image/logo" for
        /// Images/Image/logo.png; saving also adds entries here.
        /// </summary>
        static Dictionary<string, Texture2D> loadedReplacements = new Dictionary<string, Texture2D>();
        /// <summary>The sprite last made from each replacement, so assigning it again makes no new one.</summary>
        static Dictionary<string, Sprite> replacedSprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Makes the folder scan happen once; there is no reload after that.
        /// </summary>
        static bool replacementsLoaded = false;
        public static bool EnableReplacement = true;
        public static bool EnableSaving = false;

        [HarmonyPatch(typeof(SpriteRenderer), nameof(SpriteRenderer.sprite), MethodType.Setter)]
        public class SpriteRendererPatch
        {
            /// <summary>
            /// Because value is passed by ref, the setter stores whatever this prefix leaves in it.
            /// </summary>
            static void Prefix(SpriteRenderer __instance, ref Sprite value)
            {
                // Replacement is limited to the title menu scene; in every other scene the sprite
                // passes through unchanged.
                if (SceneManager.GetActiveScene().name != "Menu_Title")
                    return;

                if (!EnableReplacement)
                    return;

                if (value != null)
                {
                    var replacedSprite = TryReplaceSprite(value, "SpriteRenderer");
                    if (replacedSprite != null)
                    {
                        value = replacedSprite;
                    }
                }
            }

            /// <summary>
            /// Runs after the setter in every scene, so it exports the sprite that was actually
            /// stored, which may already be a replacement.
            /// </summary>
            static void Postfix(SpriteRenderer __instance)
            {
                if (!EnableSaving)
                    return;

                if (__instance.sprite != null)
                {
                    SaveSpriteUnified(__instance.sprite, "SpriteRenderer");
                }
            }
        }

        [HarmonyPatch(typeof(Image), nameof(Image.sprite), MethodType.Setter)]
        public class ImagePatch
        {
            /// <summary>
            /// Image has no postfix, so Image sprites are exported only by SaveAllImagesInScene.
            /// </summary>
            static void Prefix(ref Sprite value)
            {
                if (SceneManager.GetActiveScene().name != "Menu_Title" || !EnableReplacement)
                    return;

                if (value != null)
                {
                    var replacedSprite = TryReplaceSprite(value, "Image");
                    if (replacedSprite != null)
                        value = replacedSprite;
                }
            }
        }

        [HarmonyPatch(typeof(RawImage), nameof(RawImage.texture), MethodType.Setter)]
        public class RawImagePatch
        {
            static void Prefix(ref Texture value)
            {
                if (SceneManager.GetActiveScene().name != "Menu_Title" || !EnableReplacement)
                    return;

                // Only Texture2D values are considered; any other Texture kind is assigned
                // unchanged.
                if (value is Texture2D texture)
                {
                    var replacedTexture = TryReplaceTexture(texture, "RawImage");
                    if (replacedTexture != null)
                        value = replacedTexture;
                }
            }
        }

        /// <summary>
        /// Returns null when there is no replacement, and the caller then keeps the original. For
        /// example, a sprite named "logo" assigned to an Image looks up "Image/logo".
        /// </summary>
        static Sprite TryReplaceSprite(Sprite originalSprite, string componentType)
        {
            if (!EnableReplacement)
                return null;

            if (!replacementsLoaded)
                LoadAllReplacements();

            var textureName = originalSprite.name;
            if (string.IsNullOrEmpty(textureName))
                return null;

            var key = $"{componentType}/{textureName}";

            if (loadedReplacements.ContainsKey(key))
            {
                var replaceTexture = loadedReplacements[key];
                // The cached sprite is reused only if it still wraps the same texture at the same
                // pixels per unit. For example, a cached sprite at 100 is rebuilt when the
                // original uses 64.
                if (replacedSprites.TryGetValue(key, out var replacedSprite) && replacedSprite != null && replacedSprite.texture == replaceTexture
                    && replacedSprite.pixelsPerUnit == originalSprite.pixelsPerUnit)
                    return replacedSprite;

                // The new sprite covers the whole replacement texture and has a centred pivot,
                // whatever the original's rect and pivot were.
                var newSprite = Sprite.Create(
                    replaceTexture,
                    new Rect(0, 0, replaceTexture.width, replaceTexture.height),
                    new Vector2(0.5f, 0.5f),
                    originalSprite.pixelsPerUnit);

                // Keeping the name means that assigning this sprite again builds the same key and
                // hits the cache above.
                newSprite.name = originalSprite.name;
                replacedSprites[key] = newSprite;
                return newSprite;
            }

            return null;
        }

        static Texture2D TryReplaceTexture(Texture2D originalTexture, string componentType)
        {
            if (!EnableReplacement)
                return null;

            if (!replacementsLoaded)
                LoadAllReplacements();

            var textureName = originalTexture.name;
            if (string.IsNullOrEmpty(textureName))
                return null;

            var key = $"{componentType}/{textureName}";

            if (loadedReplacements.ContainsKey(key))
            {
                // Keeps the original name, as for sprites, so later saves still match the same file.
                loadedReplacements[key].name = textureName;
                // Returns the shared Texture2D from the dictionary, so every RawImage with this
                // key gets the same object.
                return loadedReplacements[key];
            }

            return null;
        }


        static void LoadAllReplacements()
        {
            // Set before scanning, so an exception from the directory calls below still stops the
            // scan from running again.
            replacementsLoaded = true;

            string[] componentTypes = { "Image", "RawImage", "SpriteRenderer" };

            foreach (var componentType in componentTypes)
            {
                var folder = Path.Combine(basePath, componentType);
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                var files = Directory.GetFiles(folder, "*.png");
                foreach (var file in files)
                {
                    try
                    {
                        var bytes = File.ReadAllBytes(file);
                        // The 2x2 size is only a starting size; LoadImage resizes the texture to
                        // the PNG's dimensions.
                        var tex = new Texture2D(2, 2);
                        if (tex.LoadImage(bytes))
                        {
                            var fileName = Path.GetFileNameWithoutExtension(file);
                            var key = $"{componentType}/{fileName}";
                            loadedReplacements[key] = tex;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        static void SaveSpriteUnified(Sprite sprite, string componentType)
        {
            if (!EnableSaving)
                return;

            if (sprite == null || sprite.texture == null)
                return;

            // The file takes the sprite's name, not the atlas texture's name, and only the
            // sprite's own rectangle is exported.
            SaveTextureUnified(CropSprite(sprite), componentType, sprite.name);
        }

        static void SaveTextureUnified(Texture2D texture, string componentType, string textureName = null)
        {
            if (!EnableSaving)
                return;

            if (texture == null)
                return;

            // The name comes from the argument, then the texture's name, then "Unnamed_" plus the
            // instance id, in that order.
            if (string.IsNullOrEmpty(textureName))
                textureName = texture.name;

            if (string.IsNullOrEmpty(textureName))
                textureName = "Unnamed_" + texture.GetInstanceID();

            string cacheKey = componentType + "_" + textureName;
            // The once-per-run check uses "_", unlike the "/" in replacement keys. A PNG already
            // on disk is overwritten the first time the name is seen in a run.
            if (savedTextures.Contains(cacheKey))
                return;

            try
            {
                var folder = Path.Combine(basePath, componentType);
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                // The render-texture copy makes EncodeToPNG work even when the source texture is
                // not CPU-readable.
                Texture2D readableTexture = MakeTextureReadable(texture);

                var bytes = readableTexture.EncodeToPNG();
                File.WriteAllBytes(Path.Combine(folder, textureName + ".png"), bytes);

                savedTextures.Add(cacheKey);
                // Puts the exported copy in the lookup, so in this run the same key resolves to
                // the image just written.
                loadedReplacements[$"{componentType}/{textureName}"] = readableTexture;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blits the whole texture into a same-size temporary render texture and reads back only
        /// the sprite's rect at the origin. For example, rect (128,64,32,32) in a 512x512 atlas
        /// gives a 32x32 texture; a fractional size is truncated by the int cast.
        /// </summary>
        static Texture2D CropSprite(Sprite sprite)
        {
            var croppedTexture = new Texture2D(
                (int)sprite.textureRect.width,
                (int)sprite.textureRect.height,
                TextureFormat.RGBA32,
                false);

            var texture = sprite.texture;
            var rect = sprite.textureRect;

            RenderTexture rt = RenderTexture.GetTemporary(texture.width, texture.height);
            Graphics.Blit(texture, rt);

            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = rt;

            croppedTexture.ReadPixels(rect, 0, 0);
            croppedTexture.Apply();

            // Restores the previously active render texture before releasing the temporary one, so
            // other rendering keeps its target.
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(rt);
            return croppedTexture;
        }


        /// <summary>
        /// Returns a new texture each time; the caller owns it, and the temporary render texture is
        /// released before returning.
        /// </summary>
        static Texture2D MakeTextureReadable(Texture2D texture)
        {
            RenderTexture rt = RenderTexture.GetTemporary(texture.width, texture.height);

            Graphics.Blit(texture, rt);

            RenderTexture prev = RenderTexture.active;
            RenderTexture.active = rt;

            Texture2D readableTexture = new Texture2D(texture.width, texture.height);
            readableTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            readableTexture.Apply();

            RenderTexture.active = prev;
            RenderTexture.ReleaseTemporary(rt);

            return readableTexture;
        }

        public static void SaveAllImagesInScene()
        {
            if (!EnableSaving)
                return;

            // This FindObjectsByType overload skips inactive objects, so images on disabled UI are
            // not exported.
            var images = Object.FindObjectsByType<Image>(FindObjectsSortMode.None);
            foreach (var image in images)
            {
                if (image.sprite != null)
                {
                    SaveSpriteUnified(image.sprite, "Image");
                }
            }

            var rawImages = Object.FindObjectsByType<RawImage>(FindObjectsSortMode.None);
            foreach (var rawImage in rawImages)
            {
                if (rawImage.texture != null)
                {
                    // A RawImage texture that is not a Texture2D becomes null after the cast, and
                    // SaveTextureUnified ignores it.
                    SaveTextureUnified(rawImage.texture as Texture2D, "RawImage", rawImage.texture.name);
                }
            }

            var spriteRenderers = Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None);
            foreach (var spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer.sprite != null)
                {
                    SaveSpriteUnified(spriteRenderer.sprite, "SpriteRenderer");
                }
            }
        }
    }
}
