/*
 * Loads two PNG files from the plugin's folder as textures, puts the bottle texture on every
 * material whose name starts with M_SportsDrink, and rewrites on-screen "SPORTS DRINK" labels as
 * "Dr Pepper". Textures are replaced by a sweep over all renderers shortly after each scene load,
 * and by Harmony postfixes on four Instantiate overloads for spawned objects. Labels are rewritten
 * by Harmony prefixes that change the string before TextMeshPro or uGUI Text stores it. The static
 * fields set in Awake are shared with the patch classes, and texture replacement does nothing
 * while DrPepperTex is null.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrPepperReskin
{
    [BepInPlugin("Ixtavo", "Dr Pepper Reskin", "1.0.1")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// These are static so the Harmony patch classes, which have no Plugin instance, can reach
        /// them.
        /// </summary>
        internal static ManualLogSource Log;
        internal static Texture2D DrPepperTex;
        internal static Texture2D IconTex;

        private readonly HashSet<int> processedMats = new HashSet<int>();

        private void Awake()
        {
            // This must come before LoadTextures, which logs through the static field and would
            // throw a NullReferenceException while it is null.
            Log = Logger;
            // The textures are loaded before patching, so patched Instantiate calls already see
            // DrPepperTex.
            LoadTextures();
            // PatchAll applies every [HarmonyPatch] class in this assembly.
            new Harmony("com.yourname.drpepperreskin").PatchAll();
            // Each scene load starts a new sweep; the scene and load mode arguments are ignored.
            SceneManager.sceneLoaded += (s, _) => StartCoroutine(ReskinAfterLoad());
        }

        private void LoadTextures()
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string bottlePath = Path.Combine(dir, "DrPepper.png");
            if (File.Exists(bottlePath))
            {
                byte[] data = File.ReadAllBytes(bottlePath);
                // The 2x2 size is replaced by the PNG's own size when LoadImage runs; true
                // requests mipmaps.
                DrPepperTex = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                DrPepperTex.LoadImage(data);
                DrPepperTex.wrapMode = TextureWrapMode.Repeat;
                DrPepperTex.filterMode = FilterMode.Bilinear;
                Log.LogInfo($"Loaded Dr Pepper bottle texture ({DrPepperTex.width}x{DrPepperTex.height})");
            }
            else
                Log.LogError($"Bottle texture not found: {bottlePath}");

            // A missing icon only logs a warning, because only DrPepperTex decides whether any
            // replacement happens.
            string iconPath = Path.Combine(dir, "DrPepperIcon.png");
            if (File.Exists(iconPath))
            {
                byte[] data = File.ReadAllBytes(iconPath);
                IconTex = new Texture2D(2, 2, TextureFormat.RGBA32, true);
                IconTex.LoadImage(data);
                IconTex.wrapMode = TextureWrapMode.Repeat;
                IconTex.filterMode = FilterMode.Bilinear;
                Log.LogInfo($"Loaded Dr Pepper icon texture ({IconTex.width}x{IconTex.height})");
            }
            else
                Log.LogWarning($"Icon texture not found: {iconPath}");
        }

        private System.Collections.IEnumerator ReskinAfterLoad()
        {
            // The sweep waits one frame and then 0.2 seconds, giving objects created as the scene
            // starts time to exist first.
            yield return null;
            yield return new WaitForSeconds(0.2f);
            ApplyToAllRenderers();
        }

        private void ApplyToAllRenderers()
        {
            if (DrPepperTex == null) return;
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as
            // prefabs, not only active scene objects.
            foreach (var r in Resources.FindObjectsOfTypeAll<Renderer>())
                TryReplaceTexture(r);
        }

        internal static void TryReplaceTexture(Renderer renderer)
        {
            if (renderer == null || DrPepperTex == null) return;
            // Changing sharedMaterials edits the material itself, so every renderer using it
            // changes as well.
            foreach (var mat in renderer.sharedMaterials)
            {
                // The match is an ordinal prefix, so names such as "M_SportsDrink (Instance)" also
                // match, and case must agree exactly.
                if (mat == null || !mat.name.StartsWith("M_SportsDrink", System.StringComparison.Ordinal))
                    continue;

                // Matching materials without a _BaseTexture property are skipped without a log.
                if (mat.HasProperty("_BaseTexture"))
                {
                    mat.SetTexture("_BaseTexture", DrPepperTex);
                    Log?.LogInfo($"Replaced _BaseTexture on {mat.name}");
                }
            }
        }

        internal static void TryReplaceTextureIfRenderer(UnityEngine.Object obj)
        {
            // A cloned Renderer is handled directly, while a cloned GameObject is searched with
            // its inactive children included; any other object type is left unchanged.
            if (obj is Renderer r)
                TryReplaceTexture(r);
            else if (obj is GameObject go)
            {
                foreach (var child in go.GetComponentsInChildren<Renderer>(true))
                    TryReplaceTexture(child);
            }
        }
    }

    // -----------------------------------------------------------------
    // Patch Instantiate to catch spawned objects
    // -----------------------------------------------------------------
    [HarmonyPatch(typeof(UnityEngine.Object), "Instantiate", new[] { typeof(UnityEngine.Object) })]
    internal static class PatchInstantiate1
    {
        // The postfix runs after Instantiate returns, and __result is the new clone.
        private static void Postfix(UnityEngine.Object __result) =>
            Plugin.TryReplaceTextureIfRenderer(__result);
    }

    [HarmonyPatch(typeof(UnityEngine.Object), "Instantiate",
        new[] { typeof(UnityEngine.Object), typeof(Transform), typeof(bool) })]
    internal static class PatchInstantiate2
    {
        private static void Postfix(UnityEngine.Object __result) =>
            Plugin.TryReplaceTextureIfRenderer(__result);
    }

    [HarmonyPatch(typeof(UnityEngine.Object), "Instantiate",
        new[] { typeof(UnityEngine.Object), typeof(Vector3), typeof(Quaternion) })]
    internal static class PatchInstantiate3
    {
        private static void Postfix(UnityEngine.Object __result) =>
            Plugin.TryReplaceTextureIfRenderer(__result);
    }

    [HarmonyPatch(typeof(UnityEngine.Object), "Instantiate",
        new[] { typeof(UnityEngine.Object), typeof(Vector3), typeof(Quaternion), typeof(Transform) })]
    internal static class PatchInstantiate4
    {
        private static void Postfix(UnityEngine.Object __result) =>
            Plugin.TryReplaceTextureIfRenderer(__result);
    }

    internal static class TextReplacementHelper
    {
        private const string OldName = "SPORTS DRINK";
        private const string NewName = "Dr Pepper";

        internal static void ReplaceText(ref string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;

            // The whole trimmed string must match, ignoring case: " sports drink " becomes "Dr
            // Pepper", but "SPORTS DRINK x2" stays as it is.
            if (text.Trim().Equals(OldName, System.StringComparison.OrdinalIgnoreCase))
                text = NewName;
        }
    }

    [HarmonyPatch(typeof(TMPro.TMP_Text), "SetText", new[] { typeof(string) })]
    internal static class Patch_TMP_SetText1
    {
        // __0 binds the first argument by position, and ref lets the prefix replace it before the
        // original method runs.
        private static void Prefix(ref string __0) =>
            TextReplacementHelper.ReplaceText(ref __0);
    }

    [HarmonyPatch(typeof(TMPro.TMP_Text), "SetText", new[] { typeof(string), typeof(bool) })]
    internal static class Patch_TMP_SetText2
    {
        private static void Prefix(ref string __0) =>
            TextReplacementHelper.ReplaceText(ref __0);
    }

    /// <summary>
    /// set_text is the setter of the text property, so plain assignments are covered too.
    /// </summary>
    [HarmonyPatch(typeof(TMPro.TMP_Text), "set_text")]
    internal static class Patch_TMP_set_text
    {
        private static void Prefix(ref string __0) =>
            TextReplacementHelper.ReplaceText(ref __0);
    }

    [HarmonyPatch(typeof(UnityEngine.UI.Text), "set_text")]
    internal static class Patch_UIText_set_text
    {
        private static void Prefix(ref string __0) =>
            TextReplacementHelper.ReplaceText(ref __0);
    }
}
