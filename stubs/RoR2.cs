// Stand-in for the game, which can't be had here: only the members that the plug-in, the example
// and the other stand-ins call.
using System;
using System.Linq;
using R2API;
using UnityEngine;

namespace RoR2
{
    public enum BodyIndex { None = -1 }

    public struct ResourceAvailability
    {
        private bool available;
        private Action onAvailable;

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
            onAvailable?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        public static ResourceAvailability availability;

        private static GameObject[] bodyPrefabs;
        private static SkinDef[][] skins;

        // The game's start-up: copies each body's skins from its ModelSkinController, then makes
        // the catalog available.
        public static void Init(GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            skins = prefabs.Select(p => p.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins.ToArray()).ToArray();
            availability.MakeAvailable();
        }

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);

        public static SkinDef[] GetBodySkins(BodyIndex bodyIndex) => skins[(int)bodyIndex];
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }

    public class UnlockableDef : ScriptableObject { }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        internal CharacterModel.RendererInfo[] bakedRendererInfos;

        public struct GameObjectActivation { }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement { }

        public struct ProjectileGhostReplacement
        {
            public GameObject projectilePrefab;
            public GameObject projectileGhostReplacementPrefab;
        }

        // Sets the skin up when it is made, from its base skins' renderer infos and its own; it
        // fails on a skin whose fields are still unset.
        private void Awake() => bakedRendererInfos = baseSkins.SelectMany(s => s.rendererInfos).Concat(rendererInfos).ToArray();
    }

    public static class Language
    {
        public static string GetString(string token) => LanguageAPI.strings.TryGetValue(token, out var text) ? text : token;
    }
}
