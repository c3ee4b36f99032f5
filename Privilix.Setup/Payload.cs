using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Privilix.Setup;

/// <summary>
/// The installer package carried at the end of the setup executable. The layout is
/// the package's bytes, then a small JSON block with its file name and SHA-256, then
/// a 24-byte trailer. The trailer holds the package length, the JSON length, the
/// format version and a magic marker.
/// </summary>
internal sealed class Payload
{
    /// <summary>
    /// Compared with the last 8 bytes of the trailer, read as ASCII.
    /// </summary>
    private const string Magic = "XGSETUP1";
    /// <summary>
    /// 8 bytes of package length, 4 of JSON length, 4 of format version, then 8 of magic.
    /// </summary>
    private const int TrailerSize = 24;

    private Payload(long offset, long length, string sha256, string fileName)
    {
        Offset = offset;
        Length = length;
        Sha256 = sha256;
        FileName = fileName;
    }

    public long Offset { get; }
    public long Length { get; }
    public string Sha256 { get; }
    public string FileName { get; }

    /// <summary>
    /// Where this program is running from: the launched executable, or else the
    /// assembly's own location.
    /// </summary>
    public static string ExePath =>
        Process.GetCurrentProcess().MainModule?.FileName
        ?? typeof(Payload).Assembly.Location;

    public static Payload? Read()
    {
        try
        {
            using var stream = new FileStream(ExePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (stream.Length < TrailerSize)
                return null;
            // BinaryReader reads the numbers little-endian.
            stream.Seek(-TrailerSize, SeekOrigin.End);
            var reader = new BinaryReader(stream);
            var length = reader.ReadInt64();
            var metaLength = reader.ReadInt32();
            var version = reader.ReadInt32();
            var magic = Encoding.ASCII.GetString(reader.ReadBytes(8));
            // A file without a valid trailer is treated as carrying no package rather than as an
            // error.
            if (magic != Magic || version != 1 || length <= 0 || metaLength <= 0
                || length + metaLength + TrailerSize > stream.Length)
                return null;
            stream.Seek(-TrailerSize - metaLength, SeekOrigin.End);
            var meta = Encoding.UTF8.GetString(reader.ReadBytes(metaLength));
            // For an executable of 10,000,000 bytes with JSON of 120 bytes and a package of
            // 9,000,000 bytes, the package starts at 10,000,000 - 24 - 120 - 9,000,000 = 999,856.
            return new Payload(
                stream.Length - TrailerSize - metaLength - length,
                length,
                Field(meta, "sha256"),
                Field(meta, "file"));
        }
        catch (IOException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }

    /// <summary>
    /// Where this program's own bytes end and the package begins.
    /// </summary>
    public long ProgramLength => Offset;

    /// <summary>
    /// Copy the package out to the temp folder and check its hash on the way. A copy
    /// of the right length and hash already there is reused rather than rewritten.
    /// </summary>
    public string Extract(Action<double>? progress)
    {
        var folder = TempFolder;
        Directory.CreateDirectory(folder);
        // setup.msi is used when the JSON names no file.
        var path = Path.Combine(folder, FileName.Length > 0 ? FileName : "setup.msi");
        // With no recorded hash the existing copy never matches, so it is written again.
        if (File.Exists(path) && new FileInfo(path).Length == Length
            && Hash(path) == Sha256)
        {
            progress?.Invoke(1.0);
            return path;
        }

        using var hash = SHA256.Create();
        using var source = new FileStream(ExePath, FileMode.Open, FileAccess.Read, FileShare.Read, 1 << 20);
        // No other process can open the copy while it is being written.
        using var destination = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 1 << 20);
        source.Seek(Offset, SeekOrigin.Begin);
        var buffer = new byte[1 << 20];
        var remaining = Length;
        while (remaining > 0)
        {
            // The Min is at most the buffer length, so the cast to int cannot overflow.
            int read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
            // The executable ended before Length bytes had been read.
            if (read <= 0) throw new IOException("The setup file is incomplete.");
            destination.Write(buffer, 0, read);
            hash.TransformBlock(buffer, 0, read, null, 0);
            remaining -= read;
            progress?.Invoke(1.0 - remaining / (double)Length);
        }
        hash.TransformFinalBlock([], 0, 0);
        var digest = Hex(hash.Hash!);
        // The check applies only when the JSON carries a hash.
        if (Sha256.Length > 0
            && !string.Equals(digest, Sha256, StringComparison.OrdinalIgnoreCase))
        {
            // A damaged copy is deleted rather than left to be reused by the next
            // extraction.
            destination.Close();
            File.Delete(path);
            throw new InvalidDataException(
                "The setup file is damaged (its contents do not match). Download it again.");
        }
        return path;
    }

    /// <summary>
    /// Where the setup file's copy of the software is put. Fixed rather than per run,
    /// so a leftover from an earlier run is found and reused rather than orphaned.
    /// </summary>
    public static string TempFolder => Path.Combine(Path.GetTempPath(), "BelviRa Setup");

    private static string Hash(string path)
    {
        using var sha = SHA256.Create();
        using var stream = File.OpenRead(path);
        return Hex(sha.ComputeHash(stream));
    }

    private static string Hex(byte[] bytes)
    {
        var builder = new StringBuilder(bytes.Length * 2);
        // Lower-case hex. The reuse check compares it exactly with the recorded hash, while the
        // check after extraction ignores case.
        foreach (var item in bytes) builder.Append(item.ToString("x2"));
        return builder.ToString();
    }

    // One-field reads of the small JSON block the trailer describes.
    private static string Field(string json, string name)
    {
        var key = "\"" + name + "\"";
        int keyAt = json.IndexOf(key, StringComparison.Ordinal);
        if (keyAt < 0) return "";
        // A value is the text between the first two quotes after the key's colon, so it must be a
        // string with no escaped quotes.
        int open = json.IndexOf('"', json.IndexOf(':', keyAt) + 1);
        int close = json.IndexOf('"', open + 1);
        // A missing opening or closing quote reads as empty.
        return open < 0 || close <= open ? "" : json.Substring(open + 1, close - open - 1);
    }
}
