using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Elrizo.Legends.Utils
{
    /// <summary>
    /// The encoding of user reports and deep links. A report is UTF-8 text, gzip-compressed, in
    /// base64. A link carries the same base64 in its URL-safe form ('-' and '_' for '+' and '/',
    /// no '=' padding), then passed through Offuscate; reading it runs the steps backwards:
    /// Offuscate, FromUrlSafeToBase64, Decompress.
    /// </summary>
    public static class StringCompression
    {
        public static string Compress(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Throws a FormatException for text that is not base64 and an InvalidDataException for
        /// data that is not gzip.
        /// </summary>
        public static string Decompress(string base64)
        {
            byte[] bytes = Convert.FromBase64String(base64);
            using (var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        /// <summary>
        /// Puts back '+' and '/' and the '=' padding that a URL-safe text leaves out.
        /// </summary>
        public static string FromUrlSafeToBase64(string urlSafe)
        {
            var base64 = new StringBuilder(urlSafe.Replace('-', '+').Replace('_', '/'));
            while (base64.Length % 4 != 0)
            {
                base64.Append('=');
            }
            return base64.ToString();
        }

        /// <summary>
        /// Reverses the order of the characters and swaps the case of the letters. Applying it
        /// twice gives the text back, so the same call hides and shows a link.
        /// </summary>
        public static string Offuscate(string text)
        {
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                chars[i] = char.IsUpper(c) ? char.ToLowerInvariant(c) : char.ToUpperInvariant(c);
            }
            return new string(chars);
        }
    }
}
