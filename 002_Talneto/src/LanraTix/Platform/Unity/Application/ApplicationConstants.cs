/*
 * Holds mutable static application settings: a name and build number with default strings, plus
 * sprites and scene names that stay null until assigned.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    public static class ApplicationConstants
    {
        #region Constants
        public static string AppName = "Your Application Name";
        public static string BuildNumber = "1.0.0.0";

        public static Sprite AppIcon;
        public static Sprite ApplicationInfo;

        public static string SignInScene;
        public static string RoomScene;
        public static string TutorialScene;
        #endregion
    }
}
