/*
 * Holds a three-part version number and converts it to and from dotted text such as 1.2.3.
 */
using System;

namespace DorroRa.Service.Contents
{
    [Serializable]
    public struct Version
    {
        public short Major;
        public short Minor;
        public short BuildNumber;
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", (int)Major, (int)Minor, (int)BuildNumber);
        }

        /// <summary>
        /// Null or empty text gives 0.0.0. Missing parts default to 0, so "1.2" parses to 1.2.0,
        /// and parts past the third are ignored. short.Parse throws on a non-numeric or
        /// out-of-range part.
        /// </summary>
        public static Version FromString(string versionText)
        {
            if (string.IsNullOrEmpty(versionText))
                return new Version();

            var split = versionText.Split('.');
            var version = new Version();

            // version
            version.Major = (split.Length > 0) ? short.Parse(split[0]) : (short)0;
            version.Minor = (split.Length > 1) ? short.Parse(split[1]) : (short)0;
            version.BuildNumber = (split.Length > 2) ? short.Parse(split[2]) : (short)0;

            return version;
        }
    }
}
