namespace Elrizo.ExoSkeleton {
    public static class ExoSkeletonUtils {
        /// <summary>
        /// Estimate of a string's memory: 20 bytes of object header and length plus 2 per UTF-16
        /// char; null costs nothing. "Idle" gives 28.
        /// </summary>
        public static int StringSizeInMemoryInBytes(string s) {
            if (s == null) {
                return 0;
            }
            return 20 + 2 * s.Length;
        }
    }
}
