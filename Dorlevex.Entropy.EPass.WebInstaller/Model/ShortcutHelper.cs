using System;
using System.IO;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    /// <summary>
    /// Хелпер для создания ярлыков на рабочем столе.
    /// </summary>
    public static class ShortcutHelper
    {
        /// <summary>
        /// Создает ярлык на рабочем столе
        /// </summary>
        /// <param name="filePath">путь к файлу</param>
        /// <param name="shortcutName">имя ярлыка</param>
        /// <param name="description">описание ярлыка.</param>
        public static void CreateDesktopShortcut(string filePath, string shortcutName, string description = "")
        {
            // Resolves to the current user's desktop, so the shortcut is created only for the user
            // running the installer.
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var shortcut = new ShellLink
                {
                    IconPath = filePath,
                    IconIndex = 0,
                    Description = description,
                    Target = filePath,
                    WorkingDirectory = Path.GetDirectoryName(filePath)
                };
            var resultPath = Path.Combine(desktopPath, shortcutName + ".lnk");
            // An existing shortcut with the same name is removed first so the new target, icon and
            // description replace it rather than depending on how Save treats an existing file.
            if (File.Exists(resultPath))
            {
                File.Delete(resultPath);
            }
            shortcut.Save(resultPath);
        }

    }
}
