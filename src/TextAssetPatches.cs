/*
 * Intercepts Resources.Load(string, Type) results that are text assets whose file name starts with
 * "EN_". If a .txt file with that name exists under ModFolder/TextAssets, its text is encrypted
 * and returned as a new TextAsset in place of the loaded one. If there is none, the loaded text is
 * decrypted and written there, so the first load exports the file and later loads use the edited
 * copy. The file is read again on every load.
 */
using HarmonyLib;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using BepInEx;
using UnityEngine.SceneManagement;

namespace HK_Alvevan
{
    static class TextAssetPatches
    {
        /// <summary>
        /// Shared by DecryptText and EncryptText, so a round trip through both returns the same
        /// UTF-8 text.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY____");
        private static string DecryptText(string encryptedText)
        {
            // Throws on text that is not base64 or does not decrypt with valid PKCS7 padding;
            // Postfix does not catch the exception.
            byte[] cipherBytes = Convert.FromBase64String(encryptedText);
            using (var aes = new RijndaelManaged())
            {
                aes.Key = Key;
                // ECB uses no IV, so only the key has to match between the two directions.
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor())
                {
                    var decrypted = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    return Encoding.UTF8.GetString(decrypted);

                }
            }
        }
        private static string EncryptText(string plainText)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            using (var aes = new RijndaelManaged())
            {
                aes.Key = Key;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;

                using (var encryptor = aes.CreateEncryptor())
                {
                    var encrypted = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(encrypted);

                }
            }
        }
        [HarmonyPatch(typeof(Resources), nameof(Resources.Load), new[] { typeof(string), typeof(Type) })]
        class Patch_TextAsset_Load
        {
            static void Postfix(ref UnityEngine.Object __result, string path, Type systemTypeInstance)
            {
                // Results of any other type pass through unchanged.
                if (!(__result is UnityEngine.TextAsset asset)) return;

                // For example, "Languages/EN_Menu" gives "EN_Menu", which is written as
                // EN_Menu.txt.
                string fileName = Path.GetFileName(path);
                if (!fileName.StartsWith("EN_")) return;

                string outputFolder = Path.Combine(Paths.PluginPath, Plugin.ModFolder, "TextAssets"); 
                string outputFile = Path.Combine(outputFolder, fileName + ".txt");
                Directory.CreateDirectory(Path.GetDirectoryName(outputFile) ?? outputFolder);

                if (File.Exists(outputFile))
                {
                    string encrypted = EncryptText(File.ReadAllText(outputFile, Encoding.UTF8));
                    // The new asset keeps the original's name, so anything matching assets by name
                    // still finds it.
                    __result = new UnityEngine.TextAsset(encrypted) { name = asset.name };
                    return;
                }

                string decrypted = DecryptText(asset.text);
                // On this first load the game still gets the original asset; the exported text is
                // used from the next load on.
                File.WriteAllText(outputFile, decrypted, Encoding.UTF8);
            }
        }

    }
}
