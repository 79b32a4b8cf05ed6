/*
 * Picks the resource handler for each local request URL, as a process-wide singleton. Demo mode
 * answers everything with WSDemo. URLs under "/epubs/" are split into path segments: the third
 * segment names a book and the fourth chooses the book operation. Other URLs are matched by
 * substring in a fixed order. Anything unmatched, including unknown book operations, falls through
 * to WSDefault, which forwards the request to the remote server.
 */
using Chromium;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class PubDistribResourceHandlerFactory
    {
        
        /// <summary>
        /// Created once at type initialization, so the certificate callback below is added only
        /// once.
        /// </summary>
        private static readonly PubDistribResourceHandlerFactory instance = new PubDistribResourceHandlerFactory();

        private PubDistribResourceHandlerFactory()
        {
            // Added to the global ServicePointManager, so it affects every HttpWebRequest in the
            // process: a server certificate is accepted only when validation reported no policy
            // errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
        }

        public static PubDistribResourceHandlerFactory Instance
        {
            get
            {
                return instance;
            }
        }

        public GARDEVELResourceHandler getHandlerFromRequest(CfxRequest request, DatabaseHelper db, Form mainForm)
        {

            // Checked before any URL matching, so demo mode never reaches the other handlers.
            if (Properties.Settings.Default.ModeDemo)
            {
                return new WSDemo();
            }

            if (request.Url.Contains("/epubs/"))
            {
                string filePath = request.Url;
                // Keeps the URL from "/epubs/" onward.
                filePath = request.Url.Remove(0, request.Url.IndexOf("/epubs/"));

                // Strips the query, starting at the last "?".
                int lastIndex = filePath.LastIndexOf("?");
                if (lastIndex > 1)
                {
                    filePath = filePath.Remove(lastIndex,filePath.Length - lastIndex);
                }

                // The leading slash makes the first segment empty. "/epubs/abc%20x/download"
                // splits into "", "epubs", "abc%20x" and "download", and after unescaping the book
                // id is "abc x".
                string[] components = filePath.Split('/');

                for(int i = 0; i < components.Length; i ++)
                {
                    components[i] = System.Uri.UnescapeDataString(components[i]);
                }

                // With fewer than four segments only purge is recognised. An unknown fourth
                // segment returns nothing here and ends in WSDefault.
                if (components.Length >= 4)
                {
                    string bookId = components[2];
                    string value = components[3];
                    if (value == "download")
                    {
                        return new WSBookDownload(db, bookId);
                    }
                    else if (value == "lastOpenPage")
                    {
                        return new WSBookLastOpenPage(db, bookId);
                    }
                    else if (value == "synchro")
                    {
                        return new WSBookSynchro(db, bookId);
                    }
                    else if (value == "thumbnails")
                    {
                        return new WSBookThumbnails(db, bookId);
                    }
                    else if (value == "openExternal")
                    {
                        return new WSBookOpenExternal();
                    }
                    else if(value == "usb")
                    {
                        return new WSBookUSB(db, bookId);
                    }
                    else if (value == "annotations")
                    {
                        // Annotations and slideshows receive all segments, so deeper path parts
                        // remain available to them.
                        return new WSBookAnnotations(db, bookId, components);
                    }
                    else if (value == "slideshows")
                    {
                        return new WSBookSlideshows(db, bookId, components);
                    }
                    else if (value == "search")
                    {
                        return new WSBookSearch(bookId);
                    }
                    else if(value == "externalBooks")
                    {
                        return new WSBookExternals(db, bookId);
                    }
                }
                else if (components.Length == 3 && components[2] == "purge")
                {
                    return new WSBooksPurge(db);
                }
            }
            else if (request.Url.Contains("/annotations/") && request.Url.Contains("/audio"))
            {
                return new WSBookAnnotationAudioHandler(db);
            }
            else if (request.Url.Contains("/editorId"))
            {
                return new WSEditorId(db);
            }
            else if (request.Url.Contains("/import"))
            {
                return new WSImport(db);
            }
            else if (request.Url.Contains("/protocol"))
            {
                return new WSProtocol();
            }
            else if (request.Url.Contains("/metadatas"))
            {
                return new WSMetadatas(db);
            }
            else if(request.Url.Contains("/preferences"))
            {
                return new WSPreferences(db);
            }
            else if (request.Url.Contains("/user/books/download-counter"))
            {
                return new WSBookDownloadCounter(db);
            }
            else if (request.Url.Contains("/user"))
            {
                return new WSUser(db);
            }
            else if(request.Url.Contains("/fileSelection"))
            {
                return new WSFileSelection(mainForm);
            }
            else if(request.Url.Contains("/openFile"))
            {
                return new WSFileOpen();
            }
            else if(request.Url.Contains("/hardware-identification"))
            {
                return new WSHardwareIdentification();
            }

            // Fallback for every URL that no branch returned a handler for.
            return new WSDefault();
        }
    }
}
