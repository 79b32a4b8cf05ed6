/*
 * Handles a book's annotations by HTTP method for the current user. GET loads all of them for
 * bookId. POST reads a multipart body and saves either an audio annotation or a plain one. PUT
 * updates the annotation named in the path, and DELETE removes it. Any non-null responseContent
 * from the database calls turns the status to 200.
 */
using Chromium;
using Chromium.Event;

using System;
using System.Collections.Generic;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookAnnotations : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        private string annotationId;

        /// <summary>
        /// parameters is the split request path; a fifth segment, at index 4, is taken as the
        /// annotation id.
        /// </summary>
        public WSBookAnnotations(DatabaseHelper db, string bId, string[] parameters)
        {
            if (parameters.Length >= 5)
            {
                annotationId = parameters[4];
            }

            dbHelper = db;
            bookId = bId;

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET")
            {
                responseContent = dbHelper.annotations.loadAnnotations(dbHelper.currentUser.username, bookId, null);
            }
            else if (e.Request.Method == "POST" || e.Request.Method == "PUT")
            {
                if (e.Request.Method == "POST")
                {
                    List<string> parts = ReadMultiPartPostData(e.Request);

                    if (parts != null && parts.Count > 0)
                    {
                        // Exactly two parts go to SaveAudioAnnotation together; any other count
                        // sends only the first part to saveAnnotation.
                        if (parts.Count == 2)
                        {
                            responseContent = dbHelper.annotations.SaveAudioAnnotation(parts[0], parts[1], dbHelper.currentUser.username, bookId, null);
                        }
                        else
                        {
                            responseContent = dbHelper.annotations.saveAnnotation(parts[0], dbHelper.currentUser.username, bookId, (string)null);
                        }
                    }
                }
                else if (e.Request.Method == "PUT")
                {
                    string postdata = ReadPostData(e.Request);

                    // A PUT without an id in the path or without a body leaves the response and
                    // status untouched.
                    if (annotationId != null && postdata != null)
                    {
                        responseContent = dbHelper.annotations.updateAnnotation(postdata, annotationId, dbHelper.currentUser.username, bookId, (string)null);
                    }
                }
            }
            else if (e.Request.Method == "DELETE")
            {
                if (annotationId != null)
                {
                    dbHelper.annotations.deleteAnnotation(annotationId, bookId, true, null);
                    // Deleting returns no content, so the 204 is set here rather than by the
                    // responseContent check below.
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                }
            }

            if (responseContent != null)
            {
                responseStatusCode = 200;
                responseStatusText = "OK";
            }

            e.SetReturnValue(true);
            e.Callback.Continue();
        }
    }
}
