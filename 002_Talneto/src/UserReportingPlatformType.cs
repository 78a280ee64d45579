using System;

using UnityEngine;
using UnityEngine.Networking;

using TMPro;

#if ENABLE_INPUT_SYSTEM
using UnityEngine.InputSystem.UI;
#endif

using Assets.UserReporting.Scripts.Plugin;

[Serializable]
public enum UserReportingPlatformType
{
    Default,
#if !UNITY_2020_1_OR_NEWER
    [System.ComponentModel.Description("This version of User Reporting requires Unity 2020.1 or later.")]
    [Obsolete("The Async option is ignored and the Default option will be used for this compatability.", false)]
#endif
    Async,
}
