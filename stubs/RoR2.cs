// Stand-in for the game's RoR2 types, which cannot be had here: its catalogs, language, skin
// definitions and model components, with only the members the plugin, the example and the tests
// call. The host (the example) fills the catalogs and plays the game's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMod.RuntimeDetour.HookGen;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

        /// <summary>Runs the callback now if the resource is available, else when it becomes so.</summary>
        public void CallWhenAvailable(Action callback)
        {
            if (available)
                callback();
            else
                onAvailable += callback;
        }

        public void MakeAvailable()
        {
            available = true;
            Action callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability = new ResourceAvailability();

        private static GameObject[] bodyPrefabs = new GameObject[0];

        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return bodyPrefabs.FirstOrDefault(prefab => prefab.name == bodyName);
        }
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
    }

    public class Language
    {
        private readonly Dictionary<string, string> ownStrings;
        private readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(Dictionary<string, string> ownStrings)
        {
            this.ownStrings = ownStrings;
        }

        public void LoadStrings()
        {
            HookEndpointManager.Wrap<Language>(MethodBase.GetCurrentMethod(), self => self.LoadOwnStrings())(this);
        }

        public void SetStringByToken(string token, string localizedString)
        {
            stringsByToken[token] = localizedString;
        }

        /// <summary>The token itself when it has no string.</summary>
        public string GetLocalizedStringByToken(string token)
        {
            return stringsByToken.TryGetValue(token, out string text) ? text : token;
        }

        private void LoadOwnStrings()
        {
            foreach (KeyValuePair<string, string> pair in ownStrings)
            {
                SetStringByToken(pair.Key, pair.Value);
            }
        }
    }

    public class SkinDef : ScriptableObject
    {
        public string nameToken;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public SkinDef[] baseSkins;
        public GameObject rootObject;
        public SkinDefParams skinDefParams;

        /// <summary>
        /// Finds each renderer and object the params name under the model at its path from
        /// rootObject, and sets materials, meshes, activations and spawned prefabs in order.
        /// </summary>
        public void Apply(GameObject model)
        {
            // This stub copies only each renderer's default material and skips the light, minion
            // and projectile replacement arrays, unlike the game, where the renderer infos (shadow
            // mode and overlay flags included) become the CharacterModel's base renderer infos and
            // light replacements are applied too.
            foreach (CharacterModel.RendererInfo rendererInfo in skinDefParams.rendererInfos)
            {
                FindOnModel(model, rendererInfo.renderer).GetComponent<Renderer>().sharedMaterial = rendererInfo.defaultMaterial;
            }
            foreach (SkinDefParams.MeshReplacement meshReplacement in skinDefParams.meshReplacements)
            {
                FindOnModel(model, meshReplacement.renderer).GetComponent<SkinnedMeshRenderer>().sharedMesh = meshReplacement.mesh;
            }
            foreach (SkinDefParams.GameObjectActivation activation in skinDefParams.gameObjectActivations)
            {
                Transform modelObject = FindOnModel(model, activation.gameObject.transform);
                if (activation.spawnPrefabOnModelObject)
                {
                    Transform spawned = UnityEngine.Object.Instantiate(activation.prefab, modelObject).transform;
                    spawned.localPosition = activation.localPosition;
                    spawned.localEulerAngles = activation.localRotation;
                    spawned.localScale = activation.localScale;
                }
                else
                {
                    modelObject.gameObject.SetActive(activation.shouldActivate);
                }
            }
        }

        private Transform FindOnModel(GameObject model, Component part)
        {
            return model.transform.Find(Util.BuildPrefabTransformPath(rootObject.transform, part.transform));
        }
    }

    public class SkinDefParams : ScriptableObject
    {
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public CharacterModel.LightInfo[] lightReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
            public bool spawnPrefabOnModelObject;
            public GameObject prefab;
            public Vector3 localPosition;
            public Vector3 localRotation;
            public Vector3 localScale;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        /// <summary>
        /// This struct and ProjectileGhostReplacement are empty in this stub, unlike the game's,
        /// which name a minion body prefab with its skin, and a projectile prefab with its
        /// replacement ghost.
        /// </summary>
        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class CharacterModel
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public bool hideOnDeath;
            public bool ignoresMaterialOverrides;
        }

        /// <summary>
        /// Empty in this stub, unlike the game's LightInfo, which holds a light and its default
        /// color.
        /// </summary>
        public struct LightInfo
        {
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;

        public void ApplySkin(int skinIndex)
        {
            skins[skinIndex].Apply(gameObject);
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public static class Util
    {
        /// <summary>The names below root down to the transform, joined by '/', each without a "(Clone)" suffix.</summary>
        public static string BuildPrefabTransformPath(Transform root, Transform transform)
        {
            var names = new List<string>();
            for (Transform t = transform; t != root; t = t.parent)
            {
                names.Insert(0, t.name.EndsWith("(Clone)") ? t.name.Substring(0, t.name.Length - "(Clone)".Length) : t.name);
            }
            return string.Join("/", names);
        }
    }
}

namespace RoR2.ContentManagement
{
    public static class ContentManager
    {
        public static UnlockableDef[] unlockableDefs = new UnlockableDef[0];
        public static SurvivorDef[] survivorDefs = new SurvivorDef[0];
    }
}
