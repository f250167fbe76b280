// Stand-in for VitZlib, the zlib wrapper library ClientConnector.cs calls (not in the repository):
// unLZCzipInit_CS / unLZCzip_CS / unLZCzipReset_CS are zlib's inflateInit / inflate / inflateReset, inflating for
// real through System.IO.Compression.DeflateStream. A zlib stream is a 2-byte header, deflate data and an Adler-32
// trailer; DeflateStream reads only the deflate data, so the header is checked and skipped here.
// Buffers are arrays: input is read from next_in[next_in.Length - avail_in], output written at
// next_out[next_out.Length - avail_out], as zlib's advancing pointers would.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace VitZlib
{
    /// <summary>zlib's z_stream: buffers, counters and the inflate state.</summary>
    public struct Z_stream
    {
        public byte[] next_in;
        public uint avail_in;
        public uint total_in;
        public byte[] next_out;
        public uint avail_out;
        public uint total_out;
        public int data_type;
        internal InflateState state;
    }

    /// <summary>The stream read so far (inflated again from its start on each call) and what was handed out.</summary>
    internal sealed class InflateState
    {
        internal readonly List<byte> input = new List<byte>();
        internal int delivered;
    }

    public class VitZlibClass
    {
        public const int Z_OK = 0, Z_STREAM_END = 1, Z_STREAM_ERROR = -2, Z_DATA_ERROR = -3, Z_BUF_ERROR = -5;

        /// <summary>inflateInit: starts a new stream.</summary>
        public int unLZCzipInit_CS(ref Z_stream strm)
        {
            strm.state = new InflateState();
            strm.total_in = strm.total_out = 0;
            return Z_OK;
        }

        /// <summary>inflateReset: the next input starts a new zlib stream.</summary>
        public int unLZCzipReset_CS(ref Z_stream strm)
        {
            if (strm.state == null) return Z_STREAM_ERROR;
            strm.state.input.Clear();
            strm.state.delivered = 0;
            strm.total_in = strm.total_out = 0;
            return Z_OK;
        }

        /// <summary>inflate: takes all of avail_in and writes as much output as avail_out holds.
        /// Returns Z_STREAM_END once the stream's Adler-32 trailer matches, Z_OK on progress, Z_BUF_ERROR without.</summary>
        public int unLZCzip_CS(ref Z_stream strm, int flush)
        {
            InflateState s = strm.state;
            if (s == null || (strm.avail_in > 0 && strm.next_in == null) || (strm.avail_out > 0 && strm.next_out == null)
                || strm.avail_in > (strm.next_in?.Length ?? 0) || strm.avail_out > (strm.next_out?.Length ?? 0))
                return Z_STREAM_ERROR;
            int inPos = strm.next_in == null ? 0 : strm.next_in.Length - (int)strm.avail_in;
            for (int i = 0; i < strm.avail_in; i++) s.input.Add(strm.next_in[inPos + i]);
            strm.total_in += strm.avail_in;
            strm.avail_in = 0;
            if (s.input.Count < 2) return Z_BUF_ERROR;
            int cmf = s.input[0], flg = s.input[1];
            if ((cmf & 0x0F) != 8 || (cmf >> 4) > 7 || (cmf * 256 + flg) % 31 != 0 || (flg & 0x20) != 0) return Z_DATA_ERROR;

            byte[] data = s.input.ToArray();
            MemoryStream inflated = new MemoryStream();
            try
            {
                using (DeflateStream ds = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                    ds.CopyTo(inflated);
            }
            catch (InvalidDataException)
            {
                return Z_DATA_ERROR;
            }
            byte[] all = inflated.ToArray();
            int n = Math.Min(all.Length - s.delivered, (int)strm.avail_out);
            if (n > 0) Array.Copy(all, s.delivered, strm.next_out, strm.next_out.Length - (int)strm.avail_out, n);
            s.delivered += n;
            strm.avail_out -= (uint)n;
            strm.total_out += (uint)n;
            if (s.delivered == all.Length && data.Length >= 6 && Adler32(all) == (uint)(data[data.Length - 4] << 24 | data[data.Length - 3] << 16 | data[data.Length - 2] << 8 | data[data.Length - 1]))
                return Z_STREAM_END;
            return n > 0 ? Z_OK : Z_BUF_ERROR;
        }

        static uint Adler32(byte[] b)
        {
            uint a = 1, c = 0;
            foreach (byte x in b) { a = (a + x) % 65521; c = (c + a) % 65521; }
            return c << 16 | a;
        }
    }
}
