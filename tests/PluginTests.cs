/*
 * Tests that loading the plugin into a freshly set-up game writes its config, converts skin
 * materials to the game's shader, adds two skins with their text to both the in-game body and the
 * lobby display, and inserts extra bones when a skin is applied. They also check that a missing
 * body, renderer, base skin or survivor definition gives a warning and leaves the other targets
 * working. The constructor builds the game and grabs the body and display skin controllers before
 * any plugin runs, so a test can alter them first. LoadPlugin is then called, and Dispose restores
 * the console and deletes the config folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcolyteZiggy;
using AcolyteZiggy.Example;
using BepInEx;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using Xunit;

// The stand-ins keep static state, which each test's setup resets.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AcolyteZiggy.Tests
{
    /// <summary>Each test sets up the game as the example does, then loads the plugin into it.</summary>
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// Full expected skins array: the game's own default first, then the plugin's two skins in
        /// config order.
        /// </summary>
        private static readonly string[] SkinNames = { "skinAcolyteDefault", "AcolyteZiggy_Def", "AcolyteZiggyUnderpant_Def" };

        /// <summary>
        /// Captured before the constructor redirects output, so Dispose can put the real console
        /// back.
        /// </summary>
        private readonly TextWriter consoleOut = Console.Out;
        /// <summary>
        /// Collects everything written to the console, so warning tests can search its text.
        /// </summary>
        private readonly StringWriter log = new StringWriter();
        private readonly GameObject body;
        private readonly ModelSkinController bodySkins;
        private readonly ModelSkinController displaySkins;

        public PluginTests()
        {
            // A fresh GUID folder ("N" gives 32 hex digits without hyphens) for each test keeps
            // one test's config file out of another's. It is set before the plugin loads, which is
            // when the config is written.
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "AcolyteZiggyTests", Guid.NewGuid().ToString("N"));
            Program.SetUpGame();
            // Body and display controllers are fetched before loading, so error tests can change
            // them first and assertions can check the same objects afterwards.
            body = BodyCatalog.FindBodyPrefab("AcolyteBody");
            bodySkins = body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
            displaySkins = ContentManager.survivorDefs[0].displayPrefab.GetComponentInChildren<ModelSkinController>();
            // Redirected only after setup, so the log holds just what the plugin prints.
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(consoleOut);
            if (Directory.Exists(Paths.ConfigPath))
                Directory.Delete(Paths.ConfigPath, true);
        }

        /// <summary>Loads the plugin as BepInEx does, then makes the body catalog available.</summary>
        private static AcolyteZiggyPlugin LoadPlugin()
        {
            // Adding the component is what starts the plugin.
            AcolyteZiggyPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<AcolyteZiggyPlugin>();
            // Making the catalog available after the plugin exists runs its body-dependent work
            // now. Any catalog change in a test must therefore come before this call.
            BodyCatalog.availability.MakeAvailable();
            return plugin;
        }

        [Fact]
        public void Loading_WritesConfigAndConvertsMaterials()
        {
            AcolyteZiggyPlugin plugin = LoadPlugin();

            Assert.Equal(Path.Combine(Paths.ConfigPath, "com.Lanrenex.AcolyteZiggy.cfg"), plugin.Config.ConfigFilePath);
            // Each skin gets its own section with one entry of an empty key set to False, followed
            // by a blank line.
            Assert.Equal(new[] { "[AcolyteZiggy_Def]", " = False", "", "[AcolyteZiggyUnderpant_Def]", " = False", "" },
                File.ReadAllLines(plugin.Config.ConfigFilePath));
            // Skip(1) drops the game's default. Distinct folds the shared eyes and extras
            // materials, so two skins of three renderers each give four materials.
            Material[] materials = bodySkins.skins.Skip(1).SelectMany(s => s.skinDefParams.rendererInfos).Select(r => r.defaultMaterial).Distinct().ToArray();
            Assert.Equal(new[] { "M_Ziggy_Base", "M_Ziggy_Eyes", "M_Extras", "M_Ziggy_Underpant" }, materials.Select(m => m.name));
            // Same-reference check: every converted material points at the one shader object held
            // in the addressables catalog.
            Assert.All(materials, m => Assert.Same(UnityEngine.AddressableAssets.Addressables.catalog["RoR2/Base/Shaders/HGStandard.shader"], m.shader));
        }

        [Fact]
        public void BothSkins_ReachBodyAndDisplay()
        {
            LoadPlugin();

            // The same checks run on both controllers, because the skins must reach the in-game
            // body and the lobby display alike.
            foreach (ModelSkinController controller in new[] { bodySkins, displaySkins })
            {
                Assert.Equal(SkinNames, controller.skins.Select(s => s.name));
                SkinDef[] added = controller.skins.Skip(1).ToArray();
                Assert.Equal(new[] { "LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME", "LANRENEX_SKIN_ACOLYTEZIGGYUNDERPANT_DEF_NAME" }, added.Select(s => s.nameToken));
                Assert.Equal(new[] { "AcolyteZiggy_DefIcon", "AcolyteZiggyUnderpant_DefIcon" }, added.Select(s => s.icon.name));
                Assert.Equal(new[] { "M_Ziggy_Base", "M_Ziggy_Underpant" }, added.Select(s => s.skinDefParams.rendererInfos[0].defaultMaterial.name));
                foreach (SkinDef skin in added)
                {
                    Assert.Same(ContentManager.unlockableDefs[0], skin.unlockableDef);
                    // Each added skin builds only on that controller's own first skin.
                    Assert.Equal(new[] { controller.skins[0] }, skin.baseSkins);
                    Assert.Same(controller.gameObject, skin.rootObject);
                    // Renderer order is body, eyes, weapon. Only element 0's material differs
                    // between the two skins.
                    Assert.Equal(new[] { "acolyte_geo", "acolyte_eyes", "Acolyte_Weapon_geo" }, skin.skinDefParams.rendererInfos.Select(r => r.renderer.name));
                    Assert.Equal(new[] { "M_Ziggy_Eyes", "M_Extras" }, skin.skinDefParams.rendererInfos.Skip(1).Select(r => r.defaultMaterial.name));
                }
            }
        }

        [Fact]
        public void LoadStrings_AddsSkinNamesOverGameStrings()
        {
            // The language is created before loading, and one token is already filled in. This
            // shows that LoadStrings lets the plugin's text replace the game's.
            var language = new Language(new Dictionary<string, string>
            {
                { "ACOLYTE_BODY_NAME", "Acolyte" },
                { "LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME", "Game's own text" },
            });
            LoadPlugin();

            language.LoadStrings();

            Assert.Equal("Acolyte", language.GetLocalizedStringByToken("ACOLYTE_BODY_NAME"));
            Assert.Equal("Ziggy", language.GetLocalizedStringByToken("LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME"));
            Assert.Equal("No Longer Shall I Live In Lies", language.GetLocalizedStringByToken("LANRENEX_SKIN_ACOLYTEZIGGYUNDERPANT_DEF_NAME"));
        }

        [Fact]
        public void ApplyingSkin_InsertsPrefabBonesAfterAnchors()
        {
            // Read before loading, so the inserted bones are counted against the prefab's original
            // bone list.
            int originalBoneCount = body.GetComponentInChildren<SkinnedMeshRenderer>().bones.Length;
            LoadPlugin();
            // A copy spawned after loading, checked alongside the lobby display.
            GameObject spawnedModel = UnityEngine.Object.Instantiate(body).GetComponent<ModelLocator>().modelTransform.gameObject;

            // The spawned body gets skin 1 and the display gets skin 2, yet both must end up with
            // the same inserted bones.
            spawnedModel.GetComponent<ModelSkinController>().ApplySkin(1);
            displaySkins.ApplySkin(2);

            // The body's armature sits under mdlAcolyte, while the display controller's object
            // holds Armature directly.
            foreach ((GameObject model, string armature) in new[] { (spawnedModel, "mdlAcolyte/Armature"), (displaySkins.gameObject, "Armature") })
            {
                Transform neck = model.transform.Find(armature + "/ROOT/base/stomach/spine/chest/neck");
                SkinnedMeshRenderer[] renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                Assert.Equal(3, renderers.Length);
                foreach (SkinnedMeshRenderer renderer in renderers)
                {
                    // Three prefabs are inserted: tail (14 bones), face (13) and hair (7), so
                    // every renderer grows by 34.
                    Assert.Equal(originalBoneCount + 14 + 13 + 7, renderer.bones.Length);
                    // Each prefab appears as a "(Clone)" child of a parent bone. Its bones follow
                    // a named anchor bone in the renderer's list.
                    AssertInsertedAfter(renderer.bones, "leg_L_uprTwist02", model.transform.Find(armature + "/ROOT/base/pelvis/D.TailBase(Clone)"), 14);
                    AssertInsertedAfter(renderer.bones, "ponytail_M_05", neck.Find("head/D.FaceBase(Clone)"), 13);
                    AssertInsertedAfter(renderer.bones, "D.Ear.R.003", neck.Find("D.HairBase(Clone)"), 7);
                }
            }
        }

        /// <summary>The spawned prefab's own bones, itself first, stand right after the anchor.</summary>
        private static void AssertInsertedAfter(Transform[] bones, string anchor, Transform spawned, int count)
        {
            List<Transform> newBones = spawned.GetComponent<InsertBones>().newBones;
            Assert.Equal(count, newBones.Count);
            Assert.Same(spawned, newBones[0]);
            // If the anchor is absent, FindIndex gives -1 and the comparison starts at the first
            // bone.
            int anchorIndex = Array.FindIndex(bones, b => b.name == anchor);
            // Sequence equality is element by element, so the inserted bones must keep their own
            // order.
            Assert.Equal(newBones, bones.Skip(anchorIndex + 1).Take(count));
        }

        #region Error paths
        [Fact]
        public void NoAcolyteBody_WarnsAndAddsNothing()
        {
            // With no bodies in the catalog, both skins warn and neither the body nor the display
            // gets anything.
            BodyCatalog.SetBodyPrefabs(new GameObject[0]);

            LoadPlugin();

            Assert.Contains("[Warning:Acolyte Ziggy] Failed to add \"AcolyteZiggy_Def\" skin because \"AcolyteBody\" doesn't exist", log.ToString());
            Assert.Contains("[Warning:Acolyte Ziggy] Failed to add \"AcolyteZiggyUnderpant_Def\" skin because \"AcolyteBody\" doesn't exist", log.ToString());
            Assert.Single(bodySkins.skins);
            Assert.Single(displaySkins.skins);
        }

        [Fact]
        public void RendererMissingFromBody_WarnsWithElement_LobbySkinsStillAdded()
        {
            // Detaching the eyes renderer makes the name lookup fail at renderer element 1. Only
            // the body is skipped; the display still receives both skins.
            body.GetComponentsInChildren<SkinnedMeshRenderer>(true).First(r => r.name == "acolyte_eyes").transform.SetParent(null);

            LoadPlugin();

            Assert.Contains("[Warning:Acolyte Ziggy] Failed to add \"AcolyteZiggy_Def\" skin to \"AcolyteBody\"", log.ToString());
            Assert.Contains("[Warning:Acolyte Ziggy] Field causing issue: Renderer Infos, element: 1", log.ToString());
            Assert.Contains("[Warning:Acolyte Ziggy] There is no renderer with the name \"acolyte_eyes\"", log.ToString());
            Assert.Single(bodySkins.skins);
            Assert.Equal(SkinNames, displaySkins.skins.Select(s => s.name));
        }

        [Fact]
        public void EmptySkinsArray_FailsBaseSkinsAtElementZero()
        {
            // With an empty skins array, base skin index 0 has nothing to point at. The body stays
            // empty, while the display is unaffected.
            bodySkins.skins = new SkinDef[0];

            LoadPlugin();

            Assert.Contains("[Warning:Acolyte Ziggy] Field causing issue: Base Skins, element: 0", log.ToString());
            Assert.Contains("[Warning:Acolyte Ziggy] Index 0 is out of bounds of skins array", log.ToString());
            Assert.Empty(bodySkins.skins);
            Assert.Equal(SkinNames, displaySkins.skins.Select(s => s.name));
        }

        [Fact]
        public void NoSurvivorDef_WarnsForLobby_InGameSkinsStillAdded()
        {
            // Without a survivor definition only the lobby step fails, so the body still gets both
            // skins.
            ContentManager.survivorDefs = new SurvivorDef[0];

            LoadPlugin();

            Assert.Contains("[Warning:Acolyte Ziggy] Failed to add \"AcolyteZiggy_Def\" lobby skin to \"AcolyteBody\" because SurvivorDef doesn't exist", log.ToString());
            Assert.Equal(SkinNames, bodySkins.skins.Select(s => s.name));
            Assert.Single(displaySkins.skins);
        }
        #endregion Error paths
    }
}
