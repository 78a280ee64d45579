/*
 * Packs a folder into an in-memory zip stream, with an option to leave out .meta files. It also
 * extracts zip data from a stream or a file into a folder that is wiped and recreated first.
 * Packing runs on a worker thread through Task.Run and returns the stream rewound to its start,
 * while extraction is synchronous and reports failure as a boolean.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class ZipUtlility
    {
        public async Task<Stream> ZipFilesWithoutMetaFiles(string folderPath)
        {
            Stream zipStream = new MemoryStream();
            
            await Task.Run(() =>
            {
                var fastZip = new FastZip();

                var filter = new MetaFilter();

                // Packs recursively; the trailing true leaves the memory stream open so it can be
                // rewound afterwards.
                fastZip.CreateZip(zipStream, folderPath, true, filter, null, true);
            });

            // Rewound so that readers start at the first byte.
            zipStream.Position = 0;
            return zipStream;
        }
        
        public async Task<Stream> ZipFiles(string folderPath)
        {
            Stream zipStream = new MemoryStream();
            
            await Task.Run(() =>
            {
                var fastZip = new FastZip();
                
                fastZip.CreateZip(zipStream, folderPath, true, (string)null, (string)null, true);  
            });
            
            zipStream.Position = 0;
            return zipStream;
        }

        public bool UnZipFiles(Stream fileStream, string destFolderPath)
        {
            bool hasSucceeded = true;

            var events = new FastZipEvents();

            // Any file or directory failure reported by the extractor makes the result false.
            events.FileFailure += (_, __) => hasSucceeded = false;
            events.DirectoryFailure += (_, __) => hasSucceeded = false;
            
            // Overwrites every existing file without asking, since the confirm delegate always
            // returns true.
            PrepareZip(destFolderPath, events).ExtractZip(fileStream, destFolderPath, FastZip.Overwrite.Always, x => true, null,
                null, true, true);

            return hasSucceeded;
        }

        public bool UnZipFiles(string filePath, string destFolderPath)
        {
            bool hasSucceeded = true;

            var events = new FastZipEvents();

            events.FileFailure += (_, __) => hasSucceeded = false;
            events.DirectoryFailure += (_, __) => hasSucceeded = false;
            
            PrepareZip(destFolderPath, events).ExtractZip(filePath, destFolderPath, FastZip.Overwrite.Always, x => true, null,
                null, true);

            return hasSucceeded;
        }

        /// <summary>
        /// Deletes the destination folder and everything in it before extraction starts.
        /// </summary>
        private FastZip PrepareZip(string destFolderPath, FastZipEvents events)
        {
            if (Directory.Exists(destFolderPath))
            {
                Directory.Delete(destFolderPath, true);
            }

            Directory.CreateDirectory(destFolderPath);

            return new FastZip(events);
        }
        
        private class MetaFilter : ICSharpCode.SharpZipLib.Core.IScanFilter
        {
            public bool IsMatch(string name)
            {
                // A plain substring test, so both "a.meta" and "a.metadata.json" are excluded,
                // wherever ".meta" appears in the path.
                return !name.Contains(".meta");
            }
        }
    }
}
