/*
 * Holds a list of ScriptableObject assets; NaughtyAttributes' Expandable lets each referenced
 * asset be edited inline in the inspector.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class ApplicationScriptables : ScriptableObject
    {
        [Expandable] public ScriptableObject[] scriptableObjects;
    }
}
