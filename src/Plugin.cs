/*
 * BepInEx entry point. Awake stores the logger, prints a banner, runs NativeLoader.Load and
 * AssemblyLoader.Initialize, applies every Harmony patch in the assembly, and hooks scene loads so
 * that images are exported. The loaders run before PatchAll, so AssemblyLoader is already set up
 * when a patched text setter first calls AssemblyLoader.Process.
 */
using BepInEx;
using BepInEx.Unity.Mono;
using BepInEx.Logging;
using HarmonyLib;
using System.IO;
using System.Security.Cryptography;
using TMProOld;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HK_Alvevan
{
    [BepInPlugin("com.alvevan.HK", "HollowKnightEtr", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// This static field hides the inherited instance logger, so other classes can log through
        /// Plugin.Logger.
        /// </summary>
        internal static new ManualLogSource Logger;
        private static readonly Harmony Harmony = new Harmony("ALVEVAN");
        public static string ModFolder => Path.Combine(Paths.PluginPath, "TortaTo");
        private void Awake()
        {
            Logger = base.Logger;
            Logger.LogWarning(
              "\r\n " +
              "\r\n ███████╗████████╗██████╗ ██████╗ ██████╗ ███████╗ █████╗ ███╗   ███╗\r\n ██╔════╝╚══██╔══╝██╔══██╗██╔══██╗██╔══██╗██╔════╝██╔══██╗████╗ ████║\r\n █████╗     ██║   ██████╔╝██║  ██║██████╔╝█████╗  ███████║██╔████╔██║\r\n ██╔══╝     ██║   ██╔══██╗██║  ██║██╔══██╗██╔══╝  ██╔══██║██║╚██╔╝██║\r\n ███████╗   ██║   ██║  ██║██████╔╝██║  ██║███████╗██║  ██║██║ ╚═╝ ██║\r\n ╚══════╝   ╚═╝   ╚═╝  ╚═╝╚═════╝ ╚═╝  ╚═╝╚══════╝╚═╝  ╚═╝╚═╝     ╚═╝\r\n " +
              "\r\n ╔══════════════════════════════════════════════════════════════╗" +
              "\r\n ║ This game has been localized into Arabic by the AlveVan     ║" +
              "\r\n ║ Team. All rights are reserved to them.                       ║" +
              "\r\n ║ More information: https://arabic-team.example/               ║" +
              "\r\n ╚══════════════════════════════════════════════════════════════╝" +
              "\r\n ");
            NativeLoader.Load();
            AssemblyLoader.Initialize();
            // Applies the nested HarmonyPatch classes in ImageReplacer, RTLPatches and
            // TextAssetPatches.
            Harmony.PatchAll();
            // The handler is never removed and runs on every scene load, including additive loads;
            // it does nothing unless ImageReplacer.EnableSaving is on.
            SceneManager.sceneLoaded += (scene, mode) => ImageReplacer.SaveAllImagesInScene();
        }
    }
}
