// Stand-in for the Paladin mod (com.rob.Paladin), which can't be had here: only the members that
// the plug-in, the example and the other stand-ins call.
using System.Collections.Generic;
using BepInEx;
using R2API;
using RoR2;
using UnityEngine;
using PaladinMod.Modules;

namespace PaladinMod
{
    public class PaladinPlugin : BaseUnityPlugin
    {
        public static GameObject characterPrefab;

        // The mod's own start: the Paladin's body with its model and default skin, its skin info
        // and its sword beam.
        public void Start()
        {
            var model = new GameObject("mdlPaladin");
            foreach (var meshName in new[] { "meshCape", "meshPaladin", "meshSword", "meshShield" })
                new GameObject(meshName).AddComponent<Renderer>().gameObject.transform.SetParent(model.transform);
            var defaultSkin = new SkinDef { name = "skinPaladinDefault", nameToken = "PALADINBODY_DEFAULT_SKIN_NAME", rootObject = model, rendererInfos = new CharacterModel.RendererInfo[0] };
            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
            characterPrefab = new GameObject("RobPaladinBody");
            characterPrefab.AddComponent<ModelLocator>().modelTransform = model.transform;
            LanguageAPI.Add(defaultSkin.nameToken, "Default");
            Effects.skinInfos = new[] { new Effects.PaladinSkinInfo { skinName = defaultSkin.nameToken, passiveEffectName = "SwordActiveEffect", swingSoundString = "PaladinSwing", eyeTrailColor = new Color(1f, 0.8f, 0f) } };
            Projectiles.swordBeamProjectile = new GameObject("PaladinSwordBeam");
        }
    }
}

namespace PaladinMod.Modules
{
    public static class Projectiles
    {
        public static GameObject swordBeamProjectile;

        // A new copy of the sword beam's ghost, its light in the given colour and intensity.
        public static GameObject CloneAndColorSwordBeam(Color color, float intensity)
        {
            var ghost = new GameObject("PaladinSwordBeamGhost(Clone)");
            var light = ghost.AddComponent<Light>();
            light.color = color;
            light.intensity = intensity;
            return ghost;
        }
    }

    public static class Assets
    {
        public static GameObject hitFXPurple = new GameObject("ImpactPaladinPurple");
        public static GameObject swordSwingPurple = new GameObject("PaladinSwingPurple");
        public static GameObject spinningSlashFXPurple = new GameObject("SpinningSlashPurple");
        public static GameObject spinningSlashEmpoweredFXPurple = new GameObject("SpinningSlashEmpoweredPurple");
    }

    public static class Effects
    {
        public static PaladinSkinInfo[] skinInfos;

        public struct PaladinSkinInfo
        {
            public string skinName, passiveEffectName, swingSoundString;
            public bool isWeaponBlunt;
            public GameObject hitEffect, swingEffect, spinSlashEffect, empoweredSpinSlashEffect;
            public Color eyeTrailColor;
        }
    }

    public static class Skins
    {
        public enum paladinCSSEffect { greenBoss }

        // The effect that the character select plays for a skin.
        public static readonly Dictionary<SkinDef, paladinCSSEffect> cssSkinChangeResponses = new Dictionary<SkinDef, paladinCSSEffect>();

        public static void AddCSSSkinChangeResponse(SkinDef skin, paladinCSSEffect effect) => cssSkinChangeResponses[skin] = effect;
    }
}
