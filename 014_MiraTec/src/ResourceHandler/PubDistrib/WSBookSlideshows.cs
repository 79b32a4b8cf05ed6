/*
 * Routes slideshow, slide and slide-annotation requests for one book to the matching database
 * helpers. The target comes from the shape of the split request path and the action from the HTTP
 * verb. The constructor turns the path into a slideshow id, an optional slides or annotations
 * suffix, a slide id and an annotation id. The handler tests those fields in a fixed order, and
 * the first matching combination wins. DELETE always answers 204, and any other verb that produced
 * content answers 200.
 */
using Chromium.Event;
using System;
using System.Collections.Generic;

namespace MiraTec.ResourceHandler.PubDistrib
{
    class WSBookSlideshows : PubDistribResourceHandler
    {
        private DatabaseHelper dbHelper;
        private string bookId;
        private string slideshowId;
        private string slideId;
        private bool slides;
        private bool annotations;
        private string annotationId;

        public WSBookSlideshows(DatabaseHelper db, string bId, string[] parameters) {

            // Segments from index 4: [4] is the slideshow id. [5] is "slides" or "annotations",
            // read only when it is the last segment. [6] is the slide id, any value at [7] marks
            // slide annotations, and [8] is the annotation id. A 9-segment path therefore yields
            // slideshowId, slideId and annotationId, with annotations true.
            if (parameters.Length > 4)
            {
                slideshowId = parameters[4];
            }

            if (parameters.Length == 6)
            {
                slides = parameters[5] == "slides";
                annotations = parameters[5] == "annotations";
            }

            // When a slide id is present, segment 5 is never inspected, so slides stays false.
            if (parameters.Length > 6)
            {
                slideId = parameters[6];
                if (parameters.Length > 7)
                {
                    annotations = true;
                    if (parameters.Length == 9)
                    {
                        annotationId = parameters[8];
                    }
                }
            }

            dbHelper = db;
            bookId = bId;
            ProcessRequest += ProcessRequestHandler;
        }

        private void ProcessRequestHandler(object sender, CfxProcessRequestEventArgs e) {
            // Read for every POST or PUT whichever branch matches. The slide-annotation POST
            // ignores it and reads multipart data instead.
            String postData = null;
            if (e.Request.Method == "POST" || e.Request.Method == "PUT") {
                postData = ReadPostData(e.Request);
            }
            // No slideshow id addresses the list of slideshows: GET loads them and POST creates
            // one.
            if (slideshowId == null)
            {
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slideshows.LoadSlideshows(dbHelper.currentUser.username, bookId, false);
                }
                else if (e.Request.Method == "POST")
                {
                    responseContent = dbHelper.slideshows.SaveSlideShow(postData, dbHelper.currentUser.username, bookId);
                }
            }
            else if (slideId == null && !slides && !annotations)
            {
                // A bare slideshow id: PUT updates it and DELETE removes it. Other verbs produce
                // no content.
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.slideshows.UpdateSlideShow(postData, slideshowId, dbHelper.currentUser.username, bookId);
                }    
                else if (e.Request.Method == "DELETE")
                {
                    dbHelper.slideshows.DeleteSlideshows(slideshowId, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), true);
                }
            }
            else if (slideId == null && slides && !annotations)
            {
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slides.LoadSlides(slideshowId, dbHelper.currentUser.username, bookId, false);
                }
                else if (e.Request.Method == "PUT")
                {
                    // Reordering returns no body. The 204 set here survives because
                    // responseContent stays null, and only a DELETE or a body overrides it below.
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                    dbHelper.slides.ReorderSlides(postData, slideshowId, dbHelper.currentUser.username, bookId);
                }
                else if (e.Request.Method == "POST")
                {
                    responseContent = dbHelper.slides.SaveSlide(postData, slideshowId, dbHelper.currentUser.username, bookId);
                }
            }
            else if (slideId == null && !slides && annotations)
            {
                // The slideshow's slide annotations are only readable here. Other verbs fall
                // through without content.
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slides.LoadSlidesAnnotations(slideshowId, dbHelper.currentUser.username, bookId);
                }
                
            }
            else if(slideId != null && !annotations)
            {
                // A slide id without the annotations marker: PUT updates that slide and DELETE
                // removes it.
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.slides.UpdateSlide(postData, slideId, slideshowId, dbHelper.currentUser.username, bookId);
                }
                else if (e.Request.Method == "DELETE")
                {
                    dbHelper.slides.DeleteSlide(slideId, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), true);
                }

            }
            else if(slideId != null && annotations && annotationId == null)
            {
                if (e.Request.Method == "POST")
                {
                    // Only the first multipart part is saved, as the annotation body attached to
                    // this slide.
                    List<string> result = ReadMultiPartPostData(e.Request);
                    responseContent = dbHelper.annotations.saveAnnotation(result[0], dbHelper.currentUser.username, bookId, slideId);
                }
            }
            else if (slideId != null && annotations && annotationId != null)
            {
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.annotations.updateAnnotation(postData, annotationId, dbHelper.currentUser.username, bookId, slideId);
                }
                else if (e.Request.Method == "DELETE")
                {
                    dbHelper.annotations.deleteAnnotation(annotationId, bookId, true, slideId);
                }
            }


            // DELETE is checked first, so it answers 204 even when no delete branch matched the
            // path.
            if (e.Request.Method == "DELETE")
            {
                responseStatusCode = 204;
                responseStatusText = "No Content";
            }
            else if (responseContent != null)
            {
                responseStatusCode = 200;
                responseStatusText = "OK";
            }
            e.SetReturnValue(true);
            e.Callback.Continue();
        }

    }
}
