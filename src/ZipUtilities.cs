/*
 * Compresses a byte array with BZip2 behind a four-byte length prefix, and restores it. Compress
 * writes the original length with BinaryWriter, then the compressed body into the same stream.
 * Decompress reads that Int32 back first to size its buffer before decoding the rest.
 */
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

public class ZipUtilities
{
	public static byte[] Compress(byte[] bytesContext)
	{
		using(MemoryStream stream = new MemoryStream()) {
			using(BinaryWriter writer = new BinaryWriter(stream)) {
				writer.Write(bytesContext.Length);
				using(BZip2OutputStream zipStream = new BZip2OutputStream(stream)) {
					zipStream.Write(bytesContext, 0, bytesContext.Length);
					zipStream.Close();
				}
			}
			
			return stream.ToArray();
		}
	}
	
	public static byte[] Decompress(byte[] bytesContext)
	{
		byte[] decompressedBytes = null;
		using (MemoryStream stream = new MemoryStream(bytesContext))
		{
			using (BinaryReader reader = new BinaryReader(stream))
			{
				int decompresssedBytesCount = reader.ReadInt32();
				// A stored length of zero gives an empty array, and the read loop below is
				// skipped.
				decompressedBytes = new byte[decompresssedBytesCount];
				using (BZip2InputStream zipStream = new BZip2InputStream(stream))
				{
					// A single Read may return fewer bytes than requested, so it reads until the
					// buffer is full or the stream ends.
					int offset = 0, count;
					while (offset < decompressedBytes.Length &&
					       (count = zipStream.Read(decompressedBytes, offset, decompressedBytes.Length - offset)) > 0) {
						offset += count;
					}
				}
			}
		}
		
		return decompressedBytes;
	}
}
