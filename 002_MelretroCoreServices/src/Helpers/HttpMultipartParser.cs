/*
 * Buffers the whole stream, takes the boundary from the body's first line and walks the bytes part
 * by part, with ParsePart using each part's headers to fill either the file properties or a
 * Parameters entry. The constructor runs the whole parse, so every property is final when it
 * returns. A malformed part stops the walk, which leaves Success false but keeps values already
 * taken from earlier parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Melretro.CoreServices.Helpers
{
    /// <summary>
    /// Reads a multipart/form-data request body: the part named by the file field gives Filename, ContentType
    /// and FileContents, every other part a text entry of Parameters. Success is true when the body is a
    /// well-formed multipart form (with or without the file part).
    /// </summary>
    public class HttpMultipartParser
    {
        private readonly string filePartName;

        public HttpMultipartParser(Stream stream, string filePartName)
        {
            // Parameters and filePartName must be set before Parse runs, since ParsePart reads the
            // one and writes into the other.
            Parameters = new Dictionary<string, string>();
            this.filePartName = filePartName;
            Parse(stream);
        }

        public bool Success { get; private set; }
        public string Filename { get; private set; }
        public string ContentType { get; private set; }
        public byte[] FileContents { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; }

        private void Parse(Stream stream)
        {
            byte[] data;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }

            // The body starts with "--boundary\r\n".
            int firstLineEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n"), 0);
            // Needs "--" and at least one boundary character before the first CRLF; with no CRLF
            // at all, IndexOf gives -1 and parsing stops.
            if (firstLineEnd < 3 || data[0] != '-' || data[1] != '-')
                return;
            // A part ends at CRLF followed by the first line. For example, "--XYZ" gives the
            // 7-byte delimiter "\r\n--XYZ", so the CRLF before a boundary is not part of the body.
            byte[] delimiter = new byte[firstLineEnd + 2];
            delimiter[0] = (byte)'\r';
            delimiter[1] = (byte)'\n';
            Array.Copy(data, 0, delimiter, 2, firstLineEnd);

            int partStart = firstLineEnd + 2;
            while (true)
            {
                int partEnd = IndexOf(data, delimiter, partStart);
                if (partEnd < 0)
                    return; // no closing boundary
                if (!ParsePart(data, partStart, partEnd))
                    return;
                int after = partEnd + delimiter.Length;
                // "--" right after a delimiter marks the closing boundary; any other bytes are
                // taken as the start of the next part.
                if (after + 1 < data.Length && data[after] == '-' && data[after + 1] == '-')
                    break; // closing boundary
                partStart = after + 2; // skip the CRLF after the boundary
            }
            Success = true;
        }

        private bool ParsePart(byte[] data, int start, int end)
        {
            int headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            // A part whose blank line ending the headers is missing, or lies beyond the part's
            // end, fails the whole form.
            if (headerEnd < 0 || headerEnd > end)
                return false;
            string headers = Encoding.UTF8.GetString(data, start, headerEnd - start);
            int bodyStart = headerEnd + 4;

            // The \b keeps name= from matching inside filename=, since there is no word boundary
            // between "file" and "name".
            var name = Regex.Match(headers, "Content-Disposition:[^\r\n]*?\\bname=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            if (!name.Success)
                return false;
            var filename = Regex.Match(headers, "Content-Disposition:[^\r\n]*?\\bfilename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            var contentType = Regex.Match(headers, "Content-Type:\\s*([^\r\n]*)", RegexOptions.IgnoreCase);

            // A part of the file field that has no filename attribute is stored as a text
            // parameter instead.
            if (name.Groups[1].Value == filePartName && filename.Success)
            {
                // Backslashes become slashes so GetFileName strips the client's directory, e.g.
                // "C:\docs\a.txt" gives "a.txt"; an empty filename attribute yields null.
                Filename = filename.Groups[1].Value.Length > 0 ? Path.GetFileName(filename.Groups[1].Value.Replace('\\', '/')) : null;
                ContentType = contentType.Success ? contentType.Groups[1].Value.Trim() : null;
                FileContents = new byte[end - bodyStart];
                Array.Copy(data, bodyStart, FileContents, 0, FileContents.Length);
            }
            else
            {
                // When a field name repeats, the value of its last part is kept.
                Parameters[name.Groups[1].Value] = Encoding.UTF8.GetString(data, bodyStart, end - bodyStart);
            }
            return true;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            // A plain byte-by-byte search; it returns -1 when the pattern cannot fit between start
            // and the end of data.
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
