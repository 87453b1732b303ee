using System.IO;
using Ionic.Zlib;

/// <summary>Zlib compression and decompression of byte arrays and files.</summary>
public static class SVZip
{
	public static byte[] ConvertBytesZlib(byte[] input, CompressionMode mode)
	{
		if (mode == CompressionMode.Compress)
		{
			return ZlibStream.CompressBuffer(input);
		}
		return ZlibStream.UncompressBuffer(input);
	}

	/// <summary>Reads the whole source first, so the destination may be the same file.</summary>
	public static void ConvertFileZlib(string sourcePath, string destinationPath, CompressionMode mode)
	{
		byte[] converted = ConvertBytesZlib(File.ReadAllBytes(sourcePath), mode);
		File.WriteAllBytes(destinationPath, converted);
	}
}
