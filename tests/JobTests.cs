using System;
using System.IO;
using System.Linq;
using LilithPaladin;
using PaladinMod;
using PaladinMod.Modules;
using RoR2;
using UnityEngine;
using Xunit;

// The stand-ins hold static state: the tests share one class, so they run one at a time.
public class JobTests
{
    private readonly StringWriter log = new StringWriter();
    private readonly PaladinPlugin paladin = new GameObject("Manager").AddComponent<PaladinPlugin>();
    private readonly GameObject body, model;
    private readonly Renderer[] renderers;

    public JobTests()
    {
        // Debug.Log and LogError write to the console, so this captures every log line, with
        // errors prefixed by [Error].
        Console.SetOut(log);
        // The availability is a static struct whose MakeAvailable leaves it available and keeps
        // its queued callbacks. Without this reset, a callback queued now would run at once,
        // before Init, and earlier tests' callbacks would run again.
        BodyCatalog.availability = default;
        paladin.Start();
        body = PaladinPlugin.characterPrefab;
        model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
        // Start parents meshCape, meshPaladin, meshSword and meshShield in that order, and the
        // model has no renderer of its own, so renderers[1] is meshPaladin and renderers[2] is
        // meshSword.
        renderers = model.GetComponentsInChildren<Renderer>();
    }

    // As the host does, after the Paladin mod's start: the game's shader, the plug-in's start,
    // then the catalog's start-up.
    private SkinDef[] Boot()
    {
        new Shader("Hopoo Games/Deferred/Standard");
        paladin.gameObject.AddComponent<LilithPaladinPlugin>().Start();
        BodyCatalog.Init(new[] { body });
        return model.GetComponent<ModelSkinController>().skins;
    }

    [Fact]
    public void StartGivesBothMaterialsTheDeferredShader()
    {
        Boot();
        var shader = Shader.Find("Hopoo Games/Deferred/Standard");
        Assert.NotNull(shader);
        Assert.Same(shader, LilithPaladinPlugin.Assets.LoadAsset<Material>("Assets/Resources/matBody.mat").shader);
        Assert.Same(shader, LilithPaladinPlugin.Assets.LoadAsset<Material>("Assets/Resources/matSword.mat").shader);
    }

    [Fact]
    public void CatalogReadyAddsTheSkinToControllerAndCatalog()
    {
        var skins = Boot();
        var lilith = skins.Last();
        // Init copied the controller's skins before making the catalog available, so the new skin
        // appears here only if the plug-in also updates the catalog once it is available.
        Assert.Equal(new[] { "skinPaladinDefault", "PALADINBODY_LILITH_SKIN_NAME" }, BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)).Select(s => s.name));
        Assert.Same(skins[0], lilith.baseSkins.Single());
        Assert.Equal("LilithIcon", lilith.icon.name);
        Assert.Equal(new[] { renderers[1], renderers[2] }, lilith.rendererInfos.Select(i => i.renderer));
        Assert.Equal(new[] { "matBody", "matSword" }, lilith.rendererInfos.Select(i => i.defaultMaterial.name));
        Assert.Equal(new[] { renderers[1], renderers[2] }, lilith.meshReplacements.Select(m => m.renderer));
        Assert.Equal(new[] { "chr034", "meshSword" }, lilith.meshReplacements.Select(m => m.mesh.name));
        var ghost = lilith.projectileGhostReplacements.Single();
        Assert.Same(Projectiles.swordBeamProjectile, ghost.projectilePrefab);
        var light = ghost.projectileGhostReplacementPrefab.GetComponent<Light>();
        Assert.Equal((0.5f, 0f, 1f, 0.9f), (light.color.r, light.color.g, light.color.b, light.intensity));
        Assert.DoesNotContain("[Error]", log.ToString());
        // A SkinDef made with its fields unset fails in Awake and logs an error, which shows that
        // the check above would catch a skin built that way.
        ScriptableObject.CreateInstance<SkinDef>();
        Assert.Contains("[Error]", log.ToString());
    }

    [Fact]
    public void CatalogReadyRegistersNameSkinInfoAndResponse()
    {
        var lilith = Boot().Last();
        Assert.Equal("Lilith", Language.GetString(lilith.nameToken));
        Assert.Equal(2, Effects.skinInfos.Length);
        Assert.Equal((lilith.nameToken, PaladinMod.Modules.Assets.hitFXPurple, PaladinMod.Modules.Assets.spinningSlashEmpoweredFXPurple), (Effects.skinInfos[1].skinName, Effects.skinInfos[1].hitEffect, Effects.skinInfos[1].empoweredSpinSlashEffect));
        Assert.Equal(Skins.paladinCSSEffect.greenBoss, Skins.cssSkinChangeResponses[lilith]);
    }

    [Fact]
    public void WithoutThePaladinBodyTheFailureIsLoggedAndNothingRegistered()
    {
        // The body field still holds the prefab, so Init still catalogs it, while
        // PaladinPlugin.characterPrefab reads null.
        PaladinPlugin.characterPrefab = null;
        // The responses dictionary is static and shared across tests, so the count is compared
        // instead of being expected to be empty.
        var responses = Skins.cssSkinChangeResponses.Count;
        Assert.Single(Boot());
        Assert.Contains("FAILED TO ADD LILITH PALADIN\n[Error] System.NullReferenceException", log.ToString());
        Assert.Single(BodyCatalog.GetBodySkins(0));
        Assert.Single(Effects.skinInfos);
        Assert.Equal(responses, Skins.cssSkinChangeResponses.Count);
    }

    [Fact]
    public void ARendererNameTheModelLacksFallsBackToTheFirstRenderer()
    {
        // Renaming the component renames its GameObject, so no renderer is named meshSword and the
        // sword's entries fall back to renderers[0], meshCape.
        renderers[2].name = "meshBlade";
        var lilith = Boot().Last();
        Assert.Equal(new[] { renderers[1], renderers[0] }, lilith.rendererInfos.Select(i => i.renderer));
        Assert.Equal(new[] { renderers[1], renderers[0] }, lilith.meshReplacements.Select(m => m.renderer));
    }
}
