/*
 * Describes one file of an update by its relative path and version, and compares versions between
 * two such descriptions. Hash is left out of XML serialization but is copied by Clone.
 */
using System;
using System.Xml.Serialization;

namespace Dorlevex.Utils
{
    [Serializable]
    public class FileUpdateInfo : ICloneable
    {
        public string RelativeFilePath
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public bool IsVersionedFile
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Hash
        {
            get;
            set;
        }

        public virtual object Clone()
        {
            return new FileUpdateInfo() {RelativeFilePath = RelativeFilePath, Version = Version, IsVersionedFile = IsVersionedFile, Hash = Hash};
        }

        public static bool VersionsAreEquals(FileUpdateInfo a, FileUpdateInfo b)
        {
            if(a==null || b==null)
                return false;
            if (a.IsVersionedFile != b.IsVersionedFile)
                return false;

            if (a.IsVersionedFile)
            {
                var av = new Version(a.Version);
                var bv = new Version(b.Version);

                return av.Major == bv.Major && av.Minor == bv.Minor && av.Build == bv.Build;
            }

            return string.Compare(a.Version, b.Version, true) == 0;
        }

        public override string ToString()
        {
            return string.Format("\"{0}\" version {1}", RelativeFilePath, Version);
        }
    }
}
