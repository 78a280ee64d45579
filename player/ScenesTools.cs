// The tools' parts of the scenes (area D): the settings assets they read, filled as Unity deserializes the authored ones,
// and the room's head camera.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void ToolParts(BaseInstaller baseInstaller)
        {
            var assets = baseInstaller.Scriptables.scriptableObjects.ToList();
            if (!assets.OfType<DisplaySettings>().Any()) assets.Add(Asset<DisplaySettings>());
            // The free Explorer licence every user holds until a licence is fetched: no modelling, timeline or presentations.
            foreach (var licence in assets.OfType<LicenseSettings>())
                if (licence.LicenseConfigurationsReadOnly.Count == 0)
                    Set(licence, "LicenseConfigurations", new List<LicenseSettings.LicenseConfiguration> { new() { LicenseType = LicenseType.Explorer } });
            foreach (var asset in assets.OfType<PlacementSettings>().Concat<ScriptableObject>(assets.OfType<DefaultVisibilitySettings>())) Serialized(asset);
            baseInstaller.Scriptables.scriptableObjects = assets.ToArray();
        }

        private static void RoomToolParts(ProjectInstaller installer)
        {
            // The user's head camera, which the tools take their ray origin from.
            if (Camera.main == null) new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }

        // A serialized plain class field is never null in Unity: it holds its default values.
        private static void Serialized(object asset)
        {
            foreach (var f in asset.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(asset) == null && f.FieldType.IsClass && f.FieldType.GetConstructor(Type.EmptyTypes) != null && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(asset, Activator.CreateInstance(f.FieldType));
        }
    }
}
