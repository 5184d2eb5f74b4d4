/*
 * Checks that Compressor.Decompress inflates zlib data made by .NET's ZLibStream from inside a
 * larger buffer, and that it throws on bytes that are not a zlib stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

public class CompressorTests
{
    static byte[] Zlib(byte[] _Data)
    {
        var mem = new MemoryStream();
        // leaveOpen keeps mem readable after z is disposed, and disposing z is what writes the
        // final block and checksum.
        using (var z = new ZLibStream(mem, CompressionLevel.Optimal, true))
            z.Write(_Data, 0, _Data.Length);
        return mem.ToArray();
    }

    [Fact]
    public void DecompressInflatesThePayloadAtItsOffset()
    {
        // Larger than one read chunk, so the loop must gather several reads.
        byte[] text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(0, 2000).Select(i => "<R ID=\"" + i + "\"/>")));
        byte[] packed = Zlib(text);
        // Two bytes before the payload and three after, so the call only succeeds if it starts at
        // offset 2 and reads packed.Length bytes.
        byte[] frame = new byte[] { 0x5A, 0x30 }.Concat(packed).Concat(new byte[] { 1, 2, 3 }).ToArray();

        Assert.Equal(text, Compressor.Decompress(frame, 2, packed.Length));
    }

    [Fact]
    public void DecompressOfABrokenStreamThrows()
    {
        Assert.ThrowsAny<Exception>(() => Compressor.Decompress(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6));
    }
}
