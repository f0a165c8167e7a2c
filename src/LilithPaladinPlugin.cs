/*
 * Adds a "Lilith" skin to the Paladin character body from a separate mod. Start sets the static
 * Instance, loads the embedded asset bundle and swaps shaders on its materials, then waits for the
 * body catalog before building the skin. The skin is appended both to the model's
 * ModelSkinController and to the catalog's private per-body skin arrays. It is then registered
 * with Paladin's language token, skin-info table and character-select effect. A temporary hook on
 * SkinDef.Awake stays in place only while the skin is built.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using R2API;
using R2API.Utils;
using RoR2;
using UnityEngine;
using PaladinMod;
using PaladinMod.Modules;
using static PaladinMod.Modules.Effects;
using MonoMod.RuntimeDetour;

namespace LilithPaladin
{
    /// <summary>
    /// The hard dependency makes the Paladin plugin load first, so PaladinPlugin.characterPrefab
    /// and Paladin's asset and effect fields can be read in AddSkin.
    /// </summary>
    [BepInPlugin(ModGuid, ModName, ModVer)]
    [BepInDependency("com.rob.Paladin", BepInDependency.DependencyFlags.HardDependency)]
    [R2APISubmoduleDependency(new string[]
    {
        "LanguageAPI"
    })]

    public class LilithPaladinPlugin : BaseUnityPlugin
    {
        public const string ModVer = "1.0.3";
        public const string ModName = "LilithPaladin";
        public const string ModGuid = "com.BrareDor.LilithPaladin";

        public static AssetBundle Assets;
        public static LilithPaladinPlugin Instance { get; private set; }

        private static SkinDef skinDefLilith;

        // The order of these steps matters: Assets must be loaded before ReplaceShaders and
        // AddSkin read from it, and Instance must be set before BodyCatalogReady builds the hook
        // delegate from Instance.Nothing.
        public void Start()
        {
            Instance = this;

            LoadAssets();
            ReplaceShaders();

            // BodyCatalogReady is deferred until the catalog is available, because AddSkin needs
            // FindBodyIndex and the catalog's skin arrays.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogReady);
        }

        internal static void LoadAssets()
        {
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LilithPaladin.lilithpaladinbundle"))
            {
                Assets = AssetBundle.LoadFromStream(assetStream);
            }
        }

        // The list only keeps references to the materials whose shaders were replaced; nothing in
        // this class reads it back.
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        private static void ReplaceShaders()
        {
            // These are the same asset paths that AddSkin later loads as the rendererInfos'
            // default materials, so those renderers get the swapped shader.
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/matBody.mat", "Hopoo Games/Deferred/Standard"));
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/Resources/matSword.mat", "Hopoo Games/Deferred/Standard"));
        }

        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var mat = Assets.LoadAsset<Material>(materialPath);
            mat.shader = Shader.Find(shaderName);
            return mat;
        }

        private static void BodyCatalogReady()
        {
            // While the hook is applied, every SkinDef.Awake call is sent to Nothing, which never
            // invokes orig. The Awake that ScriptableObject.CreateInstance triggers in AddSkin
            // therefore skips the original body. Undo restores normal Awake for SkinDefs created
            // later.
            var skinDefAwakeHook = new Hook(
                typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance),
                new Action<Action<SkinDef>, SkinDef>(Instance.Nothing)
            );
            skinDefAwakeHook.Apply();

            AddSkin();

            skinDefAwakeHook.Undo();
        }

        private void Nothing(Action<SkinDef> orig, SkinDef self)
        {

        }

        // Any exception inside AddSkin is caught and logged. The static skinDefLilith is assigned
        // only near the end, so a failure leaves it null and skips the registration steps.
        private static void AddSkin()
        {
            try
            {
                var paladinBodyPrefab = PaladinPlugin.characterPrefab;
                var modelLocator = paladinBodyPrefab.GetComponent<ModelLocator>();
                var modelTransform = modelLocator.modelTransform.gameObject;
                var skinController = modelTransform.GetComponent<ModelSkinController>();

                var childrenRenderers = modelTransform.GetComponentsInChildren<Renderer>();

                // If no renderer has a matching name, the index stays 0 and the first renderer is
                // used. If several renderers match, the last one wins. For example, with renderers
                // [meshSword, meshPaladin], the Paladin index becomes 1 and the sword index
                // becomes 0.
                var indexForPaladinMesh = 0;
                var indexForSwordMesh = 0;

                foreach (var r in childrenRenderers)
                {
                    if (r.name == "meshPaladin")
                    {
                        indexForPaladinMesh = Array.IndexOf(childrenRenderers, r);
                        UnityEngine.Debug.Log($"meshPaladin has index {indexForPaladinMesh}.");
                    }

                    if (r.name == "meshSword")
                    {
                        indexForSwordMesh = Array.IndexOf(childrenRenderers, r);
                        UnityEngine.Debug.Log($"meshSword has index {indexForSwordMesh}.");
                    }
                }

                // The existing first skin becomes the base skin. An empty skins array throws here,
                // which lands in the catch block.
                SkinDef defaultSkin = skinController.skins[0];

                SkinDef skinDefLilith = ScriptableObject.CreateInstance<SkinDef>();
                skinDefLilith.icon = Assets.LoadAsset<Sprite>("Assets/Resources/LilithIcon.png");
                skinDefLilith.name = "PALADINBODY_LILITH_SKIN_NAME";
                skinDefLilith.nameToken = "PALADINBODY_LILITH_SKIN_NAME";
                skinDefLilith.rootObject = modelTransform;

                skinDefLilith.baseSkins = new SkinDef[]
                {
                    defaultSkin
                };
                skinDefLilith.unlockableDef = null;
                skinDefLilith.gameObjectActivations = new SkinDef.GameObjectActivation[]
                {

                };
                skinDefLilith.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Assets.LoadAsset<Material>("Assets/Resources/matBody.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = childrenRenderers[indexForPaladinMesh]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Assets.LoadAsset<Material>("Assets/Resources/matSword.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = childrenRenderers[indexForSwordMesh]
                    }
                };

                // Each mesh replacement targets the same renderer as its rendererInfo, so body and
                // sword both get a new mesh and a new material.
                skinDefLilith.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = Assets.LoadAsset<Mesh>(@"Assets\SkinMods\LilithPaladin\Meshes\chr034.mesh"),
                        renderer = childrenRenderers[indexForPaladinMesh]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Assets.LoadAsset<Mesh>(@"Assets\SkinMods\LilithPaladin\Meshes\meshSword.mesh"),
                        renderer = childrenRenderers[indexForSwordMesh]
                    }
                };
                skinDefLilith.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                {

                };

                // The sword-beam projectile gets a recolored ghost while this skin is active; the
                // tint and alpha are passed to Paladin's clone helper.
                skinDefLilith.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                {
                    new SkinDef.ProjectileGhostReplacement
                    {
                        projectilePrefab = PaladinMod.Modules.Projectiles.swordBeamProjectile,
                        projectileGhostReplacementPrefab = PaladinMod.Modules.Projectiles.CloneAndColorSwordBeam(new Color(0.5f, 0f, 1f), 0.9f),
                    }
                };

                // Array.Resize allocates a new array and copies the old entries. A controller with
                // 3 skins gets a 4-element array, and the new skin goes in index 3.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skinDefLilith;


                BodyIndex bodyIndex = BodyCatalog.FindBodyIndex(paladinBodyPrefab);

                // BodyCatalog keeps its own per-body skin arrays, separate from the
                // ModelSkinController. After the resize above, the controller holds a new array,
                // so the catalog entry must be pointed at it or the catalog would not list the
                // added skin.
                SkinDef[][] skins = (typeof(BodyCatalog).GetField("skins", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) as SkinDef[][]);

                skins[(int)bodyIndex] = skinController.skins;
                // This stores the outer array back into the private static field after its entry
                // for this body index was replaced.
                typeof(BodyCatalog).GetField("skins", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, skins);

                // The local variable shadows this static field, so the class name qualifies the
                // assignment. OnSkinAdded reads only the static field.
                LilithPaladinPlugin.skinDefLilith = skinDefLilith;

                OnSkinAdded();

                UnityEngine.Debug.Log("ADDED LILITH PALADIN SUCCESSFULLY");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("FAILED TO ADD LILITH PALADIN");
                UnityEngine.Debug.LogError(e);
            }
        }

        private static void OnSkinAdded()
        {
            // Unity's object truthiness check: registration runs only if a live SkinDef was
            // stored.
            if (skinDefLilith)
            {
                LanguageAPI.Add("PALADINBODY_LILITH_SKIN_NAME", "Lilith");

                AddSkinInfo();

                // This ties the skin to one of Paladin's character-select effects, which plays
                // when the skin is picked.
                PaladinMod.Modules.Skins.AddCSSSkinChangeResponse(skinDefLilith, PaladinMod.Modules.Skins.paladinCSSEffect.greenBoss);
                
            }
        }

        // The skin info is matched to the skin through the same name token used for nameToken, and
        // it supplies the hit, swing and spin-slash effects and the eye-trail color.
        private static void AddSkinInfo()
        {
            PaladinSkinInfo purpleSkinInfo = new PaladinSkinInfo
            {
                skinName = "PALADINBODY_LILITH_SKIN_NAME",
                passiveEffectName = "SwordActiveEffectPurple",
                swingSoundString = "PaladinSwing",
                isWeaponBlunt = false,
                hitEffect = PaladinMod.Modules.Assets.hitFXPurple,
                swingEffect = PaladinMod.Modules.Assets.swordSwingPurple,
                spinSlashEffect = PaladinMod.Modules.Assets.spinningSlashFXPurple,
                empoweredSpinSlashEffect = PaladinMod.Modules.Assets.spinningSlashEmpoweredFXPurple,
                eyeTrailColor = new Color(0.25f, 0.00f, 0.50f)
            };
            // The entry is appended to Paladin's shared table. If the table held 5 entries, the
            // new info is written at index 5 of the 6-element array.
            var oldLength = PaladinMod.Modules.Effects.skinInfos.Length;
            Array.Resize(ref PaladinMod.Modules.Effects.skinInfos, oldLength + 1);
            PaladinMod.Modules.Effects.skinInfos[oldLength] = purpleSkinInfo;
        }
    }
}
