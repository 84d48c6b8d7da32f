/*
 * Compresses a string as UTF-8 into GZip bytes returned as Base64 text, and reverses the process,
 * so the result can be kept wherever plain text is expected. Unzip only accepts text shaped like
 * Zip's output: invalid Base64 makes Convert throw, and non-GZip bytes make the stream throw.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Unity.IO.Compression;

public class GZIP : MonoBehaviour
{
    /// <summary>
    /// Copies in 4096-byte chunks until Read returns 0. dest is neither flushed nor closed here.
    /// </summary>
    public static void CopyTo(Stream src, Stream dest)
    {
        byte[] bytes = new byte[4096];

        int cnt;

        while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
        {
            dest.Write(bytes, 0, cnt);
        }
    }

    public static string Zip(string str)
    {
        var bytes = Encoding.UTF8.GetBytes(str);

        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            // The GZip stream is disposed before mso is read, so the final block and footer are
            // written first; reading inside this block would give truncated data.
            using (var gs = new GZipStream(mso, CompressionMode.Compress))
            {
                CopyTo(msi, gs);
            }

            var compressed = mso.ToArray();

            var resultStr = System.Convert.ToBase64String(compressed);

            Debug.Log($"Compress string from {str.Length} to {resultStr.Length}");
            return resultStr;
        }
    }

    public static string Unzip(string compressed)
    {
        var bytes = System.Convert.FromBase64String(compressed);

        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            using (var gs = new GZipStream(msi, CompressionMode.Decompress))
            {
                CopyTo(gs, mso);
            }

            return Encoding.UTF8.GetString(mso.ToArray());
        }
    }
}
