// Stand-in for CLZF2 (LZF compression), written from the project's callers and the LZF format.
using System;
using System.Collections.Generic;

/// <summary>
/// LZF compression. The data is a series of runs, each led by a control byte:
/// 000LLLLL: a literal run of L + 1 bytes (1 to 32) follows;
/// LLLOOOOO [LLLLLLLL] OOOOOOOO: a back-reference of length L + 2 (3 to 8; L = 7 takes the next byte as
/// extra length, up to 264) to the bytes (O + 1) back (up to 8192) in the output.
/// </summary>
public static class CLZF2
{
    private const int HashLog = 14;
    private const int HashSize = 1 << HashLog;
    private const int MaxLiteral = 1 << 5;
    private const int MaxOffset = 1 << 13;
    private const int MaxReference = (1 << 8) + (1 << 3);

    public static byte[] Compress(byte[] input)
    {
        int length = input.Length;
        List<byte> output = new List<byte>(length + length / MaxLiteral + 1);
        int[] table = new int[HashSize];
        for (int i = 0; i < HashSize; i++)
        {
            table[i] = -1;
        }

        int ip = 0;
        int literalStart = 0;
        while (ip < length)
        {
            if (ip + 2 < length)
            {
                int hash = Hash(input, ip);
                int reference = table[hash];
                table[hash] = ip;
                int offset = ip - reference - 1;
                if (reference >= 0 && offset < MaxOffset
                    && input[reference] == input[ip]
                    && input[reference + 1] == input[ip + 1]
                    && input[reference + 2] == input[ip + 2])
                {
                    int maxLength = Math.Min(MaxReference, length - ip);
                    int matchLength = 3;
                    while (matchLength < maxLength && input[reference + matchLength] == input[ip + matchLength])
                    {
                        matchLength++;
                    }

                    WriteLiterals(input, literalStart, ip, output);

                    int code = matchLength - 2;
                    if (code < 7)
                    {
                        output.Add((byte)((code << 5) | (offset >> 8)));
                    }
                    else
                    {
                        output.Add((byte)((7 << 5) | (offset >> 8)));
                        output.Add((byte)(code - 7));
                    }
                    output.Add((byte)offset);

                    for (int i = ip + 1; i < ip + matchLength && i + 2 < length; i++)
                    {
                        table[Hash(input, i)] = i;
                    }
                    ip += matchLength;
                    literalStart = ip;
                    continue;
                }
            }
            ip++;
        }
        WriteLiterals(input, literalStart, length, output);

        return output.ToArray();
    }

    public static byte[] Decompress(byte[] input)
    {
        int length = input.Length;
        byte[] output = new byte[Math.Max(64, length * 2)];
        int op = 0;
        int ip = 0;
        while (ip < length)
        {
            int control = input[ip++];
            if (control < MaxLiteral)
            {
                int count = control + 1;
                if (ip + count > length)
                {
                    throw new ArgumentException("LZF data is corrupt: literal run past the end");
                }
                output = Ensure(output, op + count);
                Buffer.BlockCopy(input, ip, output, op, count);
                ip += count;
                op += count;
            }
            else
            {
                int count = control >> 5;
                if (count == 7)
                {
                    if (ip >= length)
                    {
                        throw new ArgumentException("LZF data is corrupt: length past the end");
                    }
                    count += input[ip++];
                }
                if (ip >= length)
                {
                    throw new ArgumentException("LZF data is corrupt: offset past the end");
                }
                int reference = op - ((control & 0x1f) << 8) - input[ip++] - 1;
                if (reference < 0)
                {
                    throw new ArgumentException("LZF data is corrupt: reference before the start");
                }
                count += 2;
                output = Ensure(output, op + count);
                for (int i = 0; i < count; i++)
                {
                    output[op++] = output[reference++];
                }
            }
        }

        byte[] result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    private static int Hash(byte[] data, int index)
    {
        uint value = (uint)((data[index] << 16) | (data[index + 1] << 8) | data[index + 2]);
        return (int)((value * 2654435761u) >> (32 - HashLog));
    }

    private static void WriteLiterals(byte[] input, int start, int end, List<byte> output)
    {
        while (start < end)
        {
            int count = Math.Min(MaxLiteral, end - start);
            output.Add((byte)(count - 1));
            for (int i = 0; i < count; i++)
            {
                output.Add(input[start + i]);
            }
            start += count;
        }
    }

    private static byte[] Ensure(byte[] buffer, int size)
    {
        if (size <= buffer.Length)
        {
            return buffer;
        }
        int newSize = buffer.Length;
        while (newSize < size)
        {
            newSize *= 2;
        }
        byte[] grown = new byte[newSize];
        Buffer.BlockCopy(buffer, 0, grown, 0, buffer.Length);
        return grown;
    }
}
