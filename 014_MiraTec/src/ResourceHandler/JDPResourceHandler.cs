using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Chromium;
using MiraTec.ResourceHandler.PubDistrib;

namespace MiraTec.ResourceHandler
{
    /// <summary>
    /// Base for the local resource handlers. Subclasses that hold streams override
    /// ResourceLoadComplete to close them.
    /// </summary>
    public class JDPResourceHandler : CfxResourceHandler
    {
        public virtual void ResourceLoadComplete()
        {
        }
        protected string ReadPostData(CfxRequest request)
        {
            // Only a body made of exactly one element is read. No body, or any other element
            // count, returns null.
            if (request.PostData != null && request.PostData.ElementCount == 1)
            {
                var el = request.PostData.Elements[0];
                var buffer = new byte[el.BytesCount];
                // GetBytes writes to a native pointer, so the bytes go through an unmanaged block
                // that is freed before decoding.
                var ptr = Marshal.AllocHGlobal(el.BytesCount);
                el.GetBytes(el.BytesCount, ptr);
                Marshal.Copy(ptr, buffer, 0, el.BytesCount);
                Marshal.FreeHGlobal(ptr);
                return Encoding.UTF8.GetString(buffer);
            }
            return null;

        }
        /// <summary>
        /// Returns the part bodies of a single-element multipart/form-data request. Returns null
        /// when no such Content-Type header exists or the body has another element count.
        /// </summary>
        protected List<string> ReadMultiPartPostData(CfxRequest request)
        {
            foreach (var header in request.GetHeaderMap())
            {
                // The header name must match exactly, and the first matching header decides the
                // result.
                if (header[0] == "Content-Type" && header[1].StartsWith("multipart/form-data"))
                {
                    if (request.PostData.ElementCount != 1)
                    {
                        break;
                    }
                    var el = request.PostData.Elements[0];
                    var buffer = new byte[el.BytesCount];
                    var ptr = Marshal.AllocHGlobal(el.BytesCount);
                    el.GetBytes(el.BytesCount, ptr);
                    Marshal.Copy(ptr, buffer, 0, el.BytesCount);
                    Marshal.FreeHGlobal(ptr);
                    var content = Encoding.UTF8.GetString(buffer);
                    var parser = new MultipartParser(content);
                    return parser.ContentStrings;
                }
            }
            return null;
        }
    }
}
