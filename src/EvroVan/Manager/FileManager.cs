/*
 * Reads, writes and deletes files under a Storage folder in Unity's persistent data path, taking
 * paths relative to that folder. Every method catches exceptions and logs them: reads return null,
 * writes return false and deletes just stop, so callers learn of failure only through those return
 * values. Writes first create any missing parent folders and then replace the whole file as UTF-8.
 */
using EvroVan.Manager.Resource;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace EvroVan.Manager
{
    public static class FileManager
    {
        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        private readonly static string fileStoragePathPrefix = Path.Combine(Application.persistentDataPath, "Storage");
        
        public static string ReadFile(string path)
        {
            var fullPath = GetFullPath(path);
            Debug.LogFormat("ReadFile fullPath={0}", fullPath);
            try {
                if (!File.Exists(fullPath)) {
                    Debug.LogFormat("path:{0} not exist", fullPath);
                    // A missing file gives null, while an existing empty file gives an empty
                    // string.
                    return null;
                }

                using (var streamReader = new StreamReader(fullPath, Encoding.UTF8)) {
                    var fileContent = streamReader.ReadToEnd();
                    Debug.LogFormat("read file.Length={0}", fileContent.Length);
                    return fileContent;
                }
            }
            catch (Exception ex) {
                Debug.LogWarningFormat("exception={0}", ex.Message);
                return null;
            }
        }

        public static bool WriteFile(string path, string fileContent)
        {
            var fullPath = GetFullPath(path);
            Debug.LogFormat("WriteFile fullPath={0}", fullPath);
            try {
                // Must come before the writer, which does not create folders itself.
                CreateDir(fullPath);

                // false means overwrite: any earlier content is replaced, not appended to.
                using (var streamWriter = new StreamWriter(fullPath, false, Encoding.UTF8)) {
                    streamWriter.Write(fileContent);
                }
                return true;
            }
            catch (Exception ex) {
                Debug.LogWarningFormat("exception={0}", ex.Message);
                return false;
            }
        }

        public static void DeleteFile(string path)
        {
            try {
                var fullPath = GetFullPath(path);

                if (!File.Exists(fullPath)) {
                    return;
                }

                Debug.LogFormat("Delete file path = {0}", fullPath);
                File.Delete(fullPath);
            }
            catch (Exception ex) {
                Debug.Log("exception=" + ex.Message);
            }
        }

        public static void DeleteDir(string path)
        {
            try {
                var fullPath = GetFullPath(path);

                if (!Directory.Exists(fullPath)) {
                    return;
                }
                Debug.LogFormat("Delete directory path = {0}", fullPath);
                // true deletes the folder together with all its contents.
                Directory.Delete(fullPath, true);
            }
            catch (Exception ex) {
                Debug.Log("exception=" + ex.Message);
            }
        }

        private static void CreateDir(string fullPath)
        {
            var dirPath = Path.GetDirectoryName(fullPath);
            // GetDirectoryName gives null or empty for a root path, leaving nothing to create.
            if (string.IsNullOrEmpty(dirPath)) {
                return;
            }

            if (Directory.Exists(dirPath)) {
                return;
            }

            Debug.LogFormat("createDirectory:{0}", dirPath);
            // Creates every missing level, e.g. Storage/a/b for a/b/c.json.
            Directory.CreateDirectory(dirPath);
        }

        /// <summary>
        /// Path.Combine returns an absolute path unchanged, so such a path is used as given rather
        /// than under the Storage folder.
        /// </summary>
        private static string GetFullPath(string path)
        {
            return Path.Combine(fileStoragePathPrefix, path);
        }

        /// <summary>
        /// Round-trip check: the loop runs once, doubling the text, which is then written and read
        /// back.
        /// </summary>
        private static void Test()
        {
            var fileContent = ReadFile("test.json");
            Debug.LogFormat("read file FIRST time, fileContent={0}", fileContent);
            Debug.LogFormat("read file FIRST time, fileContent.Length={0}", fileContent == null ? 0 : fileContent.Length);

            fileContent = @"
                {
                    'a': 'b',
                    'c': 'd'
                }
            ";
            for (var i = 0; i < 1; ++i)
            {
                fileContent += fileContent;
            }

            Debug.LogFormat("SET fileContent.Length={0}", fileContent.Length);
            Debug.LogFormat("SET fileContent={0}", fileContent);
            WriteFile("test.json", fileContent);

            fileContent = ReadFile("test.json");
            Debug.LogFormat("read file SECOND time, fileContent.Length={0}", fileContent.Length);
            Debug.LogFormat("read file SECOND time, fileContent={0}", fileContent);
        }
    }
}
