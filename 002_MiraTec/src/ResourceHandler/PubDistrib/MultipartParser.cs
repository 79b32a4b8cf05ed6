/*
 * Splits a multipart body into the text of each part. The first line is taken as the boundary.
 * Each part's payload runs from the blank line after its headers up to the next CRLF followed by
 * the boundary. ContentStrings stays null when the content has no CRLF at all; otherwise it is a
 * list, which may be empty.
 */
using System;
using System.Collections.Generic;

namespace MiraTec.ResourceHandler.PubDistrib
{
    public class MultipartParser
    {
        public MultipartParser(string content)
        {
            ContentStrings = null;
            Parse(content);
        }

        private void Parse(string content)
        {
            // Without any CRLF there is no boundary line, so ContentStrings is left null rather
            // than set to an empty list.
            if (content.IndexOf("\r\n") > -1)
            {
                // the first line holds the part boundary
                string delimiter = content.Substring(0, content.IndexOf("\r\n"));

                ContentStrings = new List<string>();

                int partStart = content.IndexOf("\r\n\r\n");
                int partEnd = content.IndexOf("\r\n" + delimiter, partStart);

                while (partEnd > 0)
                {
                    // Example: for "--b\r\nH: v\r\n\r\nabc\r\n--b--", partStart is at the blank
                    // line and partEnd at "\r\n--b", so "abc" is added and the part headers are
                    // dropped.
                    ContentStrings.Add(content.Substring(partStart + "\r\n\r\n".Length, partEnd - partStart - "\r\n\r\n".Length));

                    // The next search starts at the boundary just found, so the following part's
                    // headers are skipped up to its own blank line; when no blank line follows,
                    // partEnd becomes -1 and the loop ends.
                    partStart = content.IndexOf("\r\n\r\n", partEnd);
                    if (partStart > 0)
                    {
                        partEnd = content.IndexOf("\r\n" + delimiter, partStart);
                    }
                    else
                    {
                        partEnd = -1;
                    }
                }
            }
        }

        public List<string> ContentStrings
        {
            get;
            private set;
        }
    }
}
