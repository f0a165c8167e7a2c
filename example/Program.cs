// Does the host's part, in its order, then lists the Paladin's skins as the character select does.
using System;
using System.Linq;
using LilithPaladin;
using PaladinMod;
using PaladinMod.Modules;
using RoR2;
using UnityEngine;

// The shader must exist before the plug-ins start, since Shader.Find only returns shaders that
// have already been constructed.
new Shader("Hopoo Games/Deferred/Standard");
var manager = new GameObject("BepInEx_Manager");
// The Paladin mod starts first, so its body, default skin and skin info are in place when the
// Lilith plug-in starts.
manager.AddComponent<PaladinPlugin>().Start();
manager.AddComponent<LilithPaladinPlugin>().Start();
var body = PaladinPlugin.characterPrefab;
// Init copies each body's controller skins and then makes the catalog available, which runs any
// callbacks queued while it was not available.
BodyCatalog.Init([body]);

string Rgb(Color c) => $"({c.r}, {c.g}, {c.b})";
foreach (var skin in BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body)))
{
    Console.WriteLine($"{Language.GetString(skin.nameToken)}: icon {skin.icon?.name}");
    foreach (var r in skin.rendererInfos)
        Console.WriteLine($"  renderer {r.renderer.name}: material {r.defaultMaterial.name}, shader {r.defaultMaterial.shader?.name}");
    // A skin that sets no mesh or ghost replacements leaves these arrays null, hence the empty
    // fallback.
    foreach (var m in skin.meshReplacements ?? [])
        Console.WriteLine($"  mesh {m.renderer.name}: {m.mesh.name}");
    foreach (var g in skin.projectileGhostReplacements ?? [])
        Console.WriteLine($"  ghost for {g.projectilePrefab.name}: {g.projectileGhostReplacementPrefab.name}, colour {Rgb(g.projectileGhostReplacementPrefab.GetComponent<Light>().color)}");
    foreach (var i in Effects.skinInfos.Where(i => i.skinName == skin.nameToken))
        Console.WriteLine($"  effects: passive {i.passiveEffectName}, hit {i.hitEffect?.name}, swing {i.swingEffect?.name}, eyes {Rgb(i.eyeTrailColor)}");
    Console.WriteLine($"  character select: {(Skins.cssSkinChangeResponses.TryGetValue(skin, out var effect) ? effect : "none")}");
}
