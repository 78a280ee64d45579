/*
 * Checks free disk space on the drive that holds a given path. The work runs on the thread pool
 * and returns tasks, so callers can await it without blocking the main thread.
 */
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Assets.Talneto.LanraTixPlatform.Platform.Core.Utils
{
    using System;
    using System.Threading.Tasks;
    using System.IO;

    public static class DiskUtil
    {
        /// <summary>
        /// Converts bytes to gigabytes using powers of 1024; for example, 5368709120 bytes gives
        /// 5.0. Exceptions surface through the returned task.
        /// </summary>
        public static Task<float> GetFreeSpaceGB(string path)
        {
            return Task.Run(() =>
            {
                var freeBytes = GetFreeSpaceBytes(path);
                var freeGB = freeBytes / 1024f / 1024f / 1024f;
                return freeGB;
            });
        }

        private static long GetFreeSpaceBytes(string path)
        {
            // A relative path is first resolved against the current directory; its root, such as
            // "C:\" or "/", then selects the drive.
            var root = Path.GetPathRoot(Path.GetFullPath(path));
            var drive = new DriveInfo(root);
            return drive.AvailableFreeSpace;
        }

        public static Task<bool> HasEnoughFreeSpace(string path, long requiredBytes)
        {
            return Task.Run(() =>
            {
                try
                {
                    var freeBytes = GetFreeSpaceBytes(path);
                    return freeBytes >= requiredBytes;
                }
                catch (Exception ex)
                {
                    DebugTools.LogWarning($"Disk space check failed: {ex.Message}");
                    // If the check itself fails, the method reports enough space so the caller
                    // proceeds.
                    return true;
                }
            });
        }
    }

}
