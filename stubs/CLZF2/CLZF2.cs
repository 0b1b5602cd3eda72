// Stand-in for CLZF2 (the C# LZF compressor the game wraps its network messages with).
// Hands the work to System.IO.Compression's DeflateStream: Decompress(Compress(x)) gives x back
// byte for byte. No state is shared between calls, so any thread may call it.
using System.IO;
using System.IO.Compression;

public static class CLZF2
{
	public static byte[] Compress(byte[] inputBytes)
	{
		using (MemoryStream output = new MemoryStream())
		{
			using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Fastest, true))
			{
				deflate.Write(inputBytes, 0, inputBytes.Length);
			}
			return output.ToArray();
		}
	}

	public static byte[] Decompress(byte[] inputBytes)
	{
		using (MemoryStream input = new MemoryStream(inputBytes))
		using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			inflate.CopyTo(output);
			return output.ToArray();
		}
	}
}
