/*
 * Serves one book's annotations for the current user: GET loads them, POST saves a new text or
 * audio annotation from multipart form data, PUT replaces the annotation named in the path with
 * the request body, and DELETE removes it. The constructor takes the annotation id from the split
 * request path and registers the handler. The handler fills responseContent and the status fields,
 * which the base class then sends. Whenever a body was produced the status becomes 200, so a
 * DELETE's 204 stands only while no content was set.
 */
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

        public WSBookAnnotations(DatabaseHelper db, string bId, string[] parameters)
        {
            // The segment at index 4 is the annotation id. Shorter paths, which address the whole
            // collection, leave it null, and that blocks the PUT and DELETE branches below.
            if (parameters.Length >= 5)
            {
                annotationId = parameters[4];
            }

            dbHelper = db;
            bookId = bId;
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e)
        {
            if (e.Request.Method == "GET") {
                responseContent = dbHelper.annotations.loadAnnotations(dbHelper.currentUser.username, bookId, null);
            }
            else if(e.Request.Method == "POST" || e.Request.Method == "PUT") {
                if (e.Request.Method == "POST")
                {
                    List<String> result = ReadMultiPartPostData(e.Request);
                    if (result != null && result.Count > 0)
                    {
                        // Exactly two multipart parts are stored as an audio annotation, passed in
                        // their received order. Any other non-zero count saves only the first part
                        // as a plain annotation.
                        if (result.Count == 2)
                        {
                            responseContent = dbHelper.annotations.SaveAudioAnnotation(result[0], result[1], dbHelper.currentUser.username, bookId, null);
                        }
                        else
                        {
                            responseContent = dbHelper.annotations.saveAnnotation(result[0], dbHelper.currentUser.username, bookId, null);
                        }
                    }

                }
                else if(e.Request.Method == "PUT") {
                    String postData = ReadPostData(e.Request);
                    if(annotationId != null && postData != null) {
                        responseContent = dbHelper.annotations.updateAnnotation(postData, annotationId, dbHelper.currentUser.username, bookId, null);
                    }
                }
            }
            else if(e.Request.Method == "DELETE" && annotationId != null) {
                dbHelper.annotations.deleteAnnotation(annotationId, bookId, true, null);
                responseStatusCode = 204;
                responseStatusText = "No Content";
            }

            // Any verb that produced a body ends as 200 OK. An unknown verb or a null read leaves
            // the status fields as the base class set them.
            if (responseContent != null) {
                responseStatusCode = 200;
                responseStatusText = "OK";
            }
            // Marks the request as handled and lets the browser go on to read the headers and
            // body.
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

    }
}
