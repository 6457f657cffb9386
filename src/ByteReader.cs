using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Utility class used to read text lines and key-value pairs from a byte buffer.
/// </summary>

public class ByteReader
{
    /// <summary>
    /// The entire file is read into memory as a byte array. You can turn this into a string with Encoding.UTF8.GetString(bytes).
    /// </summary>

    byte[] mBuffer;
    int mOffset = 0;

    /// <summary>
    /// Byte array-based reader.
    /// </summary>

    public ByteReader(byte[] bytes)
    { 
        mBuffer = bytes; 
    }

    /// <summary>
    /// Text file-based reader.
    /// </summary>

    public ByteReader(TextAsset asset) 
    { 
        mBuffer = asset.bytes; 
    }
    /// <summary>
    /// Whether there is something to read.
    /// </summary>

    public bool canRead { get { return (mBuffer != null && mOffset < mBuffer.Length); } }

    /// <summary>
    /// Decodes a byte range as UTF-8 text.
    /// </summary>
    static string ReadLine (byte[] buffer, int start, int count)
    {
        return System.Text.Encoding.UTF8.GetString( buffer, start, count );
    }

    /// <summary>
    /// Read a single line from the buffer.
    /// </summary>

    public string ReadLine()
    {
        // A null buffer throws here; check canRead first.
        int max = mBuffer.Length;

        // Skip empty characters
        while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;

        int end = mOffset;

        // Leading control characters, blank lines included, were skipped, so reaching max means no
        // line remains and null is returned.
        if (end < max)
        {
            for (; end < max; ++end)
            {
                int ch = mBuffer[end];
                if (ch == '\n' || ch == '\r') break;
            }
            // Steps past the newline; at end of buffer with no newline this makes the count below
            // cut off the last character.
            ++end;
        }
        else
        {
            mOffset = max;
            return null;
        }

        string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
        mOffset = end;
        return line;
    }

    public Dictionary<string, string> ReadDictionary ()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        char[] separator = new char[] { '=' };

        while (canRead)
        {
            string line = ReadLine();
            if (line == null) break;
            if (line.StartsWith("//")) continue;

            // Splits on the first '=' only, so values may contain '='; "key=" gives one part and
            // is skipped.
            string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);

            if (split.Length == 2)
            {
                string key = split[0].Trim();
                // A literal backslash-n in the file becomes a real newline; later duplicate keys
                // overwrite earlier ones.
                string val = split[1].Trim().Replace("\\n", "\n");
                dict[key] = val;
            }
        }
        return dict;
    }
}
