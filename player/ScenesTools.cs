// The tools' parts of the scenes (area D): the settings assets they read, filled as Unity deserializes the authored ones.
using System;
using System.Linq;
using System.Reflection;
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
