/*
 * Inflates a compressed slice of a byte array (_Count bytes from _Offset) through SharpZipLib's
 * InflaterInputStream. It copies the output in 4096-byte chunks into a memory buffer until Read
 * returns zero, then returns the whole result.
 */
using System.IO;
using System.Linq;

using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

public class Compressor
{
    public static byte[] Decompress(byte[] _Bytes, int _Offset, int _Count)
    {
        Stream si = new InflaterInputStream(new MemoryStream(_Bytes, _Offset, _Count));
        MemoryStream mem_out = new MemoryStream();
        
        byte[] data = new byte[4096];
        while (true)
        {
            int size = si.Read(data, 0, data.Length);
            if (size > 0)
                mem_out.Write(data, 0, size);
            else
                break;
        }
        si.Close();
        
        return mem_out.ToArray();
    }
}
