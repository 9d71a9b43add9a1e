using System;

namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// A version as major.minor.patch plus a build number, ordered part by part from the left.
    /// Any version comes after null, which stands for a missing lower bound.
    /// </summary>
    public class VersionTuple : IComparable<VersionTuple>
    {
        private readonly int major;
        private readonly int minor;
        private readonly int patch;
        private readonly int build;

        public VersionTuple(int major, int minor, int patch, int build)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
            this.build = build;
        }

        public int CompareTo(VersionTuple other)
        {
            if (other == null)
            {
                return 1;
            }
            if (major != other.major)
            {
                return major.CompareTo(other.major);
            }
            if (minor != other.minor)
            {
                return minor.CompareTo(other.minor);
            }
            if (patch != other.patch)
            {
                return patch.CompareTo(other.patch);
            }
            return build.CompareTo(other.build);
        }
    }
}
