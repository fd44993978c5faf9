using System;
using System.Collections.Generic;
using System.Globalization;

namespace Platform.Utilities
{
    /// <summary>
    /// Miscellaneous decompression helpers.
    /// This method was ported from C code at the following location:
    /// http://www.gzip.org/zlib/rfc-gzip.html#sample-implementation 
    /// </summary>
    public class GZip
    {
        #region Public Members

        /// <summary>
        /// Decompresses the a GZip Stream.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>The decompressed stream.</returns>
        public static byte[] Decompress(byte[] input)
        {
            // Decompresses one gzip member held entirely in memory. Null or very short input fails
            // on the array reads below with the runtime's own exception, not FormatException.
            int inputCount = 0;

            // Validate the Header [RFC 1952 2.3.1]
            byte id1 = input[inputCount++];
            byte id2 = input[inputCount++];
            // 31 and 139 (0x1F 0x8B) are the two gzip identification bytes.
            if (!((31 == id1) && (139 == id2)))
            {
                throw new FormatException("Invalid GZip data.");
            }

            // Validate Compression Method = Deflate [RFC 1952 2.3.1]
            byte cm = input[inputCount++];
            // 8 is deflate, the only compression method the format defines.
            if (8 != cm)
            {
                throw new FormatException("Invalid GZip data.");
            }

            byte flagByte = input[inputCount++];
            int flag = flagByte;

            // Don't need mtime, xfl, xs fields [RFC 1952 2.3.1]
            inputCount += 4;

            // With ID1, ID2, CM, FLG, four mtime bytes, XFL and OS the fixed header is 10 bytes
            // long.
            inputCount++;

            inputCount++;

            // FExtra set
            if (0 != (flag & 4))
            {
                // 6 for the above header fields
                int xlen = input[inputCount++] | (input[inputCount++] << 8);
                // XLEN is little-endian, e.g. bytes 0x06 0x00 skip six bytes of extra data.
                inputCount += xlen;
            }

            // FName set: zero-terminated original file name
            if (0 != (flag & 8))
            {
                while (input[inputCount++] != 0)
                {
                }
            }

            // FComment set: zero-terminated comment
            if (0 != (flag & 16))
            {
                while (input[inputCount++] != 0)
                {
                }
            }

            // FHCrc set: two-byte header CRC
            if (0 != (flag & 2))
            {
                inputCount += 2;
            }

            // Check read bounds
            if (inputCount >= input.Length)
            {
                throw new FormatException("Invalid GZip data.");
            }

            // Decompress the Rest
            List<Byte> output = new List<Byte>();
            // The last 8 bytes are the CRC32 and original-size trailer, so they are kept out of
            // the deflate input.
            int errorCode = GZip.Puff(output, input, inputCount, input.Length - 8);

            // Puff returns 0 on success, 2 when a stored block runs out of input, and negative
            // codes for malformed deflate data.
            if (0 != errorCode)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "GZip error {0}", errorCode));
            }

            return output.ToArray();
        }
        #endregion

        /// <summary>
        /// Base length and extra-bit count for length symbols 257..285, e.g. symbol 266 is index 9:
        /// base 13 plus 1 extra bit gives lengths 13 or 14.
        /// </summary>
        private static int[] lens = new int[] { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };
        private static int[] lext = new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };
        /// <summary>
        /// Base distance and extra-bit count for distance symbols 0..29, e.g. symbol 4 is 5 plus 1
        /// extra bit, so 5 or 6.
        /// </summary>
        private static int[] dists = new int[] { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
        private static int[] dext = new int[] { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };
        /// <summary>
        /// Order in which code-length code lengths are sent in a dynamic block header.
        /// </summary>
        private static int[] order = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };
        /// <summary>
        /// 15 is the longest deflate code; 286 and 30 bound the literal/length and distance counts;
        /// 288 includes the two unused fixed literal/length symbols.
        /// </summary>
        private const int MaxBits = 15;
        private const int MaxLCodes = 286;
        private const int MaxDCodes = 30;
        private const int MaxCodes = MaxLCodes + MaxDCodes;
        private const int FixLCodes = 288;

        /// <summary>
        /// Inflate Helper Status.
        /// </summary>
        private class DecompressState
        {
            /// <summary>
            /// State shared by all block readers: output, input position and end, and bits already
            /// read but not consumed.
            /// </summary>
            public IList<byte> Output;
            public byte[] Input;
            public int InputLastIndex;
            public int InputCount;
            /// <summary>
            /// Holds BitCount unread bits with the next bit in bit 0.
            /// </summary>
            public int BitBuffer;
            public int BitCount;
        }

        /// <summary>
        /// Huffman Table .
        /// </summary>
        private class HuffmanTable
        {
            /// <summary>
            /// Canonical Huffman table: Count[len] is the number of codes of each length, Symbol
            /// lists symbols ordered by code.
            /// </summary>
            public int[] Count;
            public int[] Symbol;
        }

        /// <summary>
        /// Decompress per RFC 1951.
        /// </summary>
        /// <param name="output">Output array.</param>
        /// <param name="input">Input array.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="lastIndex">Last Index.</param>
        /// <returns>Integer.</returns>
        private static int Puff(IList<byte> output, byte[] input, int startIndex, int lastIndex)
        {
            // Puff Compression Algorithm From: http://www.gzip.org/zlib/rfc-gzip.html#sample-implementation

            // Setup for Puff
            DecompressState s = new DecompressState();
            s.Output = output;
            s.Input = input;
            s.InputLastIndex = lastIndex;
            s.InputCount = startIndex;
            s.BitBuffer = 0;
            s.BitCount = 0;

            // Decode Blocks until last block
            int errorCode;
            int last;
            // Stops at the first error or after the block flagged last; any bytes after it are
            // ignored.
            do
            {
                // Each block starts with BFINAL and then the 2-bit BTYPE, read least significant
                // bit first.
                last = ExtractBits(s, 1);
                int type = ExtractBits(s, 2);
                switch (type)
                {
                    case 0:
                        errorCode = ReadUncompressed(s);
                        break;

                    case 1:
                        errorCode = ReadWithFixedHuffmanCodes(s);
                        break;

                    case 2:
                        errorCode = ReadWithDynamicHuffmanCodes(s);
                        break;

                    default:
                        // Type 3 is reserved and fails with -1.
                        errorCode = -1;
                        break;
                }
            }
            while (errorCode == 0 && last == 0);

            // Return Result
            return errorCode;
        }

        /// <summary>
        /// Extracts bits from a stream.
        /// </summary>
        /// <param name="s">Decompress State.</param>
        /// <param name="need">The Index.</param>
        /// <returns>Bits value.</returns>
        private static int ExtractBits(DecompressState s, int need)
        {
            // e.g. BitBuffer 0b101 with BitCount 3 and need 2 returns 0b01 and leaves 0b1 with
            // BitCount 1.
            var bitCount = s.BitCount;
            var bitBuffer = s.BitBuffer;
            var inputCount = s.InputCount;
            var inputLength = s.InputLastIndex;
            var input = s.Input;

            // Check if the buffer does not have the number of bits we need
            while (bitCount < need)
            {
                // Check if we have reached the end of the buffer
                if (inputCount == inputLength)
                {
                    // Running out of input stops the refill; the missing high bits are returned as
                    // zero.
                    break;
                }

                // Add bits to end of buffer do we have enough bits
                bitBuffer |= input[inputCount++] << bitCount;
                bitCount += 8;
            }

            // Update State
            s.BitBuffer = bitBuffer >> need;
            s.BitCount = bitCount - need;
            s.InputCount = inputCount;

            // Return needed bits
            return bitBuffer & ((1 << need) - 1);
        }

        /// <summary>
        /// Stored block.
        /// </summary>
        /// <param name="s">The State.</param>
        /// <returns>The return code.</returns>
        private static int ReadUncompressed(DecompressState s)
        {
            // Discard bits
            s.BitBuffer = 0;
            // Stored blocks start on a byte boundary, so leftover bits of the current byte are
            // dropped.
            s.BitCount = 0;

            // Have to extract two bytes of length, two bytes of its complement for a total of 4 bytes before the block
            if (s.InputCount + 4 > s.InputLastIndex)
            {
                // Too little input gives 2, unlike the negative codes used for corrupt data.
                return 2;
            }

            // Length is next 2 bytes least significant first
            int len = s.Input[s.InputCount++];
            len = len | (s.Input[s.InputCount++] << 8);

            // Validate length using one's complement
            if (s.Input[s.InputCount++] != (~len & 0xff) || s.Input[s.InputCount++] != (((~len) >> 8) & 0xff))
            {
                // e.g. LEN 0x0005 must be followed by NLEN 0xFFFA.
                return -2;
            }

            if (s.InputCount + len > s.InputLastIndex)
            {
                return 2;
            }

            // A null Output only skips the block; Decompress always passes a list.
            if (s.Output != null)
            {
                while (len-- > 0)
                {
                    s.Output.Add(s.Input[s.InputCount++]);
                }
            }
            else
            {
                s.InputCount += len;
            }

            return 0;
        }

        /// <summary>
        /// Decodes a stream.
        /// </summary>
        /// <param name="s">The State.</param>
        /// <param name="h">The Huffman.</param>
        /// <returns>An integer.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is ported method, from it's original location. Code cleanup not necessary.")]
        private static int Decode(DecompressState s, HuffmanTable h)
        {
            int len;
            int code;
            int first;
            int count;
            int index;
            int bitBuffer = s.BitBuffer;
            int left = s.BitCount;
            code = first = index = 0;
            len = 1;
            var next = 1;
            while (true)
            {
                // Takes one bit at a time and compares against the first code of each length,
                // using buffered bits before fresh bytes.
                while (left-- > 0)
                {
                    code |= bitBuffer & 1;
                    bitBuffer >>= 1;
                    count = h.Count[next++];
                    if (code < (first + count))
                    {
                        s.BitBuffer = bitBuffer;
                        s.BitCount = (s.BitCount - len) & 7;
                        return h.Symbol[index + (code - first)];
                    }

                    index += count;
                    first += count;
                    first <<= 1;
                    code <<= 1;
                    len++;
                }

                // A code is at most 15 bits; when len reaches 16 or input is exhausted no code
                // matched and -9 is returned.
                left = (16 - len);
                if (left == 0 || s.InputCount > s.InputLastIndex)
                {
                    break;
                }

                bitBuffer = s.Input[s.InputCount++];
                // At most one byte's worth of bits is taken per refill.
                if (left > 8)
                {
                    left = 8;
                }
            }

            return -9;
        }

        /// <summary>
        /// Given a list of repeated code lengths rep[0..n-1], where each byte is a count (high four bits + 1) and a code length   (low four bits), generate the list of code lengths.  This compaction reduces   the size of the object code.  Then given the list of code lengths length[0..n-1] representing a canonical Huffman code for n symbols, construct the tables required to decode those codes.  Those tables   are the number of codes of each length, and the symbols sorted by length, retaining their original order within each length.
        /// </summary>
        /// <param name="h">The Huffman.</param>
        /// <param name="lengthTable">The Length.</param>
        /// <param name="lengthTableStart">The Length Table Start Index.</param>
        /// <param name="n">The N.</param>
        /// <returns>An integer.</returns>
        private static int Construct(HuffmanTable h, int[] lengthTable, int lengthTableStart, int n)
        {
            int c, i;
            int[] offs = new int[MaxBits + 1];

            // Count the Number of Codes for the Code Table
            for (c = 0; c <= MaxBits; c++)
            {
                h.Count[c] = 0;
            }

            for (i = 0; i < n; i++)
            {
                // Count[0] collects unused symbols with length 0.
                h.Count[lengthTable[lengthTableStart + i]]++;
            }

            // No Codes
            if (h.Count[0] == n)
            {
                // All lengths zero gives an empty table, reported as complete.
                return 0;
            }

            // Check for an over-subscribed or incomplete set of lengths. 
            int left = 1;
            // left tracks unused codes at each length: lengths {1,1} end at 0 (complete), {1,2}
            // stay positive (incomplete), {1,1,1} reach -1 (over-subscribed).
            for (c = 1; c <= MaxBits; c++)
            {
                left <<= 1;
                left -= h.Count[c];
                if (left < 0)
                {
                    return left;
                }

                // Over Subscribed
            }

            // Generate Offset Address Table for Symbol Table Sorted by Code Table
            offs[1] = 0;
            for (c = 1; c < MaxBits; c++)
            {
                // offs[len] is where symbols of that length start in Symbol, e.g. Count[1]=1 and
                // Count[2]=2 give offs[2]=1 and offs[3]=3.
                offs[c + 1] = offs[c] + h.Count[c];
            }

            // Sort Symbols by Code
            for (i = 0; i < n; i++)
            {
                if (lengthTable[lengthTableStart + i] != 0)
                {
                    // Symbols go in increasing order within each length, as the canonical code
                    // requires.
                    h.Symbol[offs[lengthTable[lengthTableStart + i]]++] = i;
                }
            }

            // 0 means complete and positive means incomplete; each caller decides whether
            // incomplete is allowed.
            return left;
        }

        /// <summary>
        /// Codes .
        /// </summary>
        /// <param name="s">State.</param>
        /// <param name="lenCode">Len Code.</param>
        /// <param name="distCode">Dist Code.</param>
        /// <returns>Error code.</returns>
        private static int Codes(DecompressState s, HuffmanTable lenCode, HuffmanTable distCode)
        {
            int symbol;
            do
            {
                // Repeats until the end-of-block symbol 256.
                symbol = Decode(s, lenCode);
                if (symbol < 0)
                {
                    return symbol;
                }

                // Invalid Symbol
                if (symbol < 256)
                {
                    // Literal: symbol is the byte
                    if (s.Output != null)
                    {
                        s.Output.Add((byte)symbol);
                    }
                }
                else if (symbol > 256)
                {
                    // Length
                    symbol -= 257;
                    // Symbols 286 and 287 exist only in the fixed code and are rejected.
                    if (symbol >= 29)
                    {
                        return -9;
                    }

                    // Invalid Fixed Code
                    int len = lens[symbol] + ExtractBits(s, lext[symbol]);

                    symbol = Decode(s, distCode);
                    if (symbol < 0)
                    {
                        return symbol;
                    }

                    int dist = dists[symbol] + ExtractBits(s, dext[symbol]);

                    if (dist > s.Output.Count)
                    {
                        return -10;
                    }

                    if (s.Output != null)
                    {
                        while (len-- > 0)
                        {
                            // Copies one byte at a time, so a distance shorter than the length
                            // repeats recent bytes, e.g. distance 1 and length 4 after "a" appends
                            // "aaaa".
                            s.Output.Add(s.Output[s.Output.Count - dist]);
                        }
                    }
                }
            }
            while (symbol != 256);

            // Successful end-of-block code, return zero
            return 0;
        }

        /// <summary>
        /// Decode Huffman Codes Accessed within the Symbol Table.
        /// </summary>
        /// <param name="s">The State.</param>
        /// <returns>The return code.</returns>
        private static int ReadWithFixedHuffmanCodes(DecompressState s)
        {
            // st is always 1 here, so the fixed tables are rebuilt for every fixed block.
            int st = 1;

            int[] lenCount = new int[MaxBits + 1];
            int[] lenSymbol = new int[FixLCodes];
            int[] distCount = new int[MaxBits + 1];
            int[] distSymbol = new int[MaxDCodes];

            HuffmanTable lenCode = new HuffmanTable();
            lenCode.Count = lenCount;
            lenCode.Symbol = lenSymbol;

            HuffmanTable distCode = new HuffmanTable();
            distCode.Count = distCount;
            distCode.Symbol = distSymbol;

            if (st != 0)
            {
                int[] lengthTable = new int[FixLCodes];
                int i;

                // Fixed literal/length lengths: 0-143 use 8 bits, 144-255 9, 256-279 7 and 280-287
                // 8.
                for (i = 0; i < 144; i++)
                {
                    lengthTable[i] = 8;
                }

                for (; i < 256; i++)
                {
                    lengthTable[i] = 9;
                }

                for (; i < 280; i++)
                {
                    lengthTable[i] = 7;
                }

                for (; i < FixLCodes; i++)
                {
                    lengthTable[i] = 8;
                }

                Construct(lenCode, lengthTable, 0, FixLCodes);

                for (i = 0; i < MaxDCodes; i++)
                {
                    lengthTable[i] = 5;
                }

                // The result is ignored: 30 five-bit codes leave two unused, so this set is
                // incomplete.
                Construct(distCode, lengthTable, 0, MaxDCodes);

                st = 0;
            }

            return Codes(s, lenCode, distCode);
        }

        /// <summary>
        /// Decode Dynamic Huffman Codes Included in back.
        /// </summary>
        /// <param name="s">The State.</param>
        /// <returns>An integer.</returns>
        private static int ReadWithDynamicHuffmanCodes(DecompressState s)
        {
            int top, i, rootCode, left;

            int[] lengthTable = new int[MaxCodes];

            int[] lenCount = new int[MaxBits + 1];
            int[] lenSymbol = new int[MaxLCodes];
            int[] distCount = new int[MaxBits + 1];
            int[] distSymbol = new int[MaxDCodes];

            HuffmanTable lenCode = new HuffmanTable();
            lenCode.Count = lenCount;
            lenCode.Symbol = lenSymbol;

            HuffmanTable distCode = new HuffmanTable();
            distCode.Count = distCount;
            distCode.Symbol = distSymbol;

            // Get Number of Lengths
            top = ExtractBits(s, 5) + 257;
            // e.g. a 5-bit value of 29 gives 286 literal/length codes; a 4-bit value of 15 gives
            // 19 code-length codes.
            rootCode = ExtractBits(s, 5) + 1;
            int codeLengths = ExtractBits(s, 4) + 4;
            // Counts of 287-288 literal/length or 31-32 distance codes are rejected with -3.
            if (top > MaxLCodes || rootCode > MaxDCodes)
            {
                return -3;
            }

            // Too Many Length or Distance Codes
            // Read Code Length Code Lengths
            i = 0;
            // Code-length code lengths arrive in the order table, 3 bits each; those not sent are
            // zero.
            for (; i < codeLengths; i++)
            {
                // Can't Fail because at most bits have been extracted above
                lengthTable[order[i]] = ExtractBits(s, 3);
            }

            for (; i < 19; i++)
            {
                lengthTable[order[i]] = 0;
            }

            // Build Huffman Code from Code Lengths
            left = Construct(lenCode, lengthTable, 0, 19);
            // The code-length code must be complete; lenCode is reused for it here and rebuilt
            // below.
            if (left != 0)
            {
                // Incomplete Code Set
                return -4;
            }

            // Read Length/Literal and Distance Code Length Tables
            i = 0;
            // Literal/length and distance lengths are read as one run, so a repeat may cross from
            // one set into the other.
            while (i < top + rootCode)
            {
                // Decode Length/Literal
                int symbol = Decode(s, lenCode);

                if (symbol < 16)
                {
                    // Length/Literal
                    // Add literal to table
                    lengthTable[i++] = symbol;
                }
                else
                {
                    // len stays 0 for codes 17 and 18, which repeat zeros.
                    int len = 0;

                    if (symbol == 16)
                    {
                        // Repeat Last Length 3..6 Times
                        if (i == 0)
                        {
                            // Code 16 repeats the previous length, so it cannot come first.
                            return -5;
                        }

                        len = lengthTable[i - 1];

                        // 16 repeats 3-6 times, 17 gives 3-10 zeros, 18 gives 11-138 zeros.
                        symbol = 3 + ExtractBits(s, 2);
                    }
                    else if (symbol == 17)
                    {
                        symbol = 3 + ExtractBits(s, 3);
                    }
                    else
                    {
                        symbol = 11 + ExtractBits(s, 7);
                    }

                    // A repeat running past the declared counts fails with -6.
                    if (i + symbol > top + rootCode)
                    {
                        return -6;
                    }

                    while (symbol-- > 0)
                    {
                        // Repeat Last Length
                        lengthTable[i++] = len;
                    }
                }
            }

            // Build Literal/Length and Distance Code Tables
            left = Construct(lenCode, lengthTable, 0, top);
            // An over-subscribed set is rejected; an incomplete one is accepted only when exactly
            // one symbol has a length.
            if (left < 0 || (left > 0 && top - lenCode.Count[0] != 1))
            {
                // Incomplete Codes Are Bad or Contain 3 Coding Values
                return -7;
            }

            left = Construct(distCode, lengthTable, top, rootCode);
            // Same rule for the distance code, failing with -8.
            if (left < 0 || (left > 0 && rootCode - distCode.Count[0] != 1))
            {
                // Incomplete Code Set
                return -8;
            }

            // Decompress Until Encountering End-of-Block Code
            return Codes(s, lenCode, distCode);
        }
    }
}
