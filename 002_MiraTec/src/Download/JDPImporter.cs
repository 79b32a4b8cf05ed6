/*
 * Imports a local .jdp package: it unpacks the package into a random temporary folder, builds a
 * new BookVO from its package.json, unpacks the epub into the book's folder and the optional
 * thumbnails beside it, then marks the book imported, deletes the source file and sends a message
 * to the page through JSHelper. Steps chain through the BackgroundWorker completion handlers of
 * BookExtractor. Errors, cancellation, invalid package paths and lack of disk space each end, like
 * success, by calling the manager's StartNextImport so the next queued file runs.
 */
using MiraTec.Model.VO;
using MiraTec.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace MiraTec.Download
{
    public class JDPImporter : BookExtractor
    {
        

        private String tempFolder;
        private JDPImportManager jdpImportManager;
        /// <summary>
        /// No book exists yet, so the base skips creating a folder; jdpFile holds the source
        /// package path, which is deleted only on success.
        /// </summary>
        public JDPImporter(String jdpFilePath, DatabaseHelper dbHelper, JDPImportManager importManager) : base(null, dbHelper)
        {
            this.jdpFile = jdpFilePath;
            this.jdpImportManager = importManager;
        }

        /// <summary>
        /// Import progress is not reported.
        /// </summary>
        protected override void ProgressUpdated()
        {
        }

        public void StartImport()
        {
            // The first three characters of the root, such as C:\, are matched against each
            // drive's name.
            string baseDrive = PathHelper.GetEpubsRootFolder().Substring(0, 3);

            DriveInfo [] driveInfos = DriveInfo.GetDrives();
            foreach (DriveInfo d in driveInfos)
            {
                if (d.Name == baseDrive)
                {
                    long freeDskSpace = d.AvailableFreeSpace;
                    long jdpFileSize = new FileInfo(this.jdpFile).Length;
                    // Twice the package size must be free: a 500 MB jdp needs 1000 MB. If no drive
                    // name matches, the check is skipped.
                    if (freeDskSpace < (2*jdpFileSize))
                    {
                        JSData jsData = new JSData();
                        jsData.type = "JDP_IMPORT";
                        jsData.detail.filename = Path.GetFileName(this.jdpFile);
                        jsData.detail.error = "No space disk";
                        JSHelper.executeJS(jsData);
                        // Skipping this file still moves the queue on.
                        this.jdpImportManager.StartNextImport();
                        return;
                    }
                    else
                    {
                        break;
                    }

                }
            }

            Trace.WriteLine("Starting  JDP import JDP : " + this.jdpFile);


            // A fresh random folder per import keeps the unpacked files of different packages
            // apart.
            this.tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.tempFolder);

            this.jdpFolder = this.tempFolder;

            ExtractJDP();
        }

        protected override void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            // Nothing has been written to the book folder yet, so only the temp folder is removed.
            if (this.canceled || e.Error != null)
            {
                if (e.Error != null)
                {
                    Trace.WriteLine("Error extracting jdp : " + e.Error.Message);
                    
                }else
                {
                    Trace.WriteLine("Extracting jdp cancel !");
                }

                // clean up if error or canceled
                Directory.Delete(this.tempFolder, true);

                this.jdpImportManager.StartNextImport();
                return;
            }

            // setting up vars 
            string jdpPackageFile = Path.Combine(this.tempFolder, "package.json");
            JDPPackage package = JsonConvert.DeserializeObject<JDPPackage>(File.ReadAllText(jdpPackageFile));
            File.Delete(jdpPackageFile);

            string epubsFolder = PathHelper.GetEpubsRootFolder() + "/epubs";
            // The id must stay inside the epubs folder, so an id such as .. is refused, and the
            // epub path must stay inside the temp folder.
            if (!IsInsideFolder(epubsFolder, epubsFolder + "/" + package.id) || !IsInsideFolder(this.tempFolder, Path.Combine(this.tempFolder, package.epub)))
            {
                Trace.WriteLine("Error importing jdp : invalid package id or epub path");
                Directory.Delete(this.tempFolder, true);
                this.jdpImportManager.StartNextImport();
                return;
            }


            this.book = new BookVO();

            this.book.id = package.id;
            // Example: id 42 gives url_prefix /epubs/42/epub, cover /epubs/42/cover.jpg and
            // bookFolder root/epubs/42.
            this.book.url_prefix = "/epubs/" + this.book.id + "/epub";
            this.book.url_cover = "/epubs/" + this.book.id + "/cover.jpg";
            UpdateBookFolder();
            // Removes any earlier copy of this book and marks it deleted in the database. It must
            // run before the move below, which it would otherwise undo, and it frees the target
            // path File.Move needs.
            delete();

            this.book.updated_at = package.updated_at;

            string search1File = System.IO.Path.Combine(this.tempFolder, "search-1.db");
            if (File.Exists(search1File))
            {
                File.Move(search1File, Path.Combine(this.bookFolder, "search-1.db"));
            }

            // The epub zip is read from the temp folder but unpacked into the book's epub folder;
            // thumbnails likewise go from temp into bookFolder/thumbnails.
            this.epubFile = Path.Combine(this.tempFolder, package.epub);
            this.epubFolder = PathHelper.GetEpubsRootFolder() + this.book.url_prefix;

            
            this.thumbnailsFile = Path.Combine(this.tempFolder, "thumbnails.zip");
            this.thumbnailsFolder = Path.Combine(this.bookFolder, "thumbnails");
            this.thumbnailsFolderURL = this.book.url_cover.Substring(0, 1 + this.book.url_cover.LastIndexOf('/')) + "thumbnails";

            ExtractEpub();
        }

        protected override void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            // Files already written to the book folder are removed by delete(), then the temp
            // folder goes.
            if (this.canceled || e.Error != null)
            {
                if (e.Error != null)
                {
                    Trace.WriteLine("Error extracting epub : " + e.Error.Message);
                }
                else
                {
                    Trace.WriteLine("Extracting epub cancel !");
                }

                // clean up if error or canceled
                delete();
                Directory.Delete(this.tempFolder, true);

                this.jdpImportManager.StartNextImport();
                return;
            }


           

            // we remove epub zip file
            File.Delete(this.epubFile);


            OPFReader opfReader = new OPFReader();
            // OPFReader returns the id found in the epub; a mismatch with the package id is only
            // traced, and the import continues.
            string bID = opfReader.Read(book, this.epubFolder);
            if (bID != book.id)
            {
                Trace.WriteLine("jdp import - book id mismatch : epub id and jdp package book id are different");
                Trace.WriteLine("jdp book id = " + book.id);
                Trace.WriteLine("epub book id = " + bID);
            }

            // Without thumbnails.zip the import finishes now.
            if (File.Exists(this.thumbnailsFile))
            {
                ExtractThumbnails();
            }else
            {
                EndImport();
            }
        }


        protected override void ExtractThumbnailsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;

            if (this.canceled || e.Error != null)
            {
                if (e.Error != null)
                {
                    Trace.WriteLine("Error extracting thumbnails : " + e.Error.Message);
                }
                else
                {
                    Trace.WriteLine("Extracting thumbnails cancel !");
                }

                // clean up if error or canceled
                delete();
                Directory.Delete(this.tempFolder, true);

                this.jdpImportManager.StartNextImport();
                return;
            }

            // we remove thumbnails zip file
            File.Delete(this.thumbnailsFile);

            EndImport();

        }
        
        

        /// <summary>
        /// Copy of the base check, needed because BookExtractor's is private.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void EndImport()
        {
            // Recursive delete, so any unpacked files left over are removed with the folder.
            Directory.Delete(this.tempFolder, true);
            // we remove jdp file, once its book is in place
            File.Delete(this.jdpFile);
            Trace.WriteLine("JDP import complete : " + this.jdpFile);

            // Recorded only after the files are in place and the source is removed; the page then
            // gets a JDP_IMPORT message with the file name and no error.
            this.databaseHelper.books.setBookImported(this.book);

            JSData jsData = new JSData();
            jsData.type = "JDP_IMPORT";
            jsData.detail.filename = Path.GetFileName(this.jdpFile);
            JSHelper.executeJS(jsData);

            this.jdpImportManager.StartNextImport();
        }
    }
}
