/*
 * Adds two extra skins to the game's AcolyteBody survivor, each in an in-run form and a lobby
 * form, built from assets in an asset bundle embedded in the plugin assembly. Start binds two
 * config entries, loads the bundle, gives four of its materials the game's HGStandard shader,
 * hooks Language.LoadStrings to register the two skin name tokens, and defers skin creation until
 * the body catalog is available. Each adder finds the body prefab and its ModelSkinController,
 * builds a SkinDef with the matching Create method and appends it to the controller's skins, then
 * does the same for the survivor's display prefab. The static assetBundle field is state every
 * builder reads, so it must be loaded before any of them run. The two skins differ only in name,
 * token, icon and body material; meshes, attached prefabs, offsets and bone lists are identical.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using RoR2.ContentManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Runtime.CompilerServices;
namespace AcolyteZiggy
{
    /// <summary>
    /// The first argument is the GUID BepInEx identifies this plugin by, followed by the display
    /// name and the version string it reports.
    /// </summary>
    [BepInPlugin("com.Lanrenex.AcolyteZiggy", "Acolyte Ziggy", "1.0.5")]
    public class AcolyteZiggyPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Assigned at the top of Start and null until then, so anything reaching InstanceLogger
        /// before Start has run gets null back.
        /// </summary>
        internal static AcolyteZiggyPlugin Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gives the static methods, which have no instance of their own, access to the plugin's
        /// BepInEx log source; the null-conditional makes it yield null while Instance is unset.
        /// </summary>
        internal static ManualLogSource InstanceLogger
        {
            get
            {
                return Instance?.Logger;
            }
        }

        /// <summary>
        /// Loaded once in Start from the embedded resource, then read by ReplaceShaders and by
        /// every skin builder, all of which assume it is already set.
        /// </summary>
        private static AssetBundle assetBundle = null;
        /// <summary>
        /// Holds every bundle material whose shader was swapped to the game's HGStandard shader,
        /// keeping a static reference to each one.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Order matters here: Instance must be set before anything can log, and the bundle must be
        /// loaded before the shader swap and before the catalog callback, which may run at once,
        /// reads it.
        /// </summary>
        private void Start()
        {
            // Set first because the skin adders log through InstanceLogger, and the catalog
            // callback registered below can fire during this same call if the catalog is already
            // available.
            Instance = this;

            // Autosave is switched off while binding so the two Bind calls don't each write the
            // config file; autosave is restored afterwards and Save writes both entries at once.
            Config.SaveOnConfigSet = false;
            // Each entry uses the skin's name as its section, an empty key and a default of false;
            // the result is stored in the public static field declared below.
            AcolyteZiggy_DefConfig = Config.Bind("AcolyteZiggy_Def", "", false);
            AcolyteZiggyUnderpant_DefConfig = Config.Bind("AcolyteZiggyUnderpant_Def", "", false);
            Config.SaveOnConfigSet = true;
            // Writes the file once so both entries are present in it even if nothing sets them
            // later.
            Config.Save();

            // The resource name is the assembly's root namespace joined to the embedded file name;
            // GetManifestResourceStream returns null when no resource has that exact name.
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("AcolyteZiggy.lanrenexacolyteziggy"))
            {
                // The bundle is read synchronously, so every LoadAsset call made later in this
                // file can use it straight away.
                assetBundle = AssetBundle.LoadFromStream(s);
            }

            // Skin creation needs BodyCatalog.FindBodyPrefab, so it is handed to the catalog's
            // availability callback, which runs BodyCatalogInit once the catalog is ready, or
            // immediately if it already is.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Registers a MonoMod hook on Language.LoadStrings found by reflection; the delegate's
            // first parameter receives the game's own method so LanguageLoadStrings can call it
            // before adding its tokens.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);
            // Gives the bundle materials used by the skins the game's shader in place of the
            // shader they carry inside the bundle.
            ReplaceShaders();
        }

        /// <summary>
        /// Filled by Config.Bind in Start and null before that; bound under the default skin's
        /// section.
        /// </summary>
        public static BepInEx.Configuration.ConfigEntry<bool> AcolyteZiggy_DefConfig;


        /// <summary>
        /// Filled by Config.Bind in Start and null before that; bound under the underpant skin's
        /// section.
        /// </summary>
        public static BepInEx.Configuration.ConfigEntry<bool> AcolyteZiggyUnderpant_DefConfig;

        /// <summary>
        /// The four paths cover every material the renderer infos below assign: base body, eyes,
        /// extras and the underpant body material.
        /// </summary>
        private static void ReplaceShaders()
        {
            // The first argument is an Addressables key for the game's shader; the remaining
            // arguments are asset paths inside the embedded bundle.
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                 "Assets/AcolyteZiggy/Resources/M_Ziggy_Base.mat",
                 "Assets/AcolyteZiggy/Resources/M_Ziggy_Eyes.mat",
                 "Assets/AcolyteZiggy/Resources/M_Extras.mat",                 "Assets/AcolyteZiggy/Resources/M_Ziggy_Underpant.mat"                 );
        }

        /// <summary>
        /// Loads one shader, then applies it to each named bundle material in the order given;
        /// params lets callers pass any number of material paths.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks until the Addressables load finishes, so the shader object
            // exists before the loop assigns it.
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string materialPath in materialPaths)
            {   
                // A path missing from the bundle makes LoadAsset return null and the next line
                // throw, so the materials after it in the list are not processed.
                Material material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = shader;
                // Keeps a reference to the material after its shader has been changed.
                materialsWithRoRShader.Add(material);
            }
        }

        #region Language
        /// <summary>
        /// Wraps the game's LoadStrings: orig runs first so the game's own strings are loaded, and
        /// only then are the two skin tokens set on the same Language instance, so each language
        /// that loads gets them with this English text.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig(self);

            // These tokens must match the nameToken values the skin builders assign, otherwise the
            // skin names will not resolve to this text.
            self.SetStringByToken("LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME", "Ziggy");
            self.SetStringByToken("LANRENEX_SKIN_ACOLYTEZIGGYUNDERPANT_DEF_NAME", "No Longer Shall I Live In Lies");
        }
        #endregion Language

        #region Skins
        /// <summary>
        /// Runs from the body catalog callback; each adder catches the exceptions thrown while
        /// building or attaching its skin and logs them, so the underpant skin is still attempted
        /// when the default one fails.
        /// </summary>
        private static void BodyCatalogInit()
         {
            // Called first, so on each controller the default skin takes the next free slot; with
            // 2 existing skins it lands at index 2.
            AddAcolyteBodyAcolyteZiggy_DefSkin();

            // Called second, so it lands one slot after the default skin when that one was added,
            // index 3 in the example above.
            AddAcolyteBodyAcolyteZiggyUnderpant_DefSkin();
        }

        #region Default
		/// <summary>
		/// Builds the in-run SkinDef for mdl, the body's model object; skinController must be the
		/// controller on that model, since its first skin becomes the base skin. Each group of
		/// fields is set inside its own TryCatchThrow call carrying the group's name as its label,
		/// and the finished SkinDef is returned to the caller without being attached anywhere.
		/// </summary>
		private static SkinDef CreateAcolyteBodyAcolyteZiggy_DefSkin(GameObject mdl, ModelSkinController skinController)
        {

            // The true argument includes inactive children, so renderers on disabled objects are
            // still found by the name lookups further down.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);

            // Holds paths relative to mdl, built by Util.BuildPrefabTransformPath; the same list
            // is copied into every InsertBones component created below.
            List<string> skinnedRendererPaths = new List<string>();

            foreach (Renderer renderer in renderers)
            {
                // Only skinned renderers are collected, since only they carry bone arrays; every
                // other renderer type is skipped.
                if (renderer is SkinnedMeshRenderer)
                    skinnedRendererPaths.Add(Util.BuildPrefabTransformPath(mdl.transform, renderer.transform));
            }

            // The SkinDef and its SkinDefParams are both created at runtime as ScriptableObjects;
            // linking them right away lets every later group write into skinParams.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // The lobby variant of this skin is given the same name.
            skin.name = "AcolyteZiggy_Def";

            // Resolved through the token LanguageLoadStrings registers, so the two strings must
            // stay identical.
            skin.nameToken = "LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME";


            // Set to the same model object the renderer list and transform paths are taken from.
            skin.rootObject = mdl;


            // The icon path uses backslashes and the SkinMods folder, and must match the asset's
            // name inside the bundle exactly.
            Helpers.TryCatchThrow("Icon", () =>
            {
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\AcolyteZiggy\\Icons\\AcolyteZiggy_DefIcon.png");

            });
            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // Picks the unlockable whose cachedName matches; when no unlockable has that name,
                // FirstOrDefault yields null and unlockableDef stays null.
                skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def => def.cachedName == "Ziggy");

            });
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // The controller's skin at index 0 becomes the only base skin; it is read before
                // the new skin is appended, so an empty skins array is caught by the bounds check
                // rather than picking up this skin.
                skin.baseSkins = new[] {
                
                    Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
                };

            });
            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                // Three activations, each attaching a cloned bundle prefab to one bone of the
                // model: tail on the pelvis, face on the head, hair on the neck. The leading
                // number passed to ThrowIfNull matches the element's index in this array, and the
                // message names the path Transform.Find was given.
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
                                    {

										new SkinDefParams.GameObjectActivation {
                        				// Transform.Find walks the slash-separated path from mdl
                        				// and returns null if any segment is missing; the result
                        				// passes through ThrowIfNull before .gameObject is read.
                        				// The values of 1E-06 and below are effectively zero, so
                        				// the tail sits about 0.14 units along the pelvis's local
                        				// y with no rotation and unit scale.
                        				gameObject = Helpers.ThrowIfNull(0, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/pelvis\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/pelvis")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (6.800116E-16f, 0.1397333f, -4.231316E-10f),
                        				localRotation = new Vector3 (1.909382E-06f, 6.403303E-07f, -2.134435E-07f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.TailBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				// Every skinned renderer path under mdl is handed
                            				// over, not only the body's.
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// A full path from mdl to a bone under the left thigh
                            				// of the base rig; it must be updated whenever the
                            				// model hierarchy changes.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/pelvis/thighL/leg_L_uprTwist02";
											// newBones starts with the cloned prefab's root and
											// then follows first children downward: child0 is the
											// root, child1 its child 0, and so on to child13,
											// fourteen entries in all, so the tail prefab needs a
											// chain thirteen levels deep below its root.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											// What GetChild returns is what gets added, and its
											// out value becomes the parent for the next call, so
											// the order of these calls is the order of the list.
											c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											Transform child7;
											c.newBones.Add(Helpers.GetChild(child6, 0, out child7));
											Transform child8;
											c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
											Transform child9;
											c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
											Transform child10;
											c.newBones.Add(Helpers.GetChild(child9, 0, out child10));
											Transform child11;
											c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
											Transform child12;
											c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
											Transform child13;
											c.newBones.Add(Helpers.GetChild(child12, 0, out child13));
                        				}
                    					)
                    				},

										new SkinDefParams.GameObjectActivation {
                        				gameObject = Helpers.ThrowIfNull(1, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (-4.647882E-08f, -2.887139E-08f, -1.086755E-07f),
                        				localRotation = new Vector3 (270.8426f, 89.99954f, 0f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.FaceBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				// Receives the same renderer paths as the tail
                            				// component.
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// Names the last of the ponytail bones under the head
                            				// in the base rig.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head/ponytail_M/ponytail_M_01/ponytail_M_02/ponytail_M_03/ponytail_M_04/ponytail_M_05";
											// The face bones are read as five branches under the
											// root instead of one chain: branch 4 first (two
											// deep), then branches 0 and 1 (two deep each), then 2
											// and 3 (three deep each), giving 1+2+2+2+3+3 = 13
											// entries. The root therefore needs at least five
											// direct children.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											// Index 4 is taken before indices 0 to 3, so the list
											// order does not follow sibling order.
											c.newBones.Add(Helpers.GetChild(child0, 4, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											// Back to the root for branch 0 once branch 4 is
											// finished.
											c.newBones.Add(Helpers.GetChild(child0, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child0, 1, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											Transform child7;
											// Branches 2 and 3 each go one level deeper than the
											// branches before them.
											c.newBones.Add(Helpers.GetChild(child0, 2, out child7));
											Transform child8;
											c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
											Transform child9;
											c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
											Transform child10;
											c.newBones.Add(Helpers.GetChild(child0, 3, out child10));
											Transform child11;
											c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
											Transform child12;
											c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
                        				}
                    					)
                    				},

										new SkinDefParams.GameObjectActivation {
                        				gameObject = Helpers.ThrowIfNull(2, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (-0.1902004f, 1.341101E-07f, -5.988042E-08f),
                        				localRotation = new Vector3 (338.494f, 357.4302f, 268.6437f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.HairBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				// Receives the same renderer paths as the other two
                            				// components.
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// This path runs through a node named D.FaceBase under
                            				// head, the same name as the face prefab asset
                            				// attached by the entry above, and then through ear
                            				// nodes inside it, so it depends on that hierarchy
                            				// existing on the model under that name.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head/D.FaceBase/D.Ear.R.001/D.Ear.R.002/D.Ear.R.003";
											// The hair bones form one chain of first children: the
											// root plus six descendants, child0 to child6, seven
											// entries.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
                        				}
                    					)
                    				}
                                    };

                });
            // Three entries, each binding a bundle material to a renderer found by exact name
            // among the renderers gathered above; FirstOrDefault takes the first match if names
            // repeat and yields null if none matches.
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
							{

								new CharacterModel.RendererInfo {
								// The eyes entry below differs from this one only by casting
								// two-sided shadows and setting ignoreOverlays; the weapon entry
								// uses the same settings as this one with the extras material.
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Base.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Eyes.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
								ignoreOverlays = true,
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Extras.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							}
                            };
				});
                // Assigns a bundle mesh to each of the same three renderers, looked up by the same
                // names and reported with the same indices 0 to 2 as in the renderer infos.
                Helpers.TryCatchThrow("MeshReplacements", () =>
                {

					skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
							{

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_Ziggy.mesh"),
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyEyes.mesh"),
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyWeapon.mesh"),
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo"))
							}
                            };
                });
                // The last three groups are set to empty arrays rather than left null, so every
                // list on the params object is assigned.
                Helpers.TryCatchThrow("Light Infos", () =>
                {

                    skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
                });
                Helpers.TryCatchThrow("Minion Skin Replacements", () =>
                {

                    skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
                });
                Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
                {

                    skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
                });

			// Returned unattached; the adder appends it to the controller's skins only after every
			// group above has been set.
			return skin;
		}


		/// <summary>
		/// Builds the lobby variant from the display prefab's ModelSkinController object. It sets
		/// the same name, token, icon, unlockable, materials and meshes as the in-run builder, but
		/// every transform path starts at Armature instead of mdlAcolyte/Armature, matching the
		/// hierarchy below this model object.
		/// </summary>
		private static SkinDef CreateAcolyteBodyAcolyteZiggy_DefLobbySkin(GameObject mdl, ModelSkinController skinController)
		{
			// Gathered from the display model, so every renderer reference and path in this
			// SkinDef points into the lobby prefab, not the body prefab.
			Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
			List<string> skinnedRendererPaths = new List<string>();
			foreach (Renderer renderer in renderers)
			{
				if (renderer is SkinnedMeshRenderer)
				{
					skinnedRendererPaths.Add(Util.BuildPrefabTransformPath(mdl.transform, renderer.transform));
				}
			}
			SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
			SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
			skin.skinDefParams = skinParams;
			skin.name = "AcolyteZiggy_Def";
			skin.nameToken = "LANRENEX_SKIN_ACOLYTEZIGGY_DEF_NAME";
			skin.rootObject = mdl;
			Helpers.TryCatchThrow("Icon", () =>
			{
				skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\AcolyteZiggy\\Icons\\AcolyteZiggy_DefIcon.png");
			});
			Helpers.TryCatchThrow("Unlockable Name", () =>
			{
				skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def => def.cachedName == "Ziggy");
			});
			Helpers.TryCatchThrow("Base Skins", () =>
			{
				// Index 0 of the lobby controller's skins, taken before this skin is appended
				// there.
				skin.baseSkins = new[] { Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) };
			});
			Helpers.TryCatchThrow("Game Object Activations", () =>
			{
				skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
										new SkinDefParams.GameObjectActivation {
											// Same offset and rotation as the in-run tail, with
											// the pelvis resolved under Armature directly.
											gameObject = Helpers.ThrowIfNull(0, $"There is no renderer at path \"Armature/ROOT/base/pelvis\"", mdl.transform.Find("Armature/ROOT/base/pelvis")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (6.800116E-16f, 0.1397333f, -4.231316E-10f),
											localRotation = new Vector3 (1.909382E-06f, 6.403303E-07f, -2.134435E-07f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.TailBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// The lobby form of the in-run afterPath, without
												// the leading mdlAcolyte segment.
												c.afterPath = "Armature/ROOT/base/pelvis/thighL/leg_L_uprTwist02";
												// Same fourteen-entry first-child chain as the
												// in-run tail.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
												Transform child7;
												c.newBones.Add(Helpers.GetChild(child6, 0, out child7));
												Transform child8;
												c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
												Transform child9;
												c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
												Transform child10;
												c.newBones.Add(Helpers.GetChild(child9, 0, out child10));
												Transform child11;
												c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
												Transform child12;
												c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
												Transform child13;
												c.newBones.Add(Helpers.GetChild(child12, 0, out child13));
											}
											)
										},

										new SkinDefParams.GameObjectActivation {
											gameObject = Helpers.ThrowIfNull(1, $"There is no renderer at path \"Armature/ROOT/base/stomach/spine/chest/neck/head\"", mdl.transform.Find("Armature/ROOT/base/stomach/spine/chest/neck/head")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (-4.647882E-08f, -2.887139E-08f, -1.086755E-07f),
											localRotation = new Vector3 (270.8426f, 89.99954f, 0f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.FaceBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// Ponytail bone path relative to the display model.
												c.afterPath = "Armature/ROOT/base/stomach/spine/chest/neck/head/ponytail_M/ponytail_M_01/ponytail_M_02/ponytail_M_03/ponytail_M_04/ponytail_M_05";
												// Same thirteen entries in the same branch order as
												// the in-run face: 4, 0, 1, 2, 3.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 4, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child0, 1, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
												Transform child7;
												c.newBones.Add(Helpers.GetChild(child0, 2, out child7));
												Transform child8;
												c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
												Transform child9;
												c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
												Transform child10;
												c.newBones.Add(Helpers.GetChild(child0, 3, out child10));
												Transform child11;
												c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
												Transform child12;
												c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
											}
											)
										},

										new SkinDefParams.GameObjectActivation {
											gameObject = Helpers.ThrowIfNull(2, $"There is no renderer at path \"Armature/ROOT/base/stomach/spine/chest/neck\"", mdl.transform.Find("Armature/ROOT/base/stomach/spine/chest/neck")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (-0.1902004f, 1.341101E-07f, -5.988042E-08f),
											localRotation = new Vector3 (338.494f, 357.4302f, 268.6437f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.HairBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// Also runs through a D.FaceBase node under head,
												// here relative to the display model.
												c.afterPath = "Armature/ROOT/base/stomach/spine/chest/neck/head/D.FaceBase/D.Ear.R.001/D.Ear.R.002/D.Ear.R.003";
												// Seven-entry chain, as in the in-run hair.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											}
											)
										}
				};
			});
			// The three renderer names looked up here must also exist on the display model; a
			// missing one is passed to ThrowIfNull with its index.
			Helpers.TryCatchThrow("Renderer Infos", () =>
			{
				skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Base.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Eyes.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
								ignoreOverlays = true,
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Extras.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							}
							};
			});
			// Uses the same three bundle meshes as the in-run skin, assigned to the display
			// model's renderers.
			Helpers.TryCatchThrow("MeshReplacements", () =>
			{
				skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_Ziggy.mesh"),
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyEyes.mesh"),
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyWeapon.mesh"),
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo"))
							}
				};
			});
            // Empty arrays again, so the lobby params object has every list assigned as well.
            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });
            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {

                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });
            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>

            {
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
			});

			// Returned to the adder, which appends it to the lobby controller.
			return skin;
		}


		/// <summary>
		/// Attaches the default skin first to the body prefab's model and then to the survivor's
		/// lobby display model, in two separate try blocks so an exception in the first still lets
		/// the second run. A return inside the first block, for a missing ModelLocator or
		/// ModelSkinController, leaves the method and skips the lobby part too.
		/// </summary>
		private static void AddAcolyteBodyAcolyteZiggy_DefSkin()
        {

			// Name of the body in BodyCatalog; it is also compared by reference against
			// SurvivorDef.bodyPrefab later on.
			string bodyName = "AcolyteBody";

			// Used only in log messages; the SkinDef's own name is set inside the builders.
			string skinName = "AcolyteZiggy_Def";

            // If no body has this name, the method logs once and stops before both parts.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                // The component that points from the body prefab to its visual model object.
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelLocator) + "\" component");
                    return;
                }

                // A null modelTransform throws here; the general catch below logs it and the
                // method goes on to the lobby part.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                // The conditional guards a missing or destroyed model object, leaving
                // skinController null so the check below reports it.
                ModelSkinController skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelSkinController) + "\" component");
                    return;
                }

                // Built before the array is touched, so an exception from the builder leaves the
                // skins array unchanged.
                SkinDef skinDef = CreateAcolyteBodyAcolyteZiggy_DefSkin(mdl, skinController);

                // Grows the array by one slot: Array.Resize copies the entries into a new array
                // and the ref writes it back to the field. With 4 existing skins the array becomes
                // 5 long and the new skin is stored at index 4.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skinDef;
            }
            catch (FieldException ex)
            {
                // The FieldException's Message is logged as the failing field; when its inner
                // exception is an ElementException, that element's Index and message are logged
                // too.
                if (ex.InnerException is ElementException ex2)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message + ", element: " + ex2.Index);
                    InstanceLogger.LogWarning(ex2.Message);
                    // The inner exception, not the wrapper, is what gets logged as the error.
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    // With no element index available, only the field name and the inner exception
                    // are reported.
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Every other exception, such as a null reference from a missing object, is logged
                // whole.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
            
            // Runs whenever the first block ended normally or through one of its catches.
            try
            {
                // Finds the SurvivorDef whose bodyPrefab is this exact prefab; the lobby skin goes
                // onto its displayPrefab, a separate model with its own skin controller.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                // Without a SurvivorDef, the method returns after the in-run part has already been
                // attempted.
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    return;
                }

                // Searches the display prefab and its descendants; the controller's own GameObject
                // then serves as mdl for the lobby builder.
                ModelSkinController lobbySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!lobbySkinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelSkinController) + "\" component");
                    return;
                }

                // Again built before the array is resized, so a failed build leaves the lobby
                // skins untouched.
                SkinDef skinDef = CreateAcolyteBodyAcolyteZiggy_DefLobbySkin(lobbySkinController.gameObject, lobbySkinController);

                // Appended the same way as the in-run skin; the two controllers give this skin the
                // same index only if their arrays had the same length beforehand.
                Array.Resize(ref lobbySkinController.skins, lobbySkinController.skins.Length + 1);
                lobbySkinController.skins[lobbySkinController.skins.Length - 1] = skinDef;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException ex2)
                {
                    // Same reporting as the in-run handler, with the message marking this as the
                    // lobby skin.
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message + ", element: " + ex2.Index);
                    InstanceLogger.LogWarning(ex2.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Any other failure while adding the lobby skin is logged whole and the method
                // ends.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
		}
        #endregion Default
        #region Underpant
        /// <summary>
        /// Builds the in-run underpant skin; it differs from the default builder only in name,
        /// token, icon and the acolyte_geo material, so a change to bones, offsets or meshes has to
        /// be repeated in all four builders.
        /// </summary>
        private static SkinDef CreateAcolyteBodyAcolyteZiggyUnderpant_DefSkin(GameObject mdl, ModelSkinController skinController)
        {

            // Renderers are gathered from the body model, inactive ones included, exactly as in
            // the default builder.
            Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);

            List<string> skinnedRendererPaths = new List<string>();

            foreach (Renderer renderer in renderers)
            {
                if (renderer is SkinnedMeshRenderer)
                    skinnedRendererPaths.Add(Util.BuildPrefabTransformPath(mdl.transform, renderer.transform));
            }

            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
            skin.skinDefParams = skinParams;

            // A different name from the default skin, so the two remain distinguishable on the
            // same controller.
            skin.name = "AcolyteZiggyUnderpant_Def";

            // Resolved through the second token registered in LanguageLoadStrings.
            skin.nameToken = "LANRENEX_SKIN_ACOLYTEZIGGYUNDERPANT_DEF_NAME";


            skin.rootObject = mdl;


            Helpers.TryCatchThrow("Icon", () =>
            {
                // A separate icon file in the same bundle folder as the default skin's icon.
                skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\AcolyteZiggy\\Icons\\AcolyteZiggyUnderpant_DefIcon.png");

            });
            Helpers.TryCatchThrow("Unlockable Name", () =>
            {
                // Uses the same unlockable lookup as the default skin.
                skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def => def.cachedName == "Ziggy");

            });
            Helpers.TryCatchThrow("Base Skins", () =>
            {
                // The base skin is the controller's index-0 skin, not the default Ziggy skin
                // appended earlier, since that one sits at the end of the array.
                skin.baseSkins = new[] {
                
                    Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0)
                };

            });
            Helpers.TryCatchThrow("Game Object Activations", () =>
            {
                // The same three prefabs, bones and offsets as the default skin.
                skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
                                    {

										new SkinDefParams.GameObjectActivation {
                        				// Same pelvis bone and tail placement as in the default
                        				// skin.
                        				gameObject = Helpers.ThrowIfNull(0, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/pelvis\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/pelvis")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (6.800116E-16f, 0.1397333f, -4.231316E-10f),
                        				localRotation = new Vector3 (1.909382E-06f, 6.403303E-07f, -2.134435E-07f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.TailBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// Identical afterPath to the default skin's tail.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/pelvis/thighL/leg_L_uprTwist02";
											// The fourteen-entry first-child chain again, from
											// child0 down to child13.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											Transform child7;
											c.newBones.Add(Helpers.GetChild(child6, 0, out child7));
											Transform child8;
											c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
											Transform child9;
											c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
											Transform child10;
											c.newBones.Add(Helpers.GetChild(child9, 0, out child10));
											Transform child11;
											c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
											Transform child12;
											c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
											Transform child13;
											c.newBones.Add(Helpers.GetChild(child12, 0, out child13));
                        				}
                    					)
                    				},

										new SkinDefParams.GameObjectActivation {
                        				gameObject = Helpers.ThrowIfNull(1, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (-4.647882E-08f, -2.887139E-08f, -1.086755E-07f),
                        				localRotation = new Vector3 (270.8426f, 89.99954f, 0f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.FaceBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// The same ponytail path as the default skin's face
                            				// entry.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head/ponytail_M/ponytail_M_01/ponytail_M_02/ponytail_M_03/ponytail_M_04/ponytail_M_05";
											// Thirteen entries in branch order 4, 0, 1, 2, 3, as
											// in the default skin.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											c.newBones.Add(Helpers.GetChild(child0, 4, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											c.newBones.Add(Helpers.GetChild(child0, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child0, 1, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											Transform child7;
											c.newBones.Add(Helpers.GetChild(child0, 2, out child7));
											Transform child8;
											c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
											Transform child9;
											c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
											Transform child10;
											c.newBones.Add(Helpers.GetChild(child0, 3, out child10));
											Transform child11;
											c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
											Transform child12;
											c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
                        				}
                    					)
                    				},

										new SkinDefParams.GameObjectActivation {
                        				gameObject = Helpers.ThrowIfNull(2, $"There is no renderer at path \"mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck\"", mdl.transform.Find("mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck")).gameObject,
                        				shouldActivate = false,
                        				spawnPrefabOnModelObject = true,
                        				localPosition = new Vector3 (-0.1902004f, 1.341101E-07f, -5.988042E-08f),
                        				localRotation = new Vector3 (338.494f, 357.4302f, 268.6437f),
                        				localScale = new Vector3 (1f, 1f, 1f),
                        				prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.HairBase.prefab")).WithComponent<InsertBones>(c =>
                        				{
                            				c.rendererPaths.AddRange(skinnedRendererPaths);
                            				// Depends on the same D.FaceBase node under head as
                            				// the default skin's hair entry.
                            				c.afterPath = "mdlAcolyte/Armature/ROOT/base/stomach/spine/chest/neck/head/D.FaceBase/D.Ear.R.001/D.Ear.R.002/D.Ear.R.003";
											// Seven-entry chain from the hair prefab's root.
											Transform child0 = c.transform;
											c.newBones.Add(child0);
											Transform child1;
											c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
											Transform child2;
											c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
											Transform child3;
											c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
											Transform child4;
											c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
											Transform child5;
											c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
											Transform child6;
											c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
                        				}
                    					)
                    				}
                                    };

                });
            Helpers.TryCatchThrow("Renderer Infos", () =>
            {
                // The same three renderers as the default skin; only the first entry's material
                // differs.
                skinParams.rendererInfos = new CharacterModel.RendererInfo[]
							{

								new CharacterModel.RendererInfo {
								// The only material that differs from the default skin; it is one
								// of the four whose shader ReplaceShaders swaps in Start.
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Underpant.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Eyes.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
								ignoreOverlays = true,
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Extras.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							}
                            };
				});
                // The same meshes as the default skin, so the underpant look comes from the
                // material alone.
                Helpers.TryCatchThrow("MeshReplacements", () =>
                {

					skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
							{

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_Ziggy.mesh"),
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyEyes.mesh"),
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyWeapon.mesh"),
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo"))
							}
                            };
                });
                // Empty arrays keep every list on the params object assigned, as in the other
                // builders.
                Helpers.TryCatchThrow("Light Infos", () =>
                {
                    skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
                });
                Helpers.TryCatchThrow("Minion Skin Replacements", () =>
                {

                    skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
                });
                Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>
                {

                    skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
                });

			// Returned to AddAcolyteBodyAcolyteZiggyUnderpant_DefSkin for appending.
			return skin;
		}


		/// <summary>
		/// Lobby counterpart of the underpant builder: paths start at Armature, and the underpant
		/// material is bound to acolyte_geo on the display model.
		/// </summary>
		private static SkinDef CreateAcolyteBodyAcolyteZiggyUnderpant_DefLobbySkin(GameObject mdl, ModelSkinController skinController)
		{
			// Renderers come from the display model, so every reference below points into the
			// lobby prefab.
			Renderer[] renderers = mdl.GetComponentsInChildren<Renderer>(true);
			List<string> skinnedRendererPaths = new List<string>();
			foreach (Renderer renderer in renderers)
			{
				if (renderer is SkinnedMeshRenderer)
				{
					skinnedRendererPaths.Add(Util.BuildPrefabTransformPath(mdl.transform, renderer.transform));
				}
			}
			SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
			SkinDefParams skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
			skin.skinDefParams = skinParams;
			skin.name = "AcolyteZiggyUnderpant_Def";
			skin.nameToken = "LANRENEX_SKIN_ACOLYTEZIGGYUNDERPANT_DEF_NAME";
			skin.rootObject = mdl;
			Helpers.TryCatchThrow("Icon", () =>
			{
				skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\AcolyteZiggy\\Icons\\AcolyteZiggyUnderpant_DefIcon.png");
			});
			Helpers.TryCatchThrow("Unlockable Name", () =>
			{
				skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def => def.cachedName == "Ziggy");
			});
			Helpers.TryCatchThrow("Base Skins", () =>
			{
				// Takes the lobby controller's index-0 skin, read before this skin is appended.
				skin.baseSkins = new[] { Helpers.ThrowIfOutOfBounds(0, "Index 0 is out of bounds of skins array", skinController.skins, 0) };
			});
			Helpers.TryCatchThrow("Game Object Activations", () =>
			{
				skinParams.gameObjectActivations = new SkinDefParams.GameObjectActivation[]
				{
										new SkinDefParams.GameObjectActivation {
											// Pelvis found under Armature directly, with the same
											// placement as the other tails.
											gameObject = Helpers.ThrowIfNull(0, $"There is no renderer at path \"Armature/ROOT/base/pelvis\"", mdl.transform.Find("Armature/ROOT/base/pelvis")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (6.800116E-16f, 0.1397333f, -4.231316E-10f),
											localRotation = new Vector3 (1.909382E-06f, 6.403303E-07f, -2.134435E-07f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.TailBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// Lobby-relative afterPath for the tail.
												c.afterPath = "Armature/ROOT/base/pelvis/thighL/leg_L_uprTwist02";
												// Fourteen-entry chain, matching the other three
												// builders.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
												Transform child7;
												c.newBones.Add(Helpers.GetChild(child6, 0, out child7));
												Transform child8;
												c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
												Transform child9;
												c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
												Transform child10;
												c.newBones.Add(Helpers.GetChild(child9, 0, out child10));
												Transform child11;
												c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
												Transform child12;
												c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
												Transform child13;
												c.newBones.Add(Helpers.GetChild(child12, 0, out child13));
											}
											)
										},

										new SkinDefParams.GameObjectActivation {
											gameObject = Helpers.ThrowIfNull(1, $"There is no renderer at path \"Armature/ROOT/base/stomach/spine/chest/neck/head\"", mdl.transform.Find("Armature/ROOT/base/stomach/spine/chest/neck/head")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (-4.647882E-08f, -2.887139E-08f, -1.086755E-07f),
											localRotation = new Vector3 (270.8426f, 89.99954f, 0f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.FaceBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// Lobby-relative ponytail path.
												c.afterPath = "Armature/ROOT/base/stomach/spine/chest/neck/head/ponytail_M/ponytail_M_01/ponytail_M_02/ponytail_M_03/ponytail_M_04/ponytail_M_05";
												// Thirteen entries in branch order 4, 0, 1, 2, 3.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 4, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child0, 1, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
												Transform child7;
												c.newBones.Add(Helpers.GetChild(child0, 2, out child7));
												Transform child8;
												c.newBones.Add(Helpers.GetChild(child7, 0, out child8));
												Transform child9;
												c.newBones.Add(Helpers.GetChild(child8, 0, out child9));
												Transform child10;
												c.newBones.Add(Helpers.GetChild(child0, 3, out child10));
												Transform child11;
												c.newBones.Add(Helpers.GetChild(child10, 0, out child11));
												Transform child12;
												c.newBones.Add(Helpers.GetChild(child11, 0, out child12));
											}
											)
										},

										new SkinDefParams.GameObjectActivation {
											gameObject = Helpers.ThrowIfNull(2, $"There is no renderer at path \"Armature/ROOT/base/stomach/spine/chest/neck\"", mdl.transform.Find("Armature/ROOT/base/stomach/spine/chest/neck")).gameObject,
											shouldActivate = false,
											spawnPrefabOnModelObject = true,
											localPosition = new Vector3 (-0.1902004f, 1.341101E-07f, -5.988042E-08f),
											localRotation = new Vector3 (338.494f, 357.4302f, 268.6437f),
											localScale = new Vector3 (1f, 1f, 1f),
											prefab = Helpers.ClonePrefab(AcolyteZiggyPlugin.assetBundle.LoadAsset<GameObject>("Assets/AcolyteZiggy/Resources/D.HairBase.prefab")).WithComponent<InsertBones>(c =>
											{
												c.rendererPaths.AddRange(skinnedRendererPaths);
												// Lobby-relative path through the D.FaceBase node
												// under head.
												c.afterPath = "Armature/ROOT/base/stomach/spine/chest/neck/head/D.FaceBase/D.Ear.R.001/D.Ear.R.002/D.Ear.R.003";
												// Seven-entry hair chain.
												Transform child0 = c.transform;
												c.newBones.Add(child0);
												Transform child1;
												c.newBones.Add(Helpers.GetChild(child0, 0, out child1));
												Transform child2;
												c.newBones.Add(Helpers.GetChild(child1, 0, out child2));
												Transform child3;
												c.newBones.Add(Helpers.GetChild(child2, 0, out child3));
												Transform child4;
												c.newBones.Add(Helpers.GetChild(child3, 0, out child4));
												Transform child5;
												c.newBones.Add(Helpers.GetChild(child4, 0, out child5));
												Transform child6;
												c.newBones.Add(Helpers.GetChild(child5, 0, out child6));
											}
											)
										}
				};
			});
			// The renderer names must exist on the display model; a missing one is reported with
			// its index through ThrowIfNull.
			Helpers.TryCatchThrow("Renderer Infos", () =>
			{
				skinParams.rendererInfos = new CharacterModel.RendererInfo[]
				{

								new CharacterModel.RendererInfo {
								// The underpant body material, the same one used by the in-run
								// underpant skin.
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Underpant.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Ziggy_Eyes.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided,
								ignoreOverlays = true,
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							},

								new CharacterModel.RendererInfo {
								defaultMaterial = AcolyteZiggyPlugin.assetBundle.LoadAsset<Material>("Assets/AcolyteZiggy/Resources/M_Extras.mat"),
								defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
								ignoreOverlays = false,
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo")),
								hideOnDeath = false,
								ignoresMaterialOverrides = false
							}
							};
			});
			// The same three meshes as every other builder.
			Helpers.TryCatchThrow("MeshReplacements", () =>
			{
				skinParams.meshReplacements = new SkinDefParams.MeshReplacement[]
				{

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_Ziggy.mesh"),
								renderer = Helpers.ThrowIfNull(0, $"There is no renderer with the name \"acolyte_geo\"", renderers.FirstOrDefault(r => r.name == "acolyte_geo"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyEyes.mesh"),
								renderer = Helpers.ThrowIfNull(1, $"There is no renderer with the name \"acolyte_eyes\"", renderers.FirstOrDefault(r => r.name == "acolyte_eyes"))
							},

								new SkinDefParams.MeshReplacement {
								mesh = AcolyteZiggyPlugin.assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\AcolyteZiggy\\Meshes\\LP_ZiggyWeapon.mesh"),
								renderer = Helpers.ThrowIfNull(2, $"There is no renderer with the name \"Acolyte_Weapon_geo\"", renderers.FirstOrDefault(r => r.name == "Acolyte_Weapon_geo"))
							}
				};
			});
            // Empty arrays, as in the other three builders.
            Helpers.TryCatchThrow("Light Infos", () =>
            {
                skinParams.lightReplacements = Array.Empty<CharacterModel.LightInfo>();
            });
            Helpers.TryCatchThrow("Minion Skin Replacements", () =>
            {

                skinParams.minionSkinReplacements = Array.Empty<SkinDefParams.MinionSkinReplacement>();
            });
            Helpers.TryCatchThrow("Projectile Ghost Replacements", () =>

            {
                skinParams.projectileGhostReplacements = Array.Empty<SkinDefParams.ProjectileGhostReplacement>();
			});

			// Returned to the adder for the lobby controller.
			return skin;
		}


		/// <summary>
		/// Same two-part flow as the default adder, for the underpant skin: the in-run model first,
		/// then the lobby display model, each part in its own try block, with the same early
		/// returns that skip the lobby part.
		/// </summary>
		private static void AddAcolyteBodyAcolyteZiggyUnderpant_DefSkin()
        {

			string bodyName = "AcolyteBody";

			string skinName = "AcolyteZiggyUnderpant_Def";

            // Looked up again by name rather than reused from the default adder, so this adder
            // works on its own.
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                return;
            }

            try
            {
                // A body prefab without a ModelLocator ends the method here, so the lobby part is
                // not attempted.
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelLocator) + "\" component");
                    return;
                }

                // A null modelTransform throws here and is handled by the general catch, after
                // which the lobby part still runs.
                GameObject mdl = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = mdl ? mdl.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelSkinController) + "\" component");
                    return;
                }

                // Built completely before the array is resized, so a build failure leaves skins as
                // it was.
                SkinDef skinDef = CreateAcolyteBodyAcolyteZiggyUnderpant_DefSkin(mdl, skinController);

                // Appends after the default skin if that one was added: with 2 original skins the
                // default is at index 2 and this one at index 3.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skinDef;
            }
            catch (FieldException ex)
            {
                // Reports the failing field and, when an ElementException is inside, the element's
                // index and message.
                if (ex.InnerException is ElementException ex2)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message + ", element: " + ex2.Index);
                    InstanceLogger.LogWarning(ex2.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is logged whole before moving on to the lobby part.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
            
            try
            {
                // Same reference match on bodyPrefab as in the default adder.
                SurvivorDef survivorDef = ContentManager.survivorDefs.FirstOrDefault(d => d.bodyPrefab == bodyPrefab);
                if (!survivorDef)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because SurvivorDef doesn't exist");
                    return;
                }

                // The lobby controller is searched for on the display prefab and its descendants.
                ModelSkinController lobbySkinController = survivorDef.displayPrefab.GetComponentInChildren<ModelSkinController>();
                if (!lobbySkinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\" because it doesn't have \"" + nameof(ModelSkinController) + "\" component");
                    return;
                }

                SkinDef skinDef = CreateAcolyteBodyAcolyteZiggyUnderpant_DefLobbySkin(lobbySkinController.gameObject, lobbySkinController);

                // Appended after the default lobby skin when that one was added.
                Array.Resize(ref lobbySkinController.skins, lobbySkinController.skins.Length + 1);
                lobbySkinController.skins[lobbySkinController.skins.Length - 1] = skinDef;
            }
            catch (FieldException ex)
            {
                if (ex.InnerException is ElementException ex2)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message + ", element: " + ex2.Index);
                    InstanceLogger.LogWarning(ex2.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
                else
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                    InstanceLogger.LogWarning("Field causing issue: " + ex.Message);
                    InstanceLogger.LogError(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Logged whole; nothing else runs after this in the method.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" lobby skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(ex);
            }
		}
        #endregion Underpant
        #endregion Skins
    }
}
