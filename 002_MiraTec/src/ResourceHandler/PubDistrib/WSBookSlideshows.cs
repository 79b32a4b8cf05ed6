/*
 * Routes slideshow, slide and slide-annotation requests. The constructor reads path segments into
 * fields, and the handler picks a branch from which fields are set, then acts on the HTTP method.
 * For POST and PUT the body is read before dispatch. DELETE always answers 204, and any other
 * method answers 200 when responseContent is non-null.
 */
using Chromium;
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

        /// <summary>
        /// Segment mapping: index 4 is the slideshow id; with exactly 6 segments index 5 must be
        /// "slides" or "annotations"; index 6 is the slide id; an eighth segment sets annotations
        /// whatever its text; with exactly 9, index 8 is the annotation id. Example: 9 segments
        /// with "s1" at 4, "sl2" at 6 and "a3" at 8 give a slide annotation request for a3.
        /// </summary>
        public WSBookSlideshows(DatabaseHelper db, string bId, string[] parameters)
        {
            if (parameters.Length > 4)
            {
                slideshowId = parameters[4];
            }

            if (parameters.Length == 6)
            {
                // Any other word at index 5 leaves both flags false, so the request is routed as
                // one on the slideshow itself.
                slides = parameters[5] == "slides";
                annotations = parameters[5] == "annotations";
            }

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

            ProcessRequest += new CfxProcessRequestEventHandler(ProcessRequestHandler);
        }

        private void ProcessRequestHandler(Object sender, CfxProcessRequestEventArgs e)
        {
            string postdata = null;

            // GET and DELETE keep postdata null; only the branches for POST and PUT use it.
            if (e.Request.Method == "POST" || e.Request.Method == "PUT")
            {
                postdata = ReadPostData(e.Request);
            }

            /* If slideshowId field is not defined */
            if (slideshowId == null)
            {
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slideshows.LoadSlideshows(dbHelper.currentUser.username, bookId, false);
                }
                else if (e.Request.Method == "POST")
                {
                    responseContent = dbHelper.slideshows.SaveSlideShow(postdata, dbHelper.currentUser.username, bookId);
                }
            }
            /* If slideshowId field is defined and no 'slides' word in the path */
            else if (slideId == null && !slides && !annotations)
            {
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.slideshows.UpdateSlideShow(postdata, slideshowId, dbHelper.currentUser.username, bookId);
                }
                else if (e.Request.Method == "DELETE")
                {
                    // Slideshow deletion is given the users data root folder along with the ids.
                    dbHelper.slideshows.DeleteSlideshows(slideshowId, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), true);
                }
                else if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slideshows.LoadSlideshow(dbHelper.currentUser.username, bookId, slideshowId);
                }
            }
            /* If slideshowId field is defined and with 'slides' word in the path */
            else if (slideId == null && slides && !annotations)
            {
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slides.LoadSlides(slideshowId, dbHelper.currentUser.username, bookId, false);
                }
                else if (e.Request.Method == "PUT")
                {
                    // Reordering produces no body, so 204 is set here; the final block would
                    // otherwise leave the default status.
                    responseStatusCode = 204;
                    responseStatusText = "No Content";
                    dbHelper.slides.ReorderSlides(postdata, slideshowId, dbHelper.currentUser.username, bookId);
                }
                else if (e.Request.Method == "POST")
                {
                    responseContent = dbHelper.slides.SaveSlide(postdata, slideshowId, dbHelper.currentUser.username, bookId);
                }
            }
            /* If slideshowId field is defined and with 'annotations' word in the path */
            else if (slideId == null && !slides && annotations)
            {
                if (e.Request.Method == "GET")
                {
                    responseContent = dbHelper.slides.LoadSlidesAnnotations(slideshowId, dbHelper.currentUser.username, bookId);
                }
            }
            /* If slideId field is defined */
            else if (slideId != null && !annotations)
            {
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.slides.UpdateSlide(postdata, slideId, slideshowId, dbHelper.currentUser.username, bookId);
                }
                else if (e.Request.Method == "DELETE")
                {
                    dbHelper.slides.DeleteSlide(slideId, dbHelper.currentUser.username, bookId, PathHelper.GetUsersDataRootFolder(), true);
                }
            }
            /* If slideId field is defined, word 'annotations' in the path and annotationId field is not defined */
            else if (slideId != null && annotations && annotationId == null)
            {
                if (e.Request.Method == "POST")
                {
                    List<string> parts = ReadMultiPartPostData(e.Request);

                    // Only the first multipart part is used, and the saved annotation is tied to
                    // slideId.
                    responseContent = dbHelper.annotations.saveAnnotation(parts[0], dbHelper.currentUser.username, bookId, slideId);
                }
            }
            /* If slideId field is defined, word 'annotations' in the path */
            else if (slideId != null && annotations && annotationId != null)
            {
                if (e.Request.Method == "PUT")
                {
                    responseContent = dbHelper.annotations.updateAnnotation(postdata, annotationId, dbHelper.currentUser.username, bookId, slideId);
                }
                else if (e.Request.Method == "DELETE")
                {
                    dbHelper.annotations.deleteAnnotation(annotationId, bookId, true, slideId);
                }
            }

            // Every DELETE answers 204, even one whose path matched no branch.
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
