/*
 * Lists layout option GameObjects assigned in the Unity inspector, with no behavior of its own.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Layouts;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Configurations
{
    public class LanraTixLayoutConfiguration : MonoBehaviour
    { 
        public List<GameObject> ConfigurationOptions;

    }
}
