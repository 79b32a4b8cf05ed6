/*
 * Runs a two-way sync of a book's slideshows, their slides and their per-slide annotations between
 * the local database and the server. It works as a chain of asynchronous steps in which each HTTP
 * callback starts the next step, so only one request is in flight at a time. The slideshow lists
 * are compared by modification date and sorted into queues, and the distant slides and annotations
 * of each slideshow to download or update are fetched. Each slideshow is then applied locally or
 * sent to the server, and for updated or newly posted ones the same comparison is repeated for
 * slides, followed by annotation requests and a merge of the slide order. The steps share the
 * inherited responseContent and cancelled fields and the currentTransfer and currentSlideTransfer
 * fields, so they must never overlap. The run ends by calling the delegate with true for an error
 * and false for completion or cancellation.
 */
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MiraTec.Synchro
{
    class SlideshowsSynchronizer : SynchroWorker
    {
        /// <summary>
        /// Receives the end of the run: true when an HTTP step fails or throws, false when the
        /// queues are drained or the run is cancelled.
        /// </summary>
        private SynchronizerDelegate synchronizerDelegate;
        /// <summary>
        /// The slideshow being worked on. Each stage that dequeues reassigns it and the HTTP
        /// callbacks read it, which is why stages must run strictly one after another.
        /// </summary>
        private SlideshowToTransfer currentTransfer;
        /// <summary>
        /// DownloadSlides fills this with each slideshow whose slides were fetched, so that its
        /// annotations are fetched next in the same order.
        /// </summary>
        private Queue<SlideshowToTransfer> slideshowsToDownloadAnnotations;
		/// <summary>
		/// Holds the slideshows whose distant slides must be fetched first: distant-only new ones,
		/// distant-newer updates and deletes, and also local-newer updates, which need the distant
		/// slides for the slide comparison.
		/// </summary>
		private Queue<SlideshowToTransfer> slideshowsToDownloadSlides;
        /// <summary>
        /// Local new and local deleted slideshows are put here directly. The rest arrive after
        /// their annotations are fetched, so they are applied after those.
        /// </summary>
        private Queue<SlideshowToTransfer> slideshowsToTransfer;
        /// <summary>
        /// Holds the slideshows whose slides still need comparing. It is filled after a distant
        /// update is saved or after a slideshow POST or PUT succeeds.
        /// </summary>
        private Queue<SlideshowToTransfer> slideshowsToSynchoSlides;


        /// <summary>
        /// The slide being applied. The slide HTTP callbacks read it.
        /// </summary>
        private SlideToTransfer currentSlideTransfer;
        /// <summary>
        /// Holds the slide-level work for currentTransfer. It is emptied before UpdateSlideOrder
        /// runs for that slideshow.
        /// </summary>
        private Queue<SlideToTransfer> slidesToTransfer;
        /// <summary>
        /// Holds the annotation POSTs and DELETEs for currentSlideTransfer. They are all sent, one
        /// at a time, before the next slide is handled.
        /// </summary>
        private Queue<SlideAnnotationToSend> slidesAnnotationsToTransfer;

        public SlideshowsSynchronizer(string id, DatabaseHelper dbHelper, SynchronizerDelegate synchroDelegate)
            :base(id, dbHelper)
        {
            synchronizerDelegate = synchroDelegate;
            slideshowsToDownloadAnnotations = new Queue<SlideshowToTransfer>();
			slideshowsToDownloadSlides = new Queue<SlideshowToTransfer>();
            slideshowsToTransfer = new Queue<SlideshowToTransfer>();
            slideshowsToSynchoSlides = new Queue<SlideshowToTransfer>();
            slidesToTransfer = new Queue<SlideToTransfer>();
            slidesAnnotationsToTransfer = new Queue<SlideAnnotationToSend>();
        }

        ~SlideshowsSynchronizer()
        {
            slideshowsToDownloadAnnotations.Clear();
            slideshowsToDownloadSlides.Clear();
            slideshowsToTransfer.Clear();
            slideshowsToSynchoSlides.Clear();
            slidesToTransfer.Clear();
            slidesAnnotationsToTransfer.Clear();
        }

        /// <summary>
        /// Entry point: fetches the book's distant slideshow list. The rest of the run is driven
        /// from GetSlideshowsProcessed.
        /// </summary>
        public void StartSynchro()
        {
            ProcessHttpRequest("epubs/" + bookId + "/slideshows", "GET", null, true, GetSlideshowsProcessed);
        }

        protected void GetSlideshowsProcessed(bool success)
        {
            // When the run is cancelled after a successful request, !success is false, so
            // cancellation is reported as a non-error end.
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                
                // Both lists are compared in memory. If loading or parsing throws, the catch below
                // reports an error.
                SlideshowsVO localSlideshows = databaseHelper.slideshows.LoadSlideshowsVO(username, bookId, true);
                SlideshowsVO distantSlideshows = JsonConvert.DeserializeObject<SlideshowsVO>(responseContent);

                // Find slideshows to transfer.
                foreach (SlideshowVO localSlideshow in localSlideshows.slideshows)
                {
                    // A slideshow with no distantId has never been uploaded. Locally deleted ones
                    // are not posted.
                    if (localSlideshow.distantId == null && !localSlideshow.deleted)
                    {
                        // This is a new slideshow. Let's upload it.
                        slideshowsToTransfer.Enqueue(new SlideshowToTransfer(localSlideshow, null, TransferState.New, TransferDirection.LocalToDistant));
                    }
                }
                // Find slideshows to download.
                foreach (SlideshowVO distantSlideshow in distantSlideshows.slideshows)
                {
                    // Server items carry their server key in id. Copying it to distantId lets them
                    // be matched against local items, which keep the server key in distantId.
                    distantSlideshow.distantId = distantSlideshow.id;

                    // Matching uses the server key only. Local slideshows that were never uploaded
                    // have a null distantId and were already queued above.
                    SlideshowVO localSlideshow = localSlideshows.slideshows.Find(x => (x.distantId != null) && x.distantId.Equals(distantSlideshow.id));
                    // A deleted slideshow that exists only on the server is ignored. For a matched
                    // pair, equal modification dates queue nothing, so that slideshow's slides are
                    // not compared either.
                    if (localSlideshow == null)
                    {
                        // Local slideshow doesn't exist.
                        if (!distantSlideshow.deleted)
                        {
                            // New slideshow. Let's download it.
							slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(null, distantSlideshow, TransferState.New, TransferDirection.DistantToLocal));
                        }
                    }
                    else
                    {
                        // Local slideshow exist.
                        if (localSlideshow.modificationDate < distantSlideshow.modificationDate)
                        {
                            // distant slideshow is the latest : let's download it.
                            if (distantSlideshow.deleted)
                            {
                                // It is deleted: let's delete it locally.
                                slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Delete, TransferDirection.DistantToLocal));
                            }
                            else
                            {
                                // Let's get the update.
                                slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Update, TransferDirection.DistantToLocal));
                            }
                        }
                        else if (localSlideshow.modificationDate > distantSlideshow.modificationDate)
                        {
                            // local slideshow is the latest : let's transfer it.
                            if (localSlideshow.deleted)
                            {
                                // It is deleted: let's delete it on the distant side too.
                                slideshowsToTransfer.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Delete, TransferDirection.LocalToDistant));
                            }
                            else
                            {
                                // Let's transfer the update.
                                slideshowsToDownloadSlides.Enqueue(new SlideshowToTransfer(localSlideshow, distantSlideshow, TransferState.Update, TransferDirection.LocalToDistant));
                            }
                        }
                    }
                }

                // Let's go.
                DownloadSlides();
            }
            catch (Exception e)
            {
                // A parse or database failure during the comparison ends the whole run as an
                // error.
                Trace.WriteLine("Synchro slideshows - GetSlideshowsProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }
		
		/// <summary>
		/// Fetches the distant slides of one queued slideshow per call, looping through
		/// GetSlidesProcessed until the queue is empty, then moves on to annotations. Each dequeued
		/// item is passed to the annotations queue, so the order is kept.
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

            currentTransfer = slideshowsToDownloadSlides.Dequeue();

            // Slideshows will go into this queue after downloading annotations.
            // We need to run throug all annotations of new slideshows after synchronization
            // to match annotations to their slides.
            slideshowsToDownloadAnnotations.Enqueue(currentTransfer);

            // distantSlideshow is set for every item in this queue, because GetSlideshowsProcessed
            // queues an entry here only when it has a distant counterpart.
            ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides",
                                "GET", null, true, GetSlidesProcessed);

        }

		
		protected void GetSlidesProcessed(bool success)
        {
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                // Stored on the transfer for later use: TransferSlideshows uses it for new
                // slideshows and SynchroSlides uses it for updates.
                currentTransfer.distantSlides = JsonConvert.DeserializeObject<SlidesVO>(responseContent);
                foreach (var distantSlide in currentTransfer.distantSlides.slides)
                {
                    // Same id-to-distantId copy as for slideshows, so that slide matching and
                    // ComputeSlideOrder can use distantId on both sides.
                    distantSlide.distantId = distantSlide.id;
                }
                DownloadSlides();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Synchro slideshows - GetSlidesProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }
		
		
        /// <summary>
        /// Second fetch loop: one GET per slideshow for its annotations, grouped by slide. Each
        /// item then moves to slideshowsToTransfer, behind any local new or deleted slideshows
        /// already there.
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

            currentTransfer = slideshowsToDownloadAnnotations.Dequeue();
            // We need this queue to run through the slide to synchronized with their annotations
            // just after their synchronization.
            slideshowsToTransfer.Enqueue(currentTransfer);
            ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/annotations", 
                                "GET", null, true, GetAnnotationsProcessed);
        }

        protected void GetAnnotationsProcessed(bool success)
        {
            if (cancelled || !success)
            {
                synchronizerDelegate(!success);
                return;
            }

            try
            {
                // Kept per slideshow so that saving a slide can attach the annotations of the
                // matching slide.
                currentTransfer.distantAnnotations = JsonConvert.DeserializeObject<SlidesAnnotationsVO>(responseContent);
                DownloadAnnotations();
            }
            catch (Exception e)
            {
                Trace.WriteLine("Synchro slideshows - GetAnnotationsProcessed exception :" + e.Message);
                synchronizerDelegate(true);
            }
        }

        /// <summary>
        /// Applies one slideshow per call. Distant-to-local changes are written to the database
        /// straight away, while local-to-distant changes send one request and continue from its
        /// callback. Both paths lead to SynchroSlides, which comes back here when no slide work is
        /// pending, so this method is re-entered until the queue is empty, which is the normal end
        /// of the run.
        /// </summary>
        private void TransferSlideshows()
        {
            if (cancelled || slideshowsToTransfer.Count == 0)
            {
                synchronizerDelegate(false);
                return;
            }

            currentTransfer = slideshowsToTransfer.Dequeue();
            if (currentTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                // ---> Downloading
                if (currentTransfer.transferState == TransferState.New)
                {
                    // New slideshow. Let's save it locally.
                    String id = databaseHelper.slideshows.SaveSlideShow(currentTransfer.distantSlideshow, username, bookId);
                    // And save its slides.
                    foreach (SlideVO distantSlide in currentTransfer.distantSlides.slides)
                    {
						// Slides the server marks as deleted are not created locally.
						if (!distantSlide.deleted)
						{
							databaseHelper.slides.SaveSlide(distantSlide, id, username, bookId);
						}
                    }
                    // And its annotations.
                    SlidesVO localslides = databaseHelper.slides.LoadSlidesVO(id, username, bookId, false);
                    // Annotations are matched only after all slides are saved. The slides are
                    // reloaded so each has its new local id and its distantId, and the annotation
                    // groups are keyed by server slide id.
                    foreach (SlideAnnotationsVO slideAnnotations in currentTransfer.distantAnnotations.slides)
                    {
                        SlideVO localSlide = localslides.slides.Find(x => x.distantId.Equals(slideAnnotations.id));
                        // Annotation groups for slides that were not saved locally, such as
                        // deleted ones, are dropped.
                        if (localSlide != null)
                        {
                            foreach (AnnotationVO annotation in slideAnnotations.annotations)
                            {
                                if (!annotation.deleted)
                                {
                                    // Points the annotation at the local slide id instead of the
                                    // server slide id before saving it.
                                    annotation.slideId = localSlide.id;
                                    databaseHelper.annotations.saveAnnotation(annotation, username, bookId);
                                }
                            }
                        }
					}
                }
                else if (currentTransfer.transferState == TransferState.Update)
                {
                    // Update slideshow.
                    databaseHelper.slideshows.UpdateSlideShow(currentTransfer.distantSlideshow, currentTransfer.localSlideshow.id, username, bookId);
                    // Only updates need their slides compared: new slideshows were saved whole
                    // above, and deleted ones need nothing more.
                    slideshowsToSynchoSlides.Enqueue(currentTransfer);
                }
                else if (currentTransfer.transferState == TransferState.Delete)
                {
                    // Delete slideshow.
                    databaseHelper.slideshows.DeleteSlideshows(currentTransfer.localSlideshow.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);
                }
                // Let's work out those slides.
                SynchroSlides();
            }
            else
            {
                // ---> Uploading
                AnonymousSlideshowVO anonymousSlideshow = new AnonymousSlideshowVO(currentTransfer.localSlideshow);
                // The request body is built from the local slideshow in every state, DELETE
                // included.
                if (currentTransfer.transferState == TransferState.New)
                {
                    // A new local slideshow has no distantSlideshow yet; the POST response fills
                    // it in.
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows", "POST", anonymousSlideshow, true, NewSlideshowsProcessed);
                }
                else if (currentTransfer.transferState == TransferState.Update)
                {
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId, "PUT", anonymousSlideshow, true, UpdateSlideshowsProcessed);
                }
                else if (currentTransfer.transferState == TransferState.Delete)
                {
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId, "DELETE", anonymousSlideshow, true, DeleteSlideshowsProcessed);
                }
            }
        }

        /// <summary>
        /// POST callback: records the server id on both sides of the transfer and saves it locally.
        /// It then queues the slideshow for the slide comparison so its slides are posted too. This
        /// slideshow never went through DownloadSlides, so no distant slides were fetched for it.
        /// </summary>
        private void NewSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            currentTransfer.distantSlideshow = JsonConvert.DeserializeObject<SlideshowVO>(responseContent);

            // Remember the distant Id.
            currentTransfer.distantSlideshow.distantId = currentTransfer.distantSlideshow.id;
            // The local copy needs the id so that later runs match it instead of posting it again.
            currentTransfer.localSlideshow.distantId = currentTransfer.distantSlideshow.id;

            // For a new slideshw, we need to update the local slideshow to the server (for the id), but no more.
            databaseHelper.slideshows.UpdateSlideShow(currentTransfer.localSlideshow, currentTransfer.localSlideshow.id, username, bookId);

            // Let's work on the slideshows.
            slideshowsToSynchoSlides.Enqueue(currentTransfer);
            SynchroSlides();
        }

		
        private void UpdateSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // At this point, we still need to work on the slides.
            // So let's put the slideshow back to the synchro array, but on the slide queue.
            slideshowsToSynchoSlides.Enqueue(currentTransfer);
            SynchroSlides();
        }

        /// <summary>
        /// DELETE callback: the local row is removed only after the server confirms, so a failed
        /// request leaves the local slideshow in place.
        /// </summary>
        private void DeleteSlideshowsProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Delete the local slideshow too.
            databaseHelper.slideshows.DeleteSlideshows(currentTransfer.localSlideshow.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);

            // And let's work on the slides.
            SynchroSlides();
        }


        /// <summary>
        /// Compares slides for the next slideshow in slideshowsToSynchoSlides, using the same rules
        /// as for slideshows. Local slides without a distantId are posted and live distant-only
        /// slides are saved. For a matched pair the newer modificationDate wins, and a deleted flag
        /// turns an update into a delete. Local slides and annotations are reloaded from the
        /// database, so changes already saved for this slideshow are seen.
        /// </summary>
        private void SynchroSlides()
        {
            if (slideshowsToSynchoSlides.Count == 0)
            {
                // Let's work on the next slideshow.
                TransferSlideshows();
                return;
            }

            // Let's get the next slideshow to work on.
            currentTransfer = slideshowsToSynchoSlides.Dequeue();
            // Load local slides and annotations.
            currentTransfer.localSlides = databaseHelper.slides.LoadSlidesVO(currentTransfer.localSlideshow.id, username, bookId, true);
            // Local annotations grouped by slide and keyed by local slide id, used when a slide's
            // annotations are posted or replaced.
            currentTransfer.localAnnotations = databaseHelper.slides.LoadSlidesAnnotationsVO(currentTransfer.localSlideshow.id, username, bookId);


            // Find slides to transfer.
            foreach (SlideVO localSlide in currentTransfer.localSlides.slides)
            {
                if (localSlide.distantId == null && !localSlide.deleted)
                {
                    // This is a new slide. Let's upload it.
                    slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, null, TransferState.New, TransferDirection.LocalToDistant));
                }
            }

            // Find slides to download.
            if (currentTransfer.distantSlides != null)
            {
                // distantSlides is present only for slideshows that went through DownloadSlides.
                foreach (SlideVO distantSlide in currentTransfer.distantSlides.slides)
                {
                    distantSlide.distantId = distantSlide.id;

                    // A matched slide with equal dates on both sides queues nothing.
                    SlideVO localSlide = currentTransfer.localSlides.slides.Find(x => (x.distantId != null) && x.distantId.Equals(distantSlide.id));
                    if (localSlide == null)
                    {
                        // Local slide doesn't exist.
                        if (!distantSlide.deleted)
                        {
                            // New slide. Let's download it.
                            slidesToTransfer.Enqueue(new SlideToTransfer(null, distantSlide, TransferState.New, TransferDirection.DistantToLocal));
                        }
                    }
                    else
                    {
                        // Local slide exist.
                        if (localSlide.modificationDate < distantSlide.modificationDate)
                        {
                            // distant slide is the latest : let's download it.
                            if (distantSlide.deleted)
                            {
                                // It is deleted: let's delete it locally.
                                slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Delete, TransferDirection.DistantToLocal));
                            }
                            else
                            {
                                // Let's get the update.
                                slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Update, TransferDirection.DistantToLocal));
                            }
                        }
                        else if (localSlide.modificationDate > distantSlide.modificationDate)
                        {
                            // local slide is the latest : let's transfer it.
                            if (localSlide.deleted)
                            {
                                // It is deleted: let's delete it on the distant side too.
                                slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Delete, TransferDirection.LocalToDistant));
                            }
                            else
                            {
                                // Let's transfer the update.
                                slidesToTransfer.Enqueue(new SlideToTransfer(localSlide, distantSlide, TransferState.Update, TransferDirection.LocalToDistant));
                            }
                        }
                    }
                }
            }

            // Let's go.
            TransferSlides();
        }

        /// <summary>
        /// Applies one slide per call, in the same two ways as TransferSlideshows: a download
        /// writes to the database and recurses at once, and an upload sends one request and
        /// continues from its callback. Once the queue is empty, the slideshow's slide order is
        /// merged.
        /// </summary>
        private void TransferSlides()
        {
            if (slidesToTransfer.Count == 0)
            {
                // No more slides to work on. Let's update the order.
                UpdateSlideOrder();
                return;
            }

            currentSlideTransfer = slidesToTransfer.Dequeue();
            if (currentSlideTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                // ---> Downloading
                if (currentSlideTransfer.transferState == TransferState.New)
                {
                    // New slide. Let's save it locally.
                    String id = databaseHelper.slides.SaveSlide(currentSlideTransfer.distantSlide, currentTransfer.localSlideshow.id, username, bookId);
                    // And save its annotations.
                    SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(x => x.id.Equals(currentSlideTransfer.distantSlide.distantId));
                    // The slide's annotations are found by its server id in the slideshow's
                    // fetched annotations. A slide with no matching group gets no annotations.
                    if (slideAnnotations != null)
                    {
                        foreach (AnnotationVO annotation in slideAnnotations.annotations)
                        {
							if (!annotation.deleted)
							{
								// id is the new local slide id returned by SaveSlide.
								annotation.slideId = id;
								databaseHelper.annotations.saveAnnotation(annotation, username, bookId);
							}
                        }
                    }
                }
                else if (currentSlideTransfer.transferState == TransferState.Update)
                {
                    // Update slide.
                    databaseHelper.slides.UpdateSlide(currentSlideTransfer.distantSlide, currentSlideTransfer.localSlide.id, currentTransfer.localSlideshow.id, username, bookId);

                    // We first need to delete its annotations to replace them.
                    databaseHelper.annotations.deleteSlideAnnotations(currentSlideTransfer.localSlide.id, username, bookId);

                    // Now let's download them.
                    SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(x => x.id.Equals(currentSlideTransfer.distantSlide.distantId));
                    // Replace strategy: the local annotations were all deleted above, and each
                    // non-deleted distant annotation is then saved again under the local slide id.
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
                    // Delete slide.
                    databaseHelper.slides.DeleteSlide(currentSlideTransfer.localSlide.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);
                }
                // Let's work on the next slide.
                TransferSlides();
            }
            else
            {
                // ---> Uploading
                AnonymousSlideVO anonymousSlide = new AnonymousSlideVO(currentSlideTransfer.localSlide);
                // currentTransfer.distantSlideshow is set on every upload path by this point,
                // either from the fetched list or from the POST response in
                // NewSlideshowsProcessed.
                if (currentSlideTransfer.transferState == TransferState.New)
                {
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides", "POST", anonymousSlide, true, NewSlideProcessed);
                }
                else if (currentSlideTransfer.transferState == TransferState.Update)
                {
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentSlideTransfer.distantSlide.distantId, "PUT", anonymousSlide, true, UpdateSlideProcessed);
                }
                else if (currentSlideTransfer.transferState == TransferState.Delete)
                {
                    ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + currentSlideTransfer.distantSlide.distantId, "DELETE", anonymousSlide, true, DeleteSlideProcessed);
                }
            }
        }

        /// <summary>
        /// POST callback for a slide: stores the server id on the local slide. It then queues each
        /// local annotation of that slide for posting under the new server slide id before moving
        /// on.
        /// </summary>
        private void NewSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            SlideVO distantSlideReceived = JsonConvert.DeserializeObject<SlideVO>(responseContent);

            // Save the distant id.
            currentSlideTransfer.localSlide.distantId = distantSlideReceived.id;
            databaseHelper.slides.UpdateSlide(currentSlideTransfer.localSlide, currentSlideTransfer.localSlide.id, currentTransfer.localSlideshow.id, username, bookId);

            // Let's transfer the new annotations.
            SlideAnnotationsVO slideAnnotations = currentTransfer.localAnnotations.slides.Find(x => x.id.Equals(currentSlideTransfer.localSlide.id));
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    annotation.slideId = distantSlideReceived.id;
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, distantSlideReceived.id, TransferState.New));
                }
            }

            // Next step.
            TransferSlideAnnotations();
        }

        /// <summary>
        /// PUT callback for a slide: replaces the server's annotations on the slide. It first
        /// queues a DELETE for each distant annotation and then a POST for each local one, all
        /// under the server slide id.
        /// </summary>
        private void UpdateSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Delete the previous slide annotations.
            SlideAnnotationsVO slideAnnotations = currentTransfer.distantAnnotations.slides.Find(x => x.id.Equals(currentSlideTransfer.distantSlide.id));
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, currentSlideTransfer.distantSlide.id, TransferState.Delete));
                }
            }
            // Send the local slide annotations.
            slideAnnotations = currentTransfer.localAnnotations.slides.Find(x => x.id.Equals(currentSlideTransfer.localSlide.id));
            if (slideAnnotations != null)
            {
                foreach (AnnotationVO annotation in slideAnnotations.annotations)
                {
                    annotation.slideId = currentSlideTransfer.distantSlide.id;
                    slidesAnnotationsToTransfer.Enqueue(new SlideAnnotationToSend(annotation, currentSlideTransfer.distantSlide.id, TransferState.New));
                }
            }

            // Next step.
            TransferSlideAnnotations();
        }

        /// <summary>
        /// The local removal waits for the server's confirmation.
        /// </summary>
        private void DeleteSlideProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Delete locally
            databaseHelper.slides.DeleteSlide(currentSlideTransfer.localSlide.id, username, bookId, PathHelper.GetUsersDataRootFolder(), false);


            // Let's work on the next slide.
            TransferSlides();
        }

        /// <summary>
        /// Sends the queued annotation requests one at a time through AnnotationProcessed. When the
        /// queue is drained, control returns to TransferSlides for the next slide.
        /// </summary>
        private void TransferSlideAnnotations()
        {
            if (slidesAnnotationsToTransfer.Count == 0)
            {
                // No more annotations to work on.
                TransferSlides();
                return;
            }

            SlideAnnotationToSend annotationToSend = slidesAnnotationsToTransfer.Dequeue();
            // The body is built for DELETE requests as well.
            AnonymousAnnotationVO anonymousAnnotation = new AnonymousAnnotationVO(annotationToSend.annotation);

            if (annotationToSend.transferState == TransferState.New)
            {
                // The URL takes the slide from the queued item's distantSlideId, so the annotation
                // is posted to the server slide.
                ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + annotationToSend.distantSlideId + "/annotations",
                                    "POST", anonymousAnnotation, true, AnnotationProcessed);
            }
            else if (annotationToSend.transferState == TransferState.Delete)
            {
                // Here annotation.id is a server id, because Delete items come only from the
                // distant annotations in UpdateSlideProcessed.
                ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides/" + annotationToSend.distantSlideId + "/annotations/" + annotationToSend.annotation.id,
                                    "DELETE", anonymousAnnotation, true, AnnotationProcessed);
            }
        }
        /// <summary>
        /// Any failed annotation request ends the whole run as an error.
        /// </summary>
        private void AnnotationProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            TransferSlideAnnotations();
        }

        /// <summary>
        /// Runs after all of a slideshow's slides are applied. For an update, it merges the two
        /// slide orders with the newer side as latest, applies the result locally and PUTs it to
        /// the server, then continues through OrderProcessed. New and deleted slideshows go
        /// straight on to SynchroSlides.
        /// </summary>
        private void UpdateSlideOrder()
        {
            if (currentTransfer.transferState != TransferState.Update)
            {
                // Only needed for an update.
                SynchroSlides();
                return;
            }

            SlidesOrder slideOrder = new SlidesOrder();
            if (currentTransfer.transferDirection == TransferDirection.DistantToLocal)
            {
                slideOrder.order = ComputeSlideOrder(currentTransfer.distantSlides, currentTransfer.localSlides);
                // The order carries the winning side's modificationDate.
                slideOrder.modificationDate = currentTransfer.distantSlideshow.modificationDate;
            }
            else if (currentTransfer.transferDirection == TransferDirection.LocalToDistant)
            {
                slideOrder.order = ComputeSlideOrder(currentTransfer.localSlides, currentTransfer.distantSlides);
                slideOrder.modificationDate = currentTransfer.localSlideshow.modificationDate;
            }

            List<string> slideIds = new List<string>();
			// Reloaded because slides saved during this pass have local ids and distantIds that
			// are missing from currentTransfer.localSlides.
			SlidesVO localSlides = databaseHelper.slides.LoadSlidesVO(currentTransfer.localSlideshow.id, username, bookId, false);
            foreach (string distantId in slideOrder.order)
            {
                // Server ids with no matching local slide are left out of the local reorder but
                // stay in the order sent to the server.
                SlideVO localSlide = localSlides.slides.Find(x => x.distantId == distantId);
                if (localSlide != null)
                {
                    slideIds.Add(localSlide.id);
                }
            }
            // The local order is written before the server call, so a failed PUT still leaves the
            // local database reordered.
            databaseHelper.slides.ReorderSlides(slideIds, currentTransfer.localSlideshow.id);

            ProcessHttpRequest("epubs/" + bookId + "/slideshows/" + currentTransfer.distantSlideshow.distantId + "/slides", "PUT", slideOrder, true, OrderProcessed);
        
        }

        private void OrderProcessed(bool success)
        {
            if (!success)
            {
                synchronizerDelegate(!success);
                return;
            }

            // Next step.
            SynchroSlides();
        }

        /// <summary>
        /// Merges two slide lists of server ids. All non-deleted latest slides keep their order.
        /// Slides found only in previous are inserted by walking previous from the end, each placed
        /// just before the next previous slide already in the list, or at the end when none
        /// follows. Example: latest [A,B,C] and previous [A,X,B,Y] give [A,B,C] with index 3. Y is
        /// missing, giving [A,B,C,Y]. B is at 1, so the index becomes 1. X goes in at 1:
        /// [A,X,B,C,Y]. A sets the index to 0.
        /// </summary>
        private List<string> ComputeSlideOrder(SlidesVO latestSlides, SlidesVO previousSlides)
        {
            List<string> order = new List<string>();

            // First we put all the latest slides into the order.
            foreach (SlideVO latestSlide in latestSlides.slides)
            {
                if (!latestSlide.deleted)
                {
                    order.Add(latestSlide.distantId);
                }
            }
            
            // Starting at the end means previous-only slides after the last shared slide are
            // appended.
            int indexToPutSlide = order.Count;

            // Then we run backwards through the previous slides and try to find them in the list.
            for (int index = previousSlides.slides.Count - 1; index >= 0; index--)
            {
                SlideVO previousSlide = previousSlides.slides[index];
                // A slide deleted on either side is left out; the Exists check drops a previous
                // slide that latest marks as deleted.
                if (!previousSlide.deleted && !latestSlides.slides.Exists(x => x.deleted && x.distantId == previousSlide.distantId))
                {
                    int orderIndex = order.FindIndex(x => x == previousSlide.distantId);
                    if (orderIndex == -1)
                    {
                        // If it is not in the list, we add it before the iindexToPutSlide.
                        // indexToPutSlide doesn't change (this is important)
                        order.Insert(indexToPutSlide, previousSlide.distantId);
                    }
                    else
                    {
                        // If it is in the list, let's prepare indexToPutSlide for next iteration.
                        indexToPutSlide = orderIndex;
                    }
                }
            }

            return order;
        }
		
    }
}
