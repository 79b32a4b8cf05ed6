/*
 * Two-way synchronization of one book's annotations between the local database and the server.
 * StartSynchro fetches the server list, and GetAnnotationsProcessed compares it with the local
 * list to fill a queue of one-way transfers. TransferAnnotations then drains that queue one item
 * at a time: HTTP and download callbacks call it again to take the next item, and purely local
 * steps recurse directly. The item in progress lives in currentTransfer, which the callbacks read,
 * so only one transfer is outstanding at a time. The run ends through synchronizerDelegate, with
 * true when an error stopped it and false when the queue emptied or the run was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MiraTec.Model.VO;
using Newtonsoft.Json;
using System.Diagnostics;
using System.IO;

namespace MiraTec.Synchro
{
    class AnnotationsSynchronizer : SynchroWorker
    {
        /// <summary>
        /// Ends the run; its argument is true for an error and false otherwise.
        /// </summary>
        SynchronizerDelegate synchronizerDelegate;
        /// <summary>
        /// Filled by GetAnnotationsProcessed and drained front-first by TransferAnnotations, so
        /// unsynced local annotations are uploaded before any server-side changes are handled.
        /// </summary>
        Queue<AnnotationToTransfer> annotationsToTransfer;
        /// <summary>
        /// The item taken last from the queue; NewAnnotationsProcessed, AudioCompleted and the
        /// other callbacks read it, so it must stay unchanged until the item's request completes.
        /// </summary>
        AnnotationToTransfer currentTransfer;

        public AnnotationsSynchronizer(String id, DatabaseHelper dbHelper, SynchronizerDelegate synchroDelegate) : base(id, dbHelper)
        {
            synchronizerDelegate = synchroDelegate;
            annotationsToTransfer = new Queue<AnnotationToTransfer>();
        }

        /// <summary>
        /// Entry point: requests the book's annotation list and continues in
        /// GetAnnotationsProcessed, which parses the reply from responseContent.
        /// </summary>
        public void StartSynchro()
        {
            ProcessHttpRequest("epubs/" + bookId + "/annotations", "GET", null, true, GetAnnotationsProcessed);
        }

        /// <summary>
        /// Builds the transfer queue by comparing server and local annotations, then starts the
        /// transfers. A failed request reports an error, while a cancellation after a successful
        /// request reports none. Any exception while parsing or comparing is traced and reported as
        /// an error.
        /// </summary>
        protected void GetAnnotationsProcessed(bool success)
        {
            if (cancelled || !success) {
                synchronizerDelegate(!success);
                return;
            }

            try {
                AnnotationsVO distantAnnotations = JsonConvert.DeserializeObject<AnnotationsVO>(responseContent);
                AnnotationsVO localAnnotations = databaseHelper.annotations.loadAnnotationsVO(username, bookId, null, true);

                // Find annotations new in local database
                foreach (AnnotationVO localAnnot in localAnnotations.annotations) {
                    // A null distantId means the annotation has never been linked to a server
                    // copy.
                    if (localAnnot.distantId == null) { // New annotation
                        bool isNew = true;
                        // Only annotations with a widgetId or graphicData are checked against the
                        // server list, so one that already exists there with the same position and
                        // type is linked instead of uploaded again.
                        if (localAnnot.widgetId != null || localAnnot.graphicData != null) {
                            foreach (AnnotationVO distantAnnot in distantAnnotations.annotations) {
                                // A match needs equal idref, origin, slideId, type and widgetId,
                                // and the server copy must not be deleted; the first match wins.
                                if (localAnnot.idref == distantAnnot.idref && localAnnot.origin == distantAnnot.origin && localAnnot.slideId == distantAnnot.slideId
                                    && localAnnot.type == distantAnnot.type && localAnnot.widgetId == distantAnnot.widgetId && !distantAnnot.deleted) {
                                    // Annotation not new
                                    isNew = false;
                                    // Setting distantId here also lets the second loop find this
                                    // annotation by its server id and compare modification dates.
                                    localAnnot.distantId = distantAnnot.id;
                                    databaseHelper.annotations.updateAnnotation(localAnnot, localAnnot.id, username, bookId);
                                    break;
                                }
                            }
                        }
                        if (isNew) {
                            // Queued with no distant counterpart; TransferAnnotations posts it,
                            // and NewAnnotationsProcessed stores the id the server returns.
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(localAnnot, null, TransferState.New, TransferDirection.LocalToDistant));
                        }
                    }
                }

                // Find annotations new or updated on server
                foreach (AnnotationVO distantAnnotation in distantAnnotations.annotations) {
                    // Server objects carry their id in id; copying it to distantId means a row
                    // saved from this object keeps the link.
                    distantAnnotation.distantId = distantAnnotation.id;

                    // Pairs the server annotation with the local one already linked to it; local
                    // annotations without a distantId never match.
                    AnnotationVO currentAnnotation = localAnnotations.annotations.Find(x => x.distantId != null && x.distantId.Equals(distantAnnotation.id));

                    // A server annotation with no local partner is downloaded unless the server
                    // marks it deleted.
                    if (currentAnnotation == null) {
                        if (!distantAnnotation.deleted) {
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(null, distantAnnotation, TransferState.New, TransferDirection.DistantToLocal));
                        }
                    } else if (currentAnnotation.modificationDate < distantAnnotation.modificationDate) {
                        // The local copy is older, for example a local modificationDate of 5
                        // against 7 on the server, so the server state wins and is applied locally
                        // as a delete or an update.
                        if (distantAnnotation.deleted) {
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(currentAnnotation, distantAnnotation, TransferState.Delete, TransferDirection.DistantToLocal));
                        } else {
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(currentAnnotation, distantAnnotation, TransferState.Update, TransferDirection.DistantToLocal));
                        }
                    } else if (currentAnnotation.modificationDate > distantAnnotation.modificationDate) {
                        // The local copy is newer, so the local state is pushed to the server as a
                        // DELETE or PUT. Equal dates queue nothing.
                        if (currentAnnotation.deleted) {
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(currentAnnotation, distantAnnotation, TransferState.Delete, TransferDirection.LocalToDistant));
                        } else {
                            annotationsToTransfer.Enqueue(new AnnotationToTransfer(currentAnnotation, distantAnnotation, TransferState.Update, TransferDirection.LocalToDistant));
                        }
                    }
                }

                // Starts draining the queue; an empty queue reports success at once.
                TransferAnnotations();
            } catch (Exception e) {
                Trace.WriteLine("Synchro annotations - HttpRequestProcessed exception :" + e.Message);
                synchronizerDelegate(true);
                return;
            }
        }

        /// <summary>
        /// Performs the next queued item. Server-to-local items are written to the database, after
        /// an audio download if they have one. Local-to-server items are sent as HTTP requests
        /// whose callbacks call this method again. Cancellation or an empty queue clears the queue
        /// and ends the run without error.
        /// </summary>
        private void TransferAnnotations()
        {
            if (cancelled || annotationsToTransfer.Count == 0) {
                annotationsToTransfer.Clear();
                synchronizerDelegate(false);  // There is no error
                return;
            }

            currentTransfer = annotationsToTransfer.Dequeue();

            if (currentTransfer.transferDirection == TransferDirection.DistantToLocal) {
                if (currentTransfer.annotationState == TransferState.New) {
                    // An annotation with an audio reference needs its file downloaded first;
                    // AudioCompleted then saves the row.
                    if (currentTransfer.distantAnnotation.audioUri != null) {
                        DownloadAudio();
                    } else {
                        // Plain annotations are saved at once, and the next item follows by direct
                        // recursion, so one call can process many items in a row.
                        databaseHelper.annotations.saveAnnotation(currentTransfer.distantAnnotation, username, bookId);
                        TransferAnnotations();
                    }
                } else if (currentTransfer.annotationState == TransferState.Update) {
                    if (currentTransfer.distantAnnotation.audioUri != null) {
                        DownloadAudio();
                    } else {
                        // The server version overwrites the local row that has the paired local
                        // id.
                        databaseHelper.annotations.updateAnnotation(currentTransfer.distantAnnotation, currentTransfer.localAnnotation.id, username, bookId);
                        TransferAnnotations();
                    }
                } else if (currentTransfer.annotationState == TransferState.Delete) {
                    // Removes the local row because the newer server copy is marked deleted.
                    databaseHelper.annotations.deleteAnnotation(currentTransfer.localAnnotation.id, bookId, false, null);
                    TransferAnnotations();
                }
            } else {
                // The request body is a copy of the local annotation built as
                // AnonymousAnnotationVO.
                AnonymousAnnotationVO annotationVO = new AnonymousAnnotationVO((AnonymousAnnotationVO)currentTransfer.localAnnotation);

                if (currentTransfer.annotationState == TransferState.New) {
                    // Annotations with audio are posted as multipart together with their audio
                    // bytes instead of as a plain JSON POST.
                    if (currentTransfer.localAnnotation.audioUri != null) {
                        UploadNewAudio();
                    } else {
                        ProcessHttpRequest("epubs/" + bookId + "/annotations", "POST", annotationVO, true, NewAnnotationsProcessed);
                    }
                } else if (currentTransfer.annotationState == TransferState.Update) {
                    if (currentTransfer.localAnnotation.audioUri != null) {
                        // Audio annotations are updated in two requests: the fields first, then
                        // the audio file.
                        UpdateAudioAnnotation();
                    } else {
                        // The PUT targets the server id of the paired distant annotation.
                        ProcessHttpRequest("epubs/" + bookId + "/annotations/" + currentTransfer.distantAnnotation.id, "PUT", annotationVO, true, UpdateAnnotationsProcessed);
                    }
                } else if (currentTransfer.annotationState == TransferState.Delete) {
                    ProcessHttpRequest("epubs/" + bookId + "/annotations/" + currentTransfer.distantAnnotation.id, "DELETE", annotationVO, true, DeleteAnnotationsProcessed);
                }
            }
        }

        /// <summary>
        /// Completes the upload of a new annotation, including the multipart upload from
        /// UploadNewAudio. The server reply gives the annotation's server id, which is written to
        /// the local row so later runs pair it instead of uploading it again.
        /// </summary>
        private void NewAnnotationsProcessed(bool success)
        {
            if (!success) {
                synchronizerDelegate(!success);
                return;
            }

            AnnotationVO serverAnnotation = JsonConvert.DeserializeObject<AnnotationVO>(responseContent);
            currentTransfer.localAnnotation.distantId = serverAnnotation.id;
            databaseHelper.annotations.updateAnnotation(currentTransfer.localAnnotation, currentTransfer.localAnnotation.id, username, bookId);

            TransferAnnotations();
        }

        /// <summary>
        /// Shared by plain updates and by the audio upload in UpdateAudioAnnotationCompleted;
        /// nothing local changes.
        /// </summary>
        private void UpdateAnnotationsProcessed(bool success)
        {
            if (!success) {
                synchronizerDelegate(!success);
                return;
            }

            TransferAnnotations();
        }

        /// <summary>
        /// The local row is removed only after the server accepts the DELETE.
        /// </summary>
        private void DeleteAnnotationsProcessed(bool success)
        {
            if (!success) {
                synchronizerDelegate(!success);
                return;
            }

            databaseHelper.annotations.deleteAnnotation(currentTransfer.localAnnotation.id, bookId, false, null);
            TransferAnnotations();
        }

        /// <summary>
        /// Downloads the current item's server audio with a new WebClient that carries the
        /// X-Requested-With header and the current user's authorization header from databaseHelper.
        /// The URL is Config.PubDistribURL followed by the annotation's audioUri.
        /// </summary>
        private void DownloadAudio()
        {
            WebClient webClient = new WebClient();
            webClient.Headers.Add("X-Requested-With", "XMLHttpRequest");
            webClient.Headers.Add("Authorization", databaseHelper.currentUserAuthorizationHeader);
            webClient.DownloadFileCompleted += AudioCompleted;

            // Get complete audio url
            String audioUrl = Config.PubDistribURL + currentTransfer.distantAnnotation.audioUri;

            if (currentTransfer.annotationState == TransferState.New) {
                // A new note gets a fresh local filename; an update overwrites the file named by
                // the existing local audioUri, or gets a fresh filename if there is none.
                currentTransfer.audioFileName = databaseHelper.annotations.GetNewAudioFilename(PathHelper.GetUsersDataRootFolder());
            } else if (currentTransfer.annotationState == TransferState.Update) {
                currentTransfer.audioFileName = currentTransfer.localAnnotation.audioUri ?? databaseHelper.annotations.GetNewAudioFilename(PathHelper.GetUsersDataRootFolder());
            }
            // The download runs asynchronously and AudioCompleted, attached above, finishes the
            // item, so this method returns before the file is written.
            webClient.DownloadFileAsync(new Uri(audioUrl), Path.Combine(PathHelper.GetUsersDataFolder(PathHelper.GetUsersDataRootFolder()), currentTransfer.audioFileName));
        }

        /// <summary>
        /// Download callback. On success it replaces the distant annotation's audioUri with the
        /// local filename before saving, so the local row points at the downloaded file rather than
        /// the server path. On failure the run ends with an error and the rest of the queue is not
        /// processed.
        /// </summary>
        void AudioCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null) {
                synchronizerDelegate(!(e.Error == null));
            } else {
                currentTransfer.distantAnnotation.audioUri = currentTransfer.audioFileName;
                if (currentTransfer.annotationState == TransferState.New) {
                    databaseHelper.annotations.saveAnnotation(currentTransfer.distantAnnotation, username, bookId);
                } else if (currentTransfer.annotationState == TransferState.Update) {
                    databaseHelper.annotations.updateAnnotation(currentTransfer.distantAnnotation, currentTransfer.localAnnotation.id, username, bookId);
                }
                TransferAnnotations();
            }
        }

        /// <summary>
        /// Uploads a new audio annotation. If its local file is missing, the item is dropped
        /// without a request and the next one starts. Otherwise the whole file is read into memory
        /// and posted with the annotation as multipart, and NewAnnotationsProcessed handles the
        /// reply.
        /// </summary>
        private void UploadNewAudio()
        {
            AnonymousAnnotationVO annotationVO = new AnonymousAnnotationVO((AnonymousAnnotationVO)currentTransfer.localAnnotation);

            String audioFilename = databaseHelper.annotations.GetAudioFilepath(currentTransfer.localAnnotation.id);
            if (!File.Exists(audioFilename)) {
                TransferAnnotations();
                return;
            }

            FileStream fs = new FileStream(audioFilename, FileMode.Open, FileAccess.Read);
            byte[] audioContent = new byte[fs.Length];
            fs.Read(audioContent, 0, (int)fs.Length);
            fs.Close();

            ProcessHttpRequestMultiPart("epubs/" + bookId + "/annotations", "POST", annotationVO, audioContent, NewAnnotationsProcessed);
        }

        /// <summary>
        /// Sends the local annotation's fields, but puts the server's audioUri in place of the
        /// local one.
        /// </summary>
        private void UpdateAudioAnnotation()
        {
            AnonymousAnnotationVO annotationVO = new AnonymousAnnotationVO((AnonymousAnnotationVO)currentTransfer.localAnnotation);
            annotationVO.audioUri = currentTransfer.distantAnnotation.audioUri;

            ProcessHttpRequest("epubs/" + bookId + "/annotations/" + currentTransfer.distantAnnotation.id, "PUT", annotationVO, true, UpdateAudioAnnotationCompleted);
        }

        /// <summary>
        /// After the field update succeeds, uploads the audio file itself with a PUT as audio/mpeg,
        /// which UpdateAnnotationsProcessed completes. A missing local file skips the upload and
        /// moves on to the next item.
        /// </summary>
        private void UpdateAudioAnnotationCompleted(bool success)
        {
            if (!success) {
                synchronizerDelegate(!success);
                return;
            }

            String audioFilename = databaseHelper.annotations.GetAudioFilepath(currentTransfer.localAnnotation.id);
            if (!File.Exists(audioFilename)) {
                TransferAnnotations();
                return;
            }

            FileStream fs = new FileStream(audioFilename, FileMode.Open, FileAccess.Read);
            byte[] audioContent = new byte[fs.Length];
            fs.Read(audioContent, 0, (int)fs.Length);
            fs.Close();

            // Skip the audio upload if the file is an mp4 file
            if (audioContent.Length > 8) {
                // Compares bytes 0 to 2 and 4 to 7 with fixed values and leaves byte 3 unchecked.
                // The Length > 8 test keeps indexes 0 to 7 in range, so a file of 8 bytes or fewer
                // is always uploaded.
                if (audioContent[0] == 0x00 && audioContent[1] == 0x00 && audioContent[2] == 0x00 && audioContent[4] == 0x66 && audioContent[5] == 0x74 && audioContent[6] == 0x79 && audioContent[7] == 0x70) {
                    TransferAnnotations();
                    return;
                }
            }

            // Unlike the other requests, this URL is not under epubs/{bookId}.
            ProcessHttpRequestContentType("annotations/" + currentTransfer.distantAnnotation.id + "/audio", "PUT", "audio/mpeg", audioContent, false, UpdateAnnotationsProcessed);
        }
    }
}
