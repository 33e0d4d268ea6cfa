// Part of the Unity engine stand-in: the PNG and JPEG writers behind Texture2D.EncodeToPNG/EncodeToJPG and
// the size reader behind WWW.texture. Not a Unity type.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        // ---- size of an encoded image

        // The pixel size from a PNG or baseline/progressive JPEG header; false for anything else.
        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                width = ReadInt32BE(data, 16);
                height = ReadInt32BE(data, 20);
                return width > 0 && height > 0;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int pos = 2;
                while (pos + 4 <= data.Length)
                {
                    if (data[pos] != 0xFF)
                    {
                        return false;
                    }
                    byte marker = data[pos + 1];
                    if (marker == 0xFF)
                    {
                        pos++;
                        continue;
                    }
                    int length = (data[pos + 2] << 8) | data[pos + 3];
                    bool isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (isFrame)
                    {
                        if (pos + 9 > data.Length)
                        {
                            return false;
                        }
                        height = (data[pos + 5] << 8) | data[pos + 6];
                        width = (data[pos + 7] << 8) | data[pos + 8];
                        return width > 0 && height > 0;
                    }
                    pos += 2 + length;
                }
            }
            return false;
        }

        private static int ReadInt32BE(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        // ---- PNG

        // Pixels are stored bottom row first, as in Unity; PNG rows go top first.
        internal static byte[] EncodePng(Color32[] pixels, int width, int height, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * channels];
                for (int y = height - 1; y >= 0; y--)
                {
                    row[0] = 0;
                    int o = 1;
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        row[o++] = c.r;
                        row[o++] = c.g;
                        row[o++] = c.b;
                        if (alpha)
                        {
                            row[o++] = c.a;
                        }
                    }
                    z.Write(row, 0, row.Length);
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteInt32BE(header, 0, width);
            WriteInt32BE(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                chunk[i] = (byte)type[i];
            }
            Buffer.BlockCopy(data, 0, chunk, 4, data.Length);
            byte[] number = new byte[4];
            WriteInt32BE(number, 0, data.Length);
            stream.Write(number, 0, 4);
            stream.Write(chunk, 0, chunk.Length);
            WriteInt32BE(number, 0, unchecked((int)Crc32.Compute(chunk, 0, chunk.Length)));
            stream.Write(number, 0, 4);
        }

        private static void WriteInt32BE(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        // ---- JPEG (baseline, YCbCr 4:4:4, the standard tables of ITU T.81 Annex K)

        private static readonly int[] ZigZag =
        {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
            12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
            58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63,
        };

        private static readonly int[] LumaQuant =
        {
            16, 11, 10, 16, 24, 40, 51, 61,
            12, 12, 14, 19, 26, 58, 60, 55,
            14, 13, 16, 24, 40, 57, 69, 56,
            14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77,
            24, 35, 55, 64, 81, 104, 113, 92,
            49, 64, 78, 87, 103, 121, 120, 101,
            72, 92, 95, 98, 112, 100, 103, 99,
        };

        private static readonly int[] ChromaQuant =
        {
            17, 18, 24, 47, 99, 99, 99, 99,
            18, 21, 26, 66, 99, 99, 99, 99,
            24, 26, 56, 99, 99, 99, 99, 99,
            47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99,
        };

        private static readonly byte[] DcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] DcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        private static readonly byte[] DcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        private static readonly byte[] AcLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        private static readonly byte[] AcLumaValues =
        {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
            0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
            0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };

        private static readonly byte[] AcChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        private static readonly byte[] AcChromaValues =
        {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
            0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
            0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
            0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
            0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
            0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };

        private sealed class HuffmanTable
        {
            internal readonly ushort[] codes = new ushort[256];
            internal readonly byte[] lengths = new byte[256];

            internal HuffmanTable(byte[] bits, byte[] values)
            {
                int code = 0;
                int k = 0;
                for (int length = 1; length <= 16; length++)
                {
                    for (int i = 0; i < bits[length - 1]; i++)
                    {
                        codes[values[k]] = (ushort)code;
                        lengths[values[k]] = (byte)length;
                        code++;
                        k++;
                    }
                    code <<= 1;
                }
            }
        }

        private sealed class BitWriter
        {
            private readonly Stream stream;
            private int buffer;
            private int count;

            internal BitWriter(Stream stream)
            {
                this.stream = stream;
            }

            internal void Write(int bits, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    buffer = (buffer << 1) | ((bits >> i) & 1);
                    count++;
                    if (count == 8)
                    {
                        EmitByte();
                    }
                }
            }

            // Pads the last byte with 1 bits.
            internal void Flush()
            {
                if (count != 0)
                {
                    Write(0xFF, 8 - count);
                }
            }

            private void EmitByte()
            {
                stream.WriteByte((byte)buffer);
                if (buffer == 0xFF)
                {
                    stream.WriteByte(0);
                }
                buffer = 0;
                count = 0;
            }
        }

        // Quality 75, Unity's default: the standard tables scaled by 200 - 2 * 75 percent.
        private const int QuantScale = 50;

        internal static byte[] EncodeJpeg(Color32[] pixels, int width, int height)
        {
            int[] lumaQ = ScaleQuant(LumaQuant, QuantScale);
            int[] chromaQ = ScaleQuant(ChromaQuant, QuantScale);

            MemoryStream jpg = new MemoryStream();
            jpg.WriteByte(0xFF);
            jpg.WriteByte(0xD8);
            // APP0 JFIF
            WriteSegment(jpg, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            // DQT: both tables in zigzag order
            byte[] dqt = new byte[130];
            dqt[0] = 0;
            dqt[65] = 1;
            for (int k = 0; k < 64; k++)
            {
                dqt[1 + k] = (byte)lumaQ[ZigZag[k]];
                dqt[66 + k] = (byte)chromaQ[ZigZag[k]];
            }
            WriteSegment(jpg, 0xDB, dqt);
            // SOF0
            WriteSegment(jpg, 0xC0, new byte[]
            {
                8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
                1, 0x11, 0,
                2, 0x11, 1,
                3, 0x11, 1,
            });
            // DHT
            MemoryStream dht = new MemoryStream();
            WriteHuffman(dht, 0x00, DcLumaBits, DcValues);
            WriteHuffman(dht, 0x10, AcLumaBits, AcLumaValues);
            WriteHuffman(dht, 0x01, DcChromaBits, DcValues);
            WriteHuffman(dht, 0x11, AcChromaBits, AcChromaValues);
            WriteSegment(jpg, 0xC4, dht.ToArray());
            // SOS
            WriteSegment(jpg, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

            HuffmanTable dcLuma = new HuffmanTable(DcLumaBits, DcValues);
            HuffmanTable acLuma = new HuffmanTable(AcLumaBits, AcLumaValues);
            HuffmanTable dcChroma = new HuffmanTable(DcChromaBits, DcValues);
            HuffmanTable acChroma = new HuffmanTable(AcChromaBits, AcChromaValues);

            BitWriter writer = new BitWriter(jpg);
            float[] yBlock = new float[64];
            float[] cbBlock = new float[64];
            float[] crBlock = new float[64];
            int dcY = 0, dcCb = 0, dcCr = 0;
            for (int by = 0; by < height; by += 8)
            {
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // JPEG rows go top first; Unity's row 0 is the bottom.
                        int sy = height - 1 - Math.Min(by + j, height - 1);
                        for (int i = 0; i < 8; i++)
                        {
                            int sx = Math.Min(bx + i, width - 1);
                            Color32 c = pixels[sy * width + sx];
                            float r = c.r, g = c.g, b = c.b;
                            yBlock[j * 8 + i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
                            cbBlock[j * 8 + i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
                            crBlock[j * 8 + i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
                        }
                    }
                    dcY = EncodeBlock(writer, yBlock, lumaQ, dcY, dcLuma, acLuma);
                    dcCb = EncodeBlock(writer, cbBlock, chromaQ, dcCb, dcChroma, acChroma);
                    dcCr = EncodeBlock(writer, crBlock, chromaQ, dcCr, dcChroma, acChroma);
                }
            }
            writer.Flush();
            jpg.WriteByte(0xFF);
            jpg.WriteByte(0xD9);
            return jpg.ToArray();
        }

        private static int[] ScaleQuant(int[] table, int scale)
        {
            int[] result = new int[64];
            for (int i = 0; i < 64; i++)
            {
                result[i] = Mathf.Clamp((table[i] * scale + 50) / 100, 1, 255);
            }
            return result;
        }

        private static void WriteSegment(Stream stream, byte marker, byte[] data)
        {
            int length = data.Length + 2;
            stream.WriteByte(0xFF);
            stream.WriteByte(marker);
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)length);
            stream.Write(data, 0, data.Length);
        }

        private static void WriteHuffman(Stream stream, byte classAndId, byte[] bits, byte[] values)
        {
            stream.WriteByte(classAndId);
            stream.Write(bits, 0, 16);
            stream.Write(values, 0, values.Length);
        }

        private static readonly float[,] CosTable = MakeCosTable();

        private static float[,] MakeCosTable()
        {
            float[,] t = new float[8, 8];
            for (int u = 0; u < 8; u++)
            {
                double cu = u == 0 ? Math.Sqrt(0.5) : 1.0;
                for (int x = 0; x < 8; x++)
                {
                    t[u, x] = (float)(0.5 * cu * Math.Cos((2 * x + 1) * u * Math.PI / 16.0));
                }
            }
            return t;
        }

        // Forward DCT, quantization and entropy coding of one 8 x 8 block; returns its DC value.
        private static int EncodeBlock(BitWriter writer, float[] block, int[] quant, int previousDc, HuffmanTable dc, HuffmanTable ac)
        {
            float[] rows = new float[64];
            for (int y = 0; y < 8; y++)
            {
                for (int u = 0; u < 8; u++)
                {
                    float sum = 0f;
                    for (int x = 0; x < 8; x++)
                    {
                        sum += CosTable[u, x] * block[y * 8 + x];
                    }
                    rows[y * 8 + u] = sum;
                }
            }
            int[] coefficients = new int[64];
            for (int u = 0; u < 8; u++)
            {
                for (int v = 0; v < 8; v++)
                {
                    float sum = 0f;
                    for (int y = 0; y < 8; y++)
                    {
                        sum += CosTable[v, y] * rows[y * 8 + u];
                    }
                    int index = v * 8 + u;
                    coefficients[index] = (int)Math.Round(sum / quant[index]);
                }
            }

            int dcValue = coefficients[0];
            int diff = dcValue - previousDc;
            int category = BitLength(diff);
            writer.Write(dc.codes[category], dc.lengths[category]);
            if (category > 0)
            {
                writer.Write(diff < 0 ? diff - 1 : diff, category);
            }

            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int value = coefficients[ZigZag[k]];
                if (value == 0)
                {
                    run++;
                    continue;
                }
                while (run >= 16)
                {
                    writer.Write(ac.codes[0xF0], ac.lengths[0xF0]);
                    run -= 16;
                }
                int size = BitLength(value);
                int symbol = (run << 4) | size;
                writer.Write(ac.codes[symbol], ac.lengths[symbol]);
                writer.Write(value < 0 ? value - 1 : value, size);
                run = 0;
            }
            if (run > 0)
            {
                writer.Write(ac.codes[0x00], ac.lengths[0x00]);
            }
            return dcValue;
        }

        private static int BitLength(int value)
        {
            value = Math.Abs(value);
            int n = 0;
            while (value != 0)
            {
                n++;
                value >>= 1;
            }
            return n;
        }
    }
}
