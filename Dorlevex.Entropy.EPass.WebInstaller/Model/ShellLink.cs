using System;
using System.IO;
using System.Text;

namespace Dorlevex.Entropy.EPass.WebInstaller.Model
{
    /// <summary>
    /// Ярлык Windows (файл .lnk в формате MS-SHLLINK), записываемый без COM: заголовок, LinkInfo с
    /// локальным путём к цели и строки описания, рабочей папки и значка.
    /// </summary>
    public class ShellLink
    {
        private const int HasLinkInfo = 0x2, HasName = 0x4, HasWorkingDir = 0x10, HasIconLocation = 0x40, IsUnicode = 0x80;

        public string Target { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }

        /// <summary>
        /// Сохраняет ярлык в указанный файл.
        /// </summary>
        /// <param name="path">путь к файлу ярлыка</param>
        public void Save(string path)
        {
            var flags = HasLinkInfo | IsUnicode | (string.IsNullOrEmpty(Description) ? 0 : HasName)
                | (string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir) | (string.IsNullOrEmpty(IconPath) ? 0 : HasIconLocation);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // ShellLinkHeader: размер, CLSID, флаги, атрибуты, три времени, размер файла, значок, SW_SHOWNORMAL.
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(flags);
                writer.Write(0);
                writer.Write(new byte[8 * 3 + 4]);
                writer.Write(IconIndex);
                writer.Write(1);
                writer.Write(new byte[2 + 2 + 4 + 4]);

                // LinkInfo: заголовок (0x1C), VolumeID (фиксированный диск, пустая метка), LocalBasePath, пустой CommonPathSuffix.
                var basePath = Encoding.Default.GetBytes(Target + "\0");
                writer.Write(0x1C + 17 + basePath.Length + 1);
                writer.Write(0x1C);
                writer.Write(1);
                writer.Write(0x1C);
                writer.Write(0x1C + 17);
                writer.Write(0);
                writer.Write(0x1C + 17 + basePath.Length);
                writer.Write(17);
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(basePath);
                writer.Write((byte)0);

                // StringData в порядке формата, Unicode, со счётчиком символов.
                foreach (var text in new[] { Description, WorkingDirectory, IconPath })
                {
                    if (string.IsNullOrEmpty(text))
                        continue;
                    writer.Write((ushort)text.Length);
                    writer.Write(Encoding.Unicode.GetBytes(text));
                }

                // TerminalBlock.
                writer.Write(0);
            }
        }
    }
}
