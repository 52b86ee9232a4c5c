/*
 * Runs the plugin inside a small scene of the game's objects. SetUpGame fills the catalogs with an
 * Acolyte body prefab and a survivor display, each with one default skin. Main counts those skins,
 * creates AcolyteZiggyPlugin, loads strings and then marks the body catalog available, in that
 * order. Every skin past the counted ones is applied to its own instantiated body, and the display
 * gets the first of them. The printout lists both controllers' skin names and strings, the added
 * skins' materials, the bones that run through spawned prefabs on the first spawned body, and the
 * config file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace AcolyteZiggy.Example
{
    /// <summary>
    /// Does the host's part: builds the game's content, loads the plugin as BepInEx does, plays
    /// the game's part and prints what came out.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Bone paths under Armature. BuildRig reuses shared prefixes, so ROOT/base is built once
        /// and these four paths form one tree that branches at base, pelvis and head.
        /// </summary>
        private static readonly string[] BonePaths =
        {
            "ROOT/base/pelvis/thighL/leg_L_uprTwist02/calfL",
            "ROOT/base/pelvis/thighR/calfR",
            "ROOT/base/stomach/spine/chest/neck/head/ponytail_M/ponytail_M_01/ponytail_M_02/ponytail_M_03/ponytail_M_04/ponytail_M_05",
            "ROOT/base/stomach/spine/chest/neck/head/jaw",
        };

        /// <summary>
        /// Each name becomes a child of the rig with a SkinnedMeshRenderer, a material named
        /// matAcolyte and a mesh named after it, such as acolyte_geo_mesh.
        /// </summary>
        private static readonly string[] RendererNames = { "acolyte_geo", "acolyte_eyes", "Acolyte_Weapon_geo" };

        /// <summary>
        /// Builds the content the plugin expects, as the game would have it, and resets the
        /// stand-ins' static state. Returns the game's language.
        /// </summary>
        public static Language SetUpGame()
        {
            // Clearing first makes a repeated call start from an empty catalog. After this only
            // the HGStandard key resolves, and LoadAssetAsync on any other key yields null.
            Addressables.catalog.Clear();
            Addressables.catalog["RoR2/Base/Shaders/HGStandard.shader"] = new Shader { name = "HGStandard" };

            // The body's model holds mdlAcolyte; the display's controller holds Armature directly.
            var body = new GameObject("AcolyteBody");
            var model = new GameObject("ModelBase");
            model.transform.SetParent(body.transform);
            BuildRig("mdlAcolyte", model.transform);
            AddSkinController(model);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;

            var display = new GameObject("AcolyteDisplay");
            AddSkinController(BuildRig("mdlAcolyte", display.transform));

            SurvivorDef survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            survivor.bodyPrefab = body;
            survivor.displayPrefab = display;
            UnlockableDef ziggy = ScriptableObject.CreateInstance<UnlockableDef>();
            ziggy.cachedName = "Ziggy";
            ContentManager.survivorDefs = new[] { survivor };
            ContentManager.unlockableDefs = new[] { ziggy };
            // A fresh ResourceAvailability means that callbacks queued on it stay pending until
            // Main calls MakeAvailable, even if an earlier setup had already fired its own.
            BodyCatalog.SetBodyPrefabs(new[] { body });
            BodyCatalog.availability = new ResourceAvailability();

            // Only these two tokens get strings, and only once LoadStrings has run. Any other
            // token prints as the token itself.
            return new Language(new Dictionary<string, string>
            {
                { "ACOLYTE_BODY_NAME", "Acolyte" },
                { "ACOLYTE_SKIN_DEFAULT_NAME", "Default" },
            });
        }

        public static void Main()
        {
            Language language = SetUpGame();
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab("AcolyteBody");
            ModelSkinController bodySkins = bodyPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>();
            ModelSkinController displaySkins = ContentManager.survivorDefs[0].displayPrefab.GetComponentInChildren<ModelSkinController>();
            // This count is taken before the plugin is created. Here it is 1, the default skin, so
            // index 1 is the first skin added after this point.
            int gameSkinCount = bodySkins.skins.Length;

            // BepInEx's part.
            AcolyteZiggyPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<AcolyteZiggyPlugin>();

            // The game's part.
            language.LoadStrings();
            // Callbacks queued on the body catalog's availability run here, after strings are
            // loaded. Skins they add are still reached by the loop below, because it reads
            // skins.Length only after this call.
            BodyCatalog.availability.MakeAvailable();
            var spawnedModels = new List<GameObject>();
            // With the default skin and, say, two added skins, i runs 1 and 2 and two bodies are
            // spawned. Main needs at least one added skin, since skins[gameSkinCount] and
            // spawnedModels[0] are read below.
            for (int i = gameSkinCount; i < bodySkins.skins.Length; i++)
            {
                // Instantiate remaps the copy's ModelLocator to the copied ModelBase. The skin,
                // and any prefab it spawns, therefore lands on the clone, and the prefab stays as
                // SetUpGame built it.
                GameObject spawnedModel = UnityEngine.Object.Instantiate(bodyPrefab).GetComponent<ModelLocator>().modelTransform.gameObject;
                spawnedModel.GetComponent<ModelSkinController>().ApplySkin(i);
                spawnedModels.Add(spawnedModel);
            }
            // The display gets only the first added skin, applied in place on the display prefab
            // itself.
            displaySkins.ApplySkin(gameSkinCount);

            PrintSkins("Body skins", bodySkins, language);
            PrintSkins("Display skins", displaySkins, language);
            Console.WriteLine("Converted materials:");
            // Distinct compares materials by reference, so a material used by several renderers or
            // skins prints once.
            foreach (Material material in bodySkins.skins.Skip(gameSkinCount).SelectMany(s => s.skinDefParams.rendererInfos).Select(r => r.defaultMaterial).Distinct())
            {
                Console.WriteLine("  " + material.name + ": shader " + material.shader.name);
            }
            Console.WriteLine("Bones after applying " + bodySkins.skins[gameSkinCount].name + " to a spawned body:");
            // Inactive renderers are included so that acolyte_geo is still found if a skin
            // deactivated it.
            PrintInsertedBones(spawnedModels[0].transform, spawnedModels[0].GetComponentsInChildren<SkinnedMeshRenderer>(true).First(r => r.name == "acolyte_geo"));
            Console.WriteLine("Config file: " + plugin.Config.ConfigFilePath);
            Console.Write(File.ReadAllText(plugin.Config.ConfigFilePath));
        }

        private static GameObject BuildRig(string name, Transform parent)
        {
            // Builds name, then Armature, then the bone tree under it. Each renderer is placed
            // under the rig as a sibling of Armature.
            var rig = new GameObject(name);
            rig.transform.SetParent(parent);
            var armature = new GameObject("Armature");
            armature.transform.SetParent(rig.transform);
            foreach (string bonePath in BonePaths)
            {
                Transform bone = armature.transform;
                foreach (string boneName in bonePath.Split('/'))
                {
                    // An earlier path may already have made this bone. Reusing it keeps one tree
                    // instead of duplicate siblings with the same name.
                    Transform child = bone.Find(boneName);
                    if (!child)
                    {
                        child = new GameObject(boneName).transform;
                        child.SetParent(bone);
                    }
                    bone = child;
                }
            }
            foreach (string rendererName in RendererNames)
            {
                var rendererObject = new GameObject(rendererName);
                rendererObject.transform.SetParent(rig.transform);
                SkinnedMeshRenderer renderer = rendererObject.AddComponent<SkinnedMeshRenderer>();
                // GetComponentsInChildren lists Armature itself first, and Skip(1) drops it. Every
                // renderer's bones are therefore all bone transforms, in depth-first order.
                renderer.bones = armature.GetComponentsInChildren<Transform>(true).Skip(1).ToArray();
                renderer.sharedMaterial = new Material { name = "matAcolyte" };
                renderer.sharedMesh = new Mesh { name = rendererName + "_mesh" };
            }
            return rig;
        }

        private static void AddSkinController(GameObject model)
        {
            SkinDef defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
            defaultSkin.name = "skinAcolyteDefault";
            defaultSkin.nameToken = "ACOLYTE_SKIN_DEFAULT_NAME";
            // SkinDef paths are taken from rootObject, the object the controller sits on. On the
            // body's ModelBase a renderer's path is mdlAcolyte/acolyte_geo; on the display's rig
            // it is just acolyte_geo.
            defaultSkin.rootObject = model;
            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
        }

        private static void PrintSkins(string title, ModelSkinController controller, Language language)
        {
            Console.WriteLine(title + ":");
            foreach (SkinDef skin in controller.skins)
            {
                Console.WriteLine("  " + skin.name + ": \"" + language.GetLocalizedStringByToken(skin.nameToken) + "\"");
            }
        }

        /// <summary>
        /// For each bone that a spawned prefab's bones now follow, prints those bones: the run
        /// after it that shares one spawned prefab root.
        /// </summary>
        private static void PrintInsertedBones(Transform model, SkinnedMeshRenderer renderer)
        {
            Transform[] bones = renderer.bones;
            // Walks adjacent pairs, so a run of spawned bones is reported once, at its first bone,
            // naming the bone just before it.
            for (int i = 0; i + 1 < bones.Length; i++)
            {
                Transform spawnedRoot = SpawnedRoot(model, bones[i + 1]);
                // Example: bones calfL, a, b, calfR, with a and b under X(Clone), print once at i
                // = 0 as 2 bones after calfL. At i = 1 the previous bone shares the root, so the
                // pair is skipped.
                if (!spawnedRoot || SpawnedRoot(model, bones[i]) == spawnedRoot)
                    continue;
                // TakeWhile ends the run at the first bone outside this spawned root, including a
                // bone under a different clone.
                string[] inserted = bones.Skip(i + 1).TakeWhile(b => SpawnedRoot(model, b) == spawnedRoot).Select(b => b.name).ToArray();
                Console.WriteLine("  " + renderer.name + ", after " + bones[i].name + ": " + inserted.Length + " bones: " + string.Join(", ", inserted));
            }
        }

        /// <summary>The topmost "(Clone)" between the bone and the model, or null.</summary>
        private static Transform SpawnedRoot(Transform model, Transform bone)
        {
            Transform spawnedRoot = null;
            // Each match overwrites the last, so the topmost one wins. The bone must lie under
            // model, or the walk climbs past the root.
            for (Transform t = bone; t != model; t = t.parent)
            {
                if (t.name.EndsWith("(Clone)"))
                    spawnedRoot = t;
            }
            return spawnedRoot;
        }
    }
}
