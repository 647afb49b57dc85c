/*
 * Builds a catalogue of the files under a directory, keyed by lower-cased relative path, with an
 * MD5 hash and a version for each file, and compares such catalogues to find files to send or
 * remove. LoadUpdateInfo must run first to fill the instance catalogue, which GetFileList,
 * TryGetUpdateInfo, CheckFileForUpdates and the instance GetUpdates then read. The static methods
 * hash files directly, and the static GetUpdates compares a directory on disk with a supplied list
 * without any loaded state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Dorlevex.Utils
{
    public class UpdateHelper
    {
        public string BaseDirectory { get; private set; }

        public UpdateHelperState State { get; private set; }

        /// <summary>
        /// Lower-cased keys make lookups ignore case, and two files whose paths differ only in case
        /// cannot both be stored.
        /// </summary>
        readonly Dictionary<string, FileUpdateInfo> _fileInfo = new Dictionary<string, FileUpdateInfo>();

        public UpdateHelper()
        {
            State = UpdateHelperState.NotInitialized;
        }

        public List<FileUpdateInfo> GetFileList()
        {
            return _fileInfo.Values
                .Select(info => (FileUpdateInfo) info.Clone())
                .ToList();
        }

        public void LoadUpdateInfo(string path)
        {
            try
            {
                // A missing directory returns early and leaves State and BaseDirectory unchanged.
                if (!Directory.Exists(path))
                    return;
                var info = new DirectoryInfo(path);
                LoadRecursive(info, string.Empty);
                BaseDirectory = info.FullName;
            }
            catch
            {
                // Any failure, including a duplicate key from loading twice into the same
                // catalogue, marks the helper Faulted and rethrows.
                State = UpdateHelperState.Faulted;
                throw;
            }
            State = UpdateHelperState.Initialized;
        }

        public static List<FileUpdateInfo> LoadFilesOnly(DirectoryInfo info, string path)
        {
            // Hashes only the files directly inside info and skips .sdf files.
            return LoadFiles(path, true, info.GetFiles().Select(f => f.FullName).ToArray());
        }

        public static FileUpdateInfo LoadFile(string filePath, string path)
        {
            return LoadFiles(path, false, filePath)[0];
        }

        private static List<FileUpdateInfo> LoadFiles(string path, bool ignoreDatabase, params string[] files)
        {
            var result = new List<FileUpdateInfo>();
            var md5 = MD5.Create();
            foreach (var file in files)
            {
                var updInfo = new FileUpdateInfo();
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // Hex digest with dash separators; it is computed before the extension check,
                    // so skipped .sdf files are still read.
                    updInfo.Hash = BitConverter.ToString(md5.ComputeHash(stream));
                }
                // The extension match is case-sensitive, so a file ending in .EXE falls to the
                // default case.
                switch (Path.GetExtension(file))
                {
                    case ".exe":
                    case ".dll":
                        // Определить версию файла для ExE-шников и DLL
                        updInfo.IsVersionedFile = true;
                        var versionInfo = FileVersionInfo.GetVersionInfo(file);
                        updInfo.Version = versionInfo.FileVersion;
                        break;
                    case ".sdf":
                    {
                        // continue ends this foreach iteration, so the file is not added to the
                        // result.
                        if (ignoreDatabase)
                            continue;
                        goto default;
                    }
                    default:
                    {
                        // во всех прочих случаях версия = хеш
                        updInfo.Version = updInfo.Hash;
                        break;
                    }
                }

                // после всех действий готовим путь к файлу
                updInfo.RelativeFilePath = Path.Combine(path, Path.GetFileName(file));

                result.Add(updInfo);
            }
            return result;
        }

        private void LoadRecursive(DirectoryInfo info, string path)
        {
            // Subdirectories are walked before the current directory's own files, and Add throws
            // on a duplicate key.
            var subDirs = info.GetDirectories();
            foreach (var dir in subDirs)
            {
                // рассчитываем новый путь, который теперь будет частью ключа для определения файлов
                var newPath = Path.Combine(path, dir.Name);
                LoadRecursive(dir, newPath);
            }
            foreach (var finfo in LoadFilesOnly(info, path))
            {
                _fileInfo.Add(finfo.RelativeFilePath.ToLower(), finfo);
            }
        }

        public List<FileUpdateInfo> GetUpdates(IEnumerable<FileUpdateInfo> filesList)
        {
            var srv = filesList.ToDictionary(el => el.RelativeFilePath.ToLower(), el => el);
            // The loaded catalogue is passed first and the supplied list second, so the result
            // holds loaded files that are new or changed relative to the list, plus path-only
            // entries for listed files that were not loaded.
            return GetUpdates(_fileInfo, srv);
        }

        /// <summary>
        /// Entries of the first dictionary whose key is missing from the second, or whose version
        /// differs, go into the result. Matched keys are removed from the second dictionary, so the
        /// call changes it. The entries that remain are appended with only RelativeFilePath set and
        /// no hash or version.
        /// </summary>
        private static List<FileUpdateInfo> GetUpdates(Dictionary<string, FileUpdateInfo> serverFiles,
                                                       Dictionary<string, FileUpdateInfo> clientFiles)
        {
            var updates = new List<FileUpdateInfo>();
            foreach (var file in serverFiles)
            {
                FileUpdateInfo fileOnClient;
                if (clientFiles.TryGetValue(file.Key, out fileOnClient))
                {
                    // есть такой файл на клиенте, проверить версию
                    if (!FileUpdateInfo.VersionsAreEquals(fileOnClient, file.Value))
                    {
                        // на клиенте устаревший файл, запрашиваем обновление
                        updates.Add(file.Value);
                    }
                    // убираем из содержимого на удаление
                    clientFiles.Remove(file.Key);
                    continue;
                }

                // на клиенте отсутствует
                updates.Add(file.Value);
            }
            // остались только те, что отсутствуют на сервере
            // простановка в результат
            updates.AddRange(
                clientFiles.Values.Select(deletedFile => new FileUpdateInfo {RelativeFilePath = deletedFile.RelativeFilePath}));
            return updates;
        }

        public bool TryGetUpdateInfo(string fileName, out FileUpdateInfo fui)
        {
            // The name must match a relative path as built during loading, with subdirectory names
            // joined by Path.Combine.
            fileName = fileName.ToLower();
            FileUpdateInfo serverFileInfo;
            if (_fileInfo.TryGetValue(fileName, out serverFileInfo))
            {
                fui = (FileUpdateInfo) serverFileInfo.Clone();
                return true;
            }
            fui = null;
            return false;
        }

        public bool CheckFileForUpdates(FileUpdateInfo fui)
        {
            FileUpdateInfo serverFile;
            if (!_fileInfo.TryGetValue(fui.RelativeFilePath.ToLower(), out serverFile))
            {
                // A file the catalogue does not know counts as needing an update.
                return true;
            }
            return !FileUpdateInfo.VersionsAreEquals(fui, serverFile);
        }

        public static List<FileUpdateInfo> GetUpdates(IEnumerable<FileUpdateInfo> filesList, string directoryRelativePath,
                                                      string directoryBasePath)
        {
            if (filesList == null)
                throw new ArgumentException("filesList");
            if (directoryRelativePath == null)
                throw new ArgumentNullException("directoryRelativePath");
            if (directoryBasePath == null)
                throw new ArgumentNullException("directoryBasePath");
            directoryBasePath = Path.GetFullPath(directoryBasePath);
            directoryBasePath = Path.GetFullPath(Path.Combine(directoryBasePath, directoryRelativePath));
            // A nonexistent target directory yields an empty list rather than path-only entries
            // for every listed file.
            if (!Directory.Exists(directoryBasePath))
                return new List<FileUpdateInfo>();
            var cFiles = LoadFilesOnly(new DirectoryInfo(directoryBasePath), directoryRelativePath);
            var cfd = cFiles.ToDictionary(fui => fui.RelativeFilePath.ToLower());
            var srv = filesList.ToDictionary(fui => fui.RelativeFilePath.ToLower());
            // Files on disk are passed first and the supplied list second, so local files that are
            // missing from or differ with the list come first, followed by path-only entries for
            // listed files not found on disk.
            return GetUpdates(cfd, srv);
        }
    }
}
