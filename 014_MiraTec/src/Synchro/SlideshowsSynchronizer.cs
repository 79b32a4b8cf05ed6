/*
 * Two-way synchronization of a book's slideshows, their slides and their slide annotations between
 * the local database and the server, run as a chain of steps linked by HTTP callbacks. Slideshows
 * found on the server first pass through DownloadSlides and DownloadAnnotations, which fetch their
 * slides and annotations, and then TransferSlideshows applies each change. Updated or newly
 * uploaded slideshows then go to SynchroSlides, which transfers their slides and annotations and
 * reorders the slides before the next slideshow is taken. Every step reads the shared
 * currentTransfer and currentSlideTransfer fields, so only one request is outstanding at a time.
 */
using System;
using System.Collections.Generic;
using MiraTec.Model.VO;
using Newtonsoft.Json;

namespace MiraTec.Synchro
{
    class SlideshowsSynchronizer : SynchroWorker
    {
        /// <summary>
        /// Ends the run; its argument is true when a request or parsing failed and false otherwise.
        /// </summary>
        SynchronizerDelegate synchronizerDelegate;

        /// <summary>
        /// The slideshow item being handled. It is reassigned at each dequeue in every phase and
        /// read by all later callbacks, including the slide and annotation ones, to build URLs and
        /// find local ids.
        /// </summary>
        SlideshowToTransfer currentTransfer;
        /// <summary>
        /// Filled by DownloadSlides; each item here already has its server slides and is waiting
        /// for its server annotations.
        /// </summary>
        Queue<SlideshowToTransfer> slideshowsToDownloadAnnotations;
        /// <summary>
        /// Slideshows that exist on the server and need a change. Every item here carries a
        /// distantSlideshow, whose distantId forms the request URLs.
        /// </summary>
        Queue<SlideshowToTransfer> slideshowsToDownloadSlides;
        /// <summary>
        /// Items ready to apply. Local-only new slideshows and local deletions are put here during
        /// the comparison, ahead of the items that DownloadAnnotations adds later.
        /// </summary>
        Queue<SlideshowToTransfer> slideshowsToTransfer;
        /// <summary>
        /// Slideshows whose slides still need comparing. It holds at most the slideshow just
        /// transferred, because each enqueue is followed at once by SynchroSlides.
        /// </summary>
        Queue<SlideshowToTransfer> slideshowsToSynchoSlides;

        /// <summary>
        /// The slide item being handled; read by the slide callbacks.
        /// </summary>
        SlideToTransfer currentSlideTransfer;
        /// <summary>
        /// Slide changes for the slideshow in currentTransfer; it is empty again before
        /// SynchroSlides takes another slideshow.
        /// </summary>
        Queue<SlideToTransfer> slidesToTransfer;

        /// <summary>
        /// Annotation requests for the slide in currentSlideTransfer; drained before TransferSlides
        /// takes the next slide.
        /// </summary>
        Queue<SlideAnnotationToSend> slidesAnnotationsToTransfer;

        public SlideshowsSynchronizer(string id, DatabaseHelper dbHelper, SynchronizerDelegate synchroDelegate)
            : base(id, dbHelper)
        {
            synchronizerDelegate = synchroDelegate;

            this.slideshowsToDownloadAnnotations = new Queue<SlideshowToTransfer>();
            this.slideshowsToDownloadSlides = new Queue<SlideshowToTransfer>();
            this.slideshowsToTransfer = new Queue<SlideshowToTransfer>();
            this.slideshowsToSynchoSlides = new Queue<SlideshowToTransfer>();

            this.slidesToTransfer = new Queue<SlideToTransfer>();
            this.slidesAnnotationsToTransfer = new Queue<SlideAnnotationToSend>();
        }

        /// <summary>
        /// Finalizer that empties the six queues when the object is collected.
        /// </summary>
        ~SlideshowsSynchronizer()
        {
            slideshowsToDownloadAnnotations.Clear();
            slideshowsToDownloadSlides.Clear();
            slideshowsToTransfer.Clear();
            slideshowsToSynchoSlides.Clear();

            slidesToTransfer.Clear();
            slidesAnnotationsToTransfer.Clear();
        }

        #region API partie 1  : récupération des slideshows

        /// <summary>
        /// Entry point: fetches the book's slideshow list and continues in GetSlideshowsProcessed.
        /// </summary>
        public void StartSynchro()
        {
            ProcessHttpRequest("epubs/" + bookId + "/slideshows", "GET", null, true, GetSlideshowsProcessed);
        }

        /// <summary>
        /// Compares local and server slideshows and sorts them into queues. A failed request
        /// reports an error, while a cancellation after a successful request reports none. Any
        /// exception is traced and reported as an error.
        /// </summary>
        protected void GetSlideshowsProcessed(bool success)
        {
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                SlideshowsVO localSlideshows =  databaseHelper.slideshows.LoadSlideshowsVO(username, bookId, true);
                SlideshowsVO distantSlideshows = JsonConvert.DeserializeObject<SlideshowsVO>(responseContent);

                // Local slideshows that never reached the server have no distantId and are
                // created remotely unless they were deleted locally.
                foreach (SlideshowVO localSlideshow in localSlideshows.slideshows)
                {
                    if (localSlideshow.distantId == null && !localSlideshow.deleted)
                    {
                        slideshowsToTransfer.Enqueue(new SlideshowToTransfer(localSlideshow, null, TransferState.New, TransferDirection.LocalToDistant));
                    }
                }

                foreach (SlideshowVO distantSlideshow in distantSlideshows.slideshows)
                {
                    // Copies the server id into distantId, the field used later for pairing and
                    // for request URLs.
                    distantSlideshow.distantId = distantSlideshow.id;

                    // Pairs the server slideshow with the local one already linked to it.
                    SlideshowVO localSlideshow = localSlideshows.slideshows.Find(delegate(SlideshowVO x) { return (x.distantId != null && x.distantId.Equals(distantSlideshow.id)); });

                    if (localSlideshow == null)
                    {
                        // Server-only slideshows are queued for download unless the server marks
                        // them deleted.
                        if (!distantSlideshow.deleted)
                        {
                            slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(null, distantSlideshow, TransferState.New, TransferDirection.DistantToLocal));
                        }
                    }
                    else if (localSlideshow.modificationDate < distantSlideshow.modificationDate)
                    {
                        // The local copy is older, for example a local modificationDate of 5
                        // against 7 on the server, so the server state wins as a local delete or
                        // update.
                        if (distantSlideshow.deleted)
                        {
                            slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Delete, TransferDirection.DistantToLocal));
                        }
                        else
                        {
                            slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Update, TransferDirection.DistantToLocal));
                        }
                    }
                    else if (localSlideshow.modificationDate > distantSlideshow.modificationDate)
                    {
                        // The local copy is newer. A local deletion goes straight to
                        // slideshowsToTransfer, while a local update first downloads the server
                        // slides so they can be compared and reordered. Equal dates queue nothing.
                        if (localSlideshow.deleted)
                        {
                            slideshowsToTransfer.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Delete, TransferDirection.LocalToDistant));
                        }
                        else
                        {
                            slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Update, TransferDirection.LocalToDistant));
                        }
                    }
                }

                // Starts the download phase; with empty queues it passes straight through to
                // TransferSlideshows.
                DownloadSlides();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Synchro slideshows - GetSlideshowsProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }

        #endregion

        /// <summary>
        /// Fetches the server slides of each queued slideshow in turn. Each item moves to
        /// slideshowsToDownloadAnnotations before its request, and GetSlidesProcessed fills
        /// currentTransfer. A cancellation ends the run without error, and an empty queue moves on
        /// to the annotations.
        /// </summary>
        private void DownloadSlides()
        {
            if (cancelled)
            {
                synchronizerDelegate(false);
                return;
            }

            if (slideshowsToDownloadSlides.Count == 0)
            {
                DownloadAnnotations();
                return;
            }

            currentTransfer = this.slideshowsToDownloadSlides.Dequeue();
            slideshowsToDownloadAnnotations.Enqueue(currentTransfer);
            ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides", "GET", null, true, GetSlidesProcessed);
        }

        /// <summary>
        /// Stores the server slides on the current item and sets each one's distantId from its id,
        /// then fetches the next slideshow's slides.
        /// </summary>
        protected void GetSlidesProcessed(bool success)
        {
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                currentTransfer.distantSlides = JsonConvert.DeserializeObject<SlidesVO>(responseContent);

                foreach (SlideVO distantSlide in currentTransfer.distantSlides.slides)
                {
                    distantSlide.distantId = distantSlide.id;
                }

                DownloadSlides();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Synchro slideshows - GetSlidesProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }

        /// <summary>
        /// Second download pass over the same slideshows, in the same order. Each item moves to
        /// slideshowsToTransfer, behind any entries queued during the comparison.
        /// </summary>
        private void DownloadAnnotations()
        {
            if (cancelled)
            {
                synchronizerDelegate(false);
                return;
            }

            if (slideshowsToDownloadAnnotations.Count == 0)
            {
                TransferSlideshows();
                return;
            }

           currentTransfer = this.slideshowsToDownloadAnnotations.Dequeue();
            slideshowsToTransfer.Enqueue(currentTransfer);
           ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/annotations", "GET", null, true, GetAnnotationsProcessed);
        }

        /// <summary>
        /// Stores the server's per-slide annotations on the current item; TransferSlides and
        /// UpdateSlideProcessed look them up by slide id later.
        /// </summary>
        protected void GetAnnotationsProcessed(bool success)
        {
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                currentTransfer.distantAnnotations = JsonConvert.DeserializeObject<SlidesAnnotationsVO>(responseContent);

                DownloadAnnotations();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Synchro slideshows - GetAnnotationsProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }

        #region Transfert des slideshows en local / API
        /// <summary>
        /// Applies one slideshow change. Server-to-local changes are written to the database and
        /// followed at once by SynchroSlides; local-to-server changes go out as HTTP requests whose
        /// callbacks call SynchroSlides. SynchroSlides comes back here when it has nothing left, so
        /// this method runs once per queued slideshow. An empty queue or a cancellation ends the
        /// run without error.
        /// </summary>
        private void TransferSlideshows()
        {
            if (cancelled || slideshowsToTransfer.Count == 0)
            {
                synchronizerDelegate(false);
                return;
            }

            currentTransfer = this.slideshowsToTransfer.Dequeue();

            if (currentTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                // A new server slideshow is written in full here, with all its slides and
                // annotations, so it never goes through the slide comparison.
                if (currentTransfer.transferState == TransferState.New)
                {
                    // Save distant slideshow in local database
                    string localId = databaseHelper.slideshows.SaveSlideShow(currentTransfer.distantSlideshow, username, bookId);

                    // Save distant slides in local database
                    foreach (SlideVO dSlide in currentTransfer.distantSlides.slides)
                    {
                        if (!dSlide.deleted)
                        {
                            databaseHelper.slides.SaveSlide(dSlide, localId, username, bookId);
                        }
                    }

                    // Save distant annotation in local database
                    SlidesVO localSlides = databaseHelper.slides.LoadSlidesVO(localId, username, bookId, false);
                    // The slides are reloaded so that each server annotation list, keyed by server
                    // slide id, can be matched to the local slide saved from it.
                    foreach (SlideAnnotationsVO slideAnnotations in currentTransfer.distantAnnotations.slides)
                    {
                        // Annotations whose slide has no local match are not saved.
                        SlideVO localSlide = localSlides.slides.Find(delegate(SlideVO x) { return x.distantId.Equals(slideAnnotations.id); });

                        if (localSlide != null)
                        {
                            foreach (AnnotationVO annotation in slideAnnotations.annotations)
                            {
                                if (!annotation.deleted)
                                {
                                    // The annotation's slideId is changed from the server slide id
                                    // to the new local slide id.
                                    annotation.slideId = localSlide.id;
                                    databaseHelper.annotations.saveAnnotation(annotation, username, bookId);
                                }
                            }
                        }
                    }
                }
                else if (currentTransfer.transferState == TransferState.Update)
                {
                    // Update slideshow's local data
                    databaseHelper.slideshows.UpdateSlideShow(currentTransfer.distantSlideshow, currentTransfer.localSlideshow.id, username, bookId);

                    // The slide lists are compared next in SynchroSlides, against the server
                    // slides downloaded earlier.
                    this.slideshowsToSynchoSlides.Enqueue(currentTransfer);
                }
                else if (currentTransfer.transferState == TransferState.Delete)
                {
                    // Delete slideshow's local data
                    databaseHelper.slideshows.DeleteSlideshows(currentTransfer.localSlideshow.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);
                }

                // When nothing is queued for slide comparison, this leads straight back to
                // TransferSlideshows for the next item.
                SynchroSlides();
            }
            else
            {
                // The request body is a copy of the local slideshow built as AnonymousSlideshowVO.
                AnonymousSlideshowVO anonymousSlide = new AnonymousSlideshowVO((AnonymousSlideshowVO)currentTransfer.localSlideshow);

                if (currentTransfer.transferState == TransferState.New)
                {
                    // Create slideshow on distant
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows", "POST", anonymousSlide, true, NewSlideshowsProcessed);
                }
                else if (currentTransfer.transferState == TransferState.Update)
                {
                    // Update distant slideshow
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId, "PUT", anonymousSlide, true, UpdateSlideshowsProcessed);
                }
                else if (currentTransfer.transferState == TransferState.Delete)
                {
                    // Delete distant slideshow
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId, "DELETE", anonymousSlide, true, DeleteSlideshowsProcessed);
                }
            }
        }

        /// <summary>
        /// After the server creates the slideshow, the returned object replaces distantSlideshow,
        /// so later slide and annotation URLs use the new server id; the local row stores that id
        /// as its distantId.
        /// </summary>
        private void NewSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // On récupère les infos distantes de l'élément nouvellement crée
            currentTransfer.distantSlideshow = JsonConvert.DeserializeObject<SlideshowVO>(responseContent);
            currentTransfer.distantSlideshow.distantId = currentTransfer.distantSlideshow.id;

            // On met à jour les informations locales pour mettre à jour les dates de modif (imposées par le serveur)
            currentTransfer.localSlideshow.distantId = currentTransfer.distantSlideshow.id;
            databaseHelper.slideshows.UpdateSlideShow(currentTransfer.localSlideshow, currentTransfer.localSlideshow.id, username, bookId);

            // A slideshow created on the server still has its local slides to upload. With
            // distantSlides null, all non-deleted ones go as New.
            this.slideshowsToSynchoSlides.Enqueue(currentTransfer);

            SynchroSlides();
        }

        private void UpdateSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Slides are compared only after the server has accepted the slideshow update.
            this.slideshowsToSynchoSlides.Enqueue(currentTransfer);

            SynchroSlides();
        }

        /// <summary>
        /// A deletion needs no slide comparison; SynchroSlides finds its queue empty and returns to
        /// TransferSlideshows.
        /// </summary>
        private void DeleteSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // On supprime localement le slideshow de la base de données, sans enrgistrer de suppression (car déjà supprimé distant)
            databaseHelper.slideshows.DeleteSlideshows(currentTransfer.localSlideshow.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);

            SynchroSlides();
        }
        #endregion

        #region API partie 2 : récupération des slides d'un slideshow

        /// <summary>
        /// Compares the local slides of the slideshow just transferred with its server slides,
        /// queues the slide changes and runs them. It is also reached from UpdateSlideOrder and
        /// OrderProcessed once a slideshow's slides are done. With an empty queue it goes back to
        /// TransferSlideshows.
        /// </summary>
        private void SynchroSlides()
        {
            if (this.slideshowsToSynchoSlides.Count == 0)
            {
                TransferSlideshows();
                return;
            }

            currentTransfer = this.slideshowsToSynchoSlides.Dequeue();

            // Local slides and annotations are loaded only now, after the slideshow itself was
            // transferred. The SlideVO objects in this list are the same ones queued below, so ids
            // set on them later are visible to UpdateSlideOrder.
            currentTransfer.localSlides = databaseHelper.slides.LoadSlidesVO(currentTransfer.localSlideshow.id, username, bookId, true);
            currentTransfer.localAnnotations = databaseHelper.slides.LoadSlidesAnnotationsVO(currentTransfer.localSlideshow.id, username, bookId);

            foreach (SlideVO localSlide in currentTransfer.localSlides.slides)
            {
                // Local slides never sent to the server are uploaded unless they are deleted
                // locally.
                if (localSlide.distantId == null && !localSlide.deleted)
                {
                    slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, null, TransferState.New, TransferDirection.LocalToDistant));
                }
            }

            if (currentTransfer.distantSlides != null)
            {
                foreach (SlideVO distantSlide in currentTransfer.distantSlides.slides)
                {
                    distantSlide.distantId = distantSlide.id;

                    // Same pairing and date rules as for slideshows: server-only slides are
                    // downloaded, the newer side wins, and equal dates queue nothing.
                    SlideVO localSlide = currentTransfer.localSlides.slides.Find(delegate(SlideVO x) { return (x.distantId != null && x.distantId.Equals(distantSlide.id)); });

                    if (localSlide == null)
                    {
                        if (!distantSlide.deleted)
                        {
                            slidesToTransfer.Enqueue(new SlideToTransfer(null, distantSlide, TransferState.New, TransferDirection.DistantToLocal));
                        }
                    }
                    else if (localSlide.modificationDate < distantSlide.modificationDate)
                    {
                        if (distantSlide.deleted)
                        {
                            slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Delete, TransferDirection.DistantToLocal));
                        }
                        else
                        {
                            slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Update, TransferDirection.DistantToLocal));
                        }
                    }
                    else if (localSlide.modificationDate > distantSlide.modificationDate)
                    {
                        if (localSlide.deleted)
                        {
                            slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Delete, TransferDirection.LocalToDistant));
                        }
                        else
                        {
                            slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Update, TransferDirection.LocalToDistant));
                        }
                    }
                }
            }

            TransferSlides();
        }
        #endregion

        #region Transfert des slides en local / API
        /// <summary>
        /// Applies one slide change within currentTransfer's slideshow. Server-to-local changes are
        /// written locally and the next slide follows by direct recursion, while uploads go out as
        /// HTTP requests. An empty queue moves on to UpdateSlideOrder.
        /// </summary>
        private void TransferSlides()
        {
            if (slidesToTransfer.Count == 0)
            {
                UpdateSlideOrder();
                return;
            }

            currentSlideTransfer = this.slidesToTransfer.Dequeue();

            if (currentSlideTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                if (currentSlideTransfer.transferState == TransferState.New)
                {
                    // Save distant slide in local database
                    string localSlideId = databaseHelper.slides.SaveSlide(currentSlideTransfer.distantSlide, currentTransfer.localSlideshow.id, username, bookId);

                    // Save distant annotation in local database
                    SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(delegate(SlideAnnotationsVO x) { return x.id.Equals(currentSlideTransfer.distantSlide.distantId); });

                    // The server annotations of a new slide are found by its server id; a slide
                    // with no entry gets no annotations.
                    if (slideAnnotations != null)
                    {
                        foreach (AnnotationVO annotation in slideAnnotations.annotations)
                        {
                            if (!annotation.deleted)
                            {
                                annotation.slideId = localSlideId;
                                databaseHelper.annotations.saveAnnotation(annotation, username, bookId);
                            }
                        }
                    }
                }
                else if (currentSlideTransfer.transferState == TransferState.Update)
                {
                    // Update slide's local data
                    databaseHelper.slides.UpdateSlide(currentSlideTransfer.distantSlide, currentSlideTransfer.localSlide.id, currentTransfer.localSlideshow.id, username, bookId);

                    // On update les annotations pour chaque slide à mettre à jour :
                    // => récupération des annotations distantes de la slide
                    // => suppression des annotations locales de la slide
                    // => enregistrement en local des nouvelles annotations
                    databaseHelper.annotations.deleteSlideAnnotations(currentSlideTransfer.localSlide.id, username, bookId);
                    // Looked up by the slide's server id. Because the local annotations were
                    // deleted just above, the slide ends up with only the server's non-deleted
                    // annotations.
                    SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(delegate(SlideAnnotationsVO x) { return x.id.Equals(currentSlideTransfer.distantSlide.distantId); });
                    if (slideAnnotations != null)
                    {
                        foreach (AnnotationVO annotation in slideAnnotations.annotations)
                        {
                            if (!annotation.deleted)
                            {
                                annotation.slideId = currentSlideTransfer.localSlide.id;
                                databaseHelper.annotations.saveAnnotation(annotation, username, bookId);
                            }
                        }
                    }
                }
                else if (currentSlideTransfer.transferState == TransferState.Delete)
                {
                    // Delete slide's local data
                    databaseHelper.slides.DeleteSlide(currentSlideTransfer.localSlide.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);
                }

                // Continues with the next slide without a request.
                TransferSlides();
            }
            else
            {
                // The request body is a copy of the local slide built as AnonymousSlideVO; the
                // URLs use the slideshow's server id.
                AnonymousSlideVO anonymousSlide = new AnonymousSlideVO((AnonymousSlideVO)currentSlideTransfer.localSlide);

                if (currentSlideTransfer.transferState == TransferState.New)
                {
                    // Create slide on distant
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides", "POST", anonymousSlide, true, NewSlideProcessed);
                }
                else if (currentSlideTransfer.transferState == TransferState.Update)
                {
                    // Update distant slide
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentSlideTransfer.distantSlide.distantId, "PUT", anonymousSlide, true, UpdateSlideProcessed);
                }
                else if (currentSlideTransfer.transferState == TransferState.Delete)
                {
                    // Delete distant slide
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentSlideTransfer.distantSlide.distantId, "DELETE", anonymousSlide, true, DeleteSlideProcessed);
                }
            }
        }

        /// <summary>
        /// After the server creates the slide, its id becomes the local slide's distantId, and the
        /// slide's local annotations are queued for upload under that server slide.
        /// TransferSlideAnnotations sends them and then returns to TransferSlides.
        /// </summary>
        private void NewSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // On récupère les infos distantes de l'élément nouvellement crée
            SlideVO newSlide = JsonConvert.DeserializeObject<SlideVO>(responseContent);

            // On met à jour les informations locales pour mettre à jour les dates de modif (imposées par le serveur)
            currentSlideTransfer.localSlide.distantId = newSlide.id;
            databaseHelper.slides.UpdateSlide(currentSlideTransfer.localSlide, currentSlideTransfer.localSlide.id, currentTransfer.localSlideshow.id, username, bookId);

            // Send local slide annotations
            // note : no need to delete because new distant slide
            SlideAnnotationsVO slideAnnotations = currentTransfer.localAnnotations.slides.Find(delegate(SlideAnnotationsVO x) { return x.id.Equals(currentSlideTransfer.localSlide.id); });
            // Local annotations are keyed by local slide id; a slide with no entry has nothing to
            // send.
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    // On update l'id de la slide de l'annotation pour transmettre l'id distant
                    annotation.slideId = newSlide.id;
                    // The server slide id is also stored on the item because it forms the POST
                    // URL.
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, newSlide.id, TransferState.New));
                }
            }

            TransferSlideAnnotations();
        }

        /// <summary>
        /// Replaces the server annotations of an updated slide with the local ones. Every server
        /// annotation is queued for deletion first and every local annotation for creation after,
        /// so all deletes are sent before any post.
        /// </summary>
        private void UpdateSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Suppression côté distant des annotations existantes dans le distant
            SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(delegate(SlideAnnotationsVO x) { return x.id.Equals(currentSlideTransfer.distantSlide.id); });
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    // Delete requests use each server annotation's own id.
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, currentSlideTransfer.distantSlide.id, TransferState.Delete));
                }
            }

            // Envoi des nouvelles annotations
            slideAnnotations = currentTransfer.localAnnotations.slides.Find(delegate(SlideAnnotationsVO x) { return x.id.Equals(currentSlideTransfer.localSlide.id); });
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    // On update l'id de la slide de l'annotation pour transmettre l'id distant
                    annotation.slideId = currentSlideTransfer.distantSlide.id;
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, currentSlideTransfer.distantSlide.id, TransferState.New));
                }
            }

            TransferSlideAnnotations();
        }

        /// <summary>
        /// The local slide is removed only after the server accepts the DELETE.
        /// </summary>
        private void DeleteSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // On supprime localement la slide de la base de données, sans enrgistrer de suppression (car déjà supprimé distant)
            databaseHelper.slides.DeleteSlide(currentSlideTransfer.localSlide.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);

            TransferSlides();
        }
        #endregion

        #region Transfert des annotations en local / API
        /// <summary>
        /// Sends the queued annotation requests for the current slide one at a time;
        /// AnnotationProcessed calls this again. An empty queue returns to TransferSlides for the
        /// next slide.
        /// </summary>
        private void TransferSlideAnnotations()
        {
            if (slidesAnnotationsToTransfer.Count == 0)
            {
                TransferSlides();
                return;
            }

            SlideAnnotationToSend currentAnnotationTransfer = this.slidesAnnotationsToTransfer.Dequeue();
            AnonymousAnnotationVO anonymousAnnotation = new AnonymousAnnotationVO((AnonymousAnnotationVO)currentAnnotationTransfer.annotation);

            // New posts the annotation to the slide's annotation list; Delete addresses a server
            // annotation by its id.
            if (currentAnnotationTransfer.transferState == TransferState.New)
            {
                ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentAnnotationTransfer.distantSlideId + "/annotations", "POST", anonymousAnnotation, true, AnnotationProcessed);
            }
            else if (currentAnnotationTransfer.transferState == TransferState.Delete)
            {
                ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentAnnotationTransfer.distantSlideId + "/annotations/" + currentAnnotationTransfer.annotation.id, "DELETE", anonymousAnnotation, true, AnnotationProcessed);
            }
        }

        private void AnnotationProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }
            TransferSlideAnnotations();
        }
        #endregion

        #region API partie 3 : réordo des slides d'un slideshow
        /// <summary>
        /// Reconciles slide order for updated slideshows only; new and deleted slideshows skip
        /// straight to SynchroSlides. The slide list of the newer side leads, the order is applied
        /// to the local database, and then it is sent to the server with the winning side's
        /// modificationDate.
        /// </summary>
        private void UpdateSlideOrder()
        {
            if (currentTransfer.transferState != TransferState.Update)
            {
                SynchroSlides();
                return;
            }

            SlidesOrder order = new SlidesOrder();
            if (currentTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                // The server side won: its list leads and slides found only locally are slotted
                // in.
                order.order = ComputeSlideOrder(currentTransfer.distantSlides, currentTransfer.localSlides);
                order.modificationDate = currentTransfer.distantSlideshow.modificationDate;
            }
            else if (currentTransfer.transferDirection == TransferDirection.LocalToDistant)
            {
                // The local side won and its list leads. Slides uploaded during this run already
                // carry the server id that NewSlideProcessed set on them.
                order.order = ComputeSlideOrder(currentTransfer.localSlides, currentTransfer.distantSlides);
                order.modificationDate = currentTransfer.localSlideshow.modificationDate;
            }

            // réordo local
            List<string> localIds = new List<string>();
            // Reloads the local slides after the slide transfers, so slides saved from the server
            // are included.
            SlidesVO slides = databaseHelper.slides.LoadSlidesVO(currentTransfer.localSlideshow.id, username, bookId, false);
            // Maps each server id to a local id; ids with no local slide are dropped.
            foreach (string distantId in order.order)
            {
                SlideVO slide = slides.slides.Find(delegate(SlideVO x) { return x.distantId == distantId; });
                if (slide != null) localIds.Add(slide.id);
            }
            databaseHelper.slides.ReorderSlides(localIds, currentTransfer.localSlideshow.id);

            // réordo distant
            ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides", "PUT", order, true, OrderProcessed);
        }

        /// <summary>
        /// Once the server accepts the order, the next slideshow is taken through SynchroSlides.
        /// </summary>
        private void OrderProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            SynchroSlides();
        }

        /// <summary>
        /// Merges two slide lists into one order of server ids. The non-deleted slides of
        /// latestSlides come first, in their own order. Each non-deleted slide of previousSlides
        /// that latestSlides lacks goes just before the nearest later slide of previousSlides
        /// already in the order, or at the end if there is none. Slides marked deleted in
        /// latestSlides are left out.
        /// </summary>
        private List<string> ComputeSlideOrder(SlidesVO latestSlides, SlidesVO previousSlides)
        {
            List<string> order = new List<string>();
            foreach (SlideVO slide in latestSlides.slides)
            {
                if (!slide.deleted) order.Add(slide.distantId);
            }

            // Insert position for slides missing from latestSlides; it starts at the end of the
            // order.
            int placeholderId = order.Count;
            // Walks previousSlides from last to first. Example: latest A,B,C and previous A,X,B,Y
            // start as A,B,C. Y is inserted at index 3, B moves the position to 1, X is inserted
            // at 1, and A moves it to 0, giving A,X,B,C,Y.
            for (int i = previousSlides.slides.Count - 1; i >= 0; i--)
            {
                SlideVO slide = previousSlides.slides[i];
                // Skipped when the slide is deleted in previousSlides or marked deleted in
                // latestSlides.
                if (!slide.deleted && !latestSlides.slides.Exists(delegate(SlideVO x) { return x.deleted && x.distantId == slide.distantId; }))
                {
                    int index = order.FindIndex(delegate(string x) { return x == slide.distantId; });
                    if (index == -1)
                    {
                        // it's not in the last order so we can't re-order the last slides
                        // we add the slide at the placeholder position or at the beginning of the file
                        order.Insert(placeholderId, slide.distantId);
                    }
                    else
                    {
                        // the previous slide is present therefore we can't set future slides before the last found sequence
                        // so we update the placeholder index
                        placeholderId = index;
                    }
                }
            }

            return order;
        }
        #endregion
    }
}
