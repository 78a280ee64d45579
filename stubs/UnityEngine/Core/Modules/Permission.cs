// Stand-in for UnityEngine.Android.Permission (Unity engine): not an Android device, so no permission is granted.
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";

        public static bool HasUserAuthorizedPermission(string permission) => false;
        public static void RequestUserPermission(string permission) { }
        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks) => callbacks?.Deny(permission);
    }
}
