/*
 * Imports one local .jdp package into the library. The package is extracted into a fresh temp
 * folder, and its package.json must give a usable id and an epub path inside that folder. A BookVO
 * is then built from the id, any existing copy of that book is removed, and the search index is
 * moved into place. The epub and then the thumbnails are extracted into the library before the
 * temp folder and source file are removed and the page is notified. Every failure or cancel path
 * deletes the temp folder and calls StartNextImport, so the queue continues.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using Ionic.Zip;

using MiraTec.Model.VO;

namespace MiraTec.Download
{
    public class JDPImporter : BookExtractor
    {
        /// <summary>
        /// Temp folder that receives the JDP contents. It is removed on every exit path once
        /// created.
        /// </summary>
        string tempFolder;
        private JDPImportManager jdpImportManager;

        public JDPImporter(string jdpFilePath, DatabaseHelper dbHelper, JDPImportManager importManager) : base(null, dbHelper)
        {
            this.jdpFile = jdpFilePath;
            this.jdpImportManager = importManager;
        }

        override protected void ProgressUpdated() { }

        /// <summary>
        /// Adds a trailing separator so a sibling with a longer name, such as "C:\t\abc" against
        /// "C:\t\ab", is not counted as inside.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rejects empty names, "." and "..", and any name with characters invalid in a file name,
        /// including separators. The id can therefore only name a single folder.
        /// </summary>
        private static bool IsFolderName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name != "."
                && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public void StartImport()
        {
            // check disk space
            string driveName = PathHelper.GetEpubsRootFolder().Substring(0, 3);
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name == driveName)
                {
                    long availableFreeSpace = drive.AvailableFreeSpace;
                    long jdpFileSize = new FileInfo(this.jdpFile).Length;
                    // Requires twice the package size free: a 300 MB .jdp needs 600 MB. On failure
                    // the page is told and the next file is tried.
                    if (availableFreeSpace < 2 * jdpFileSize)
                    {
                        JSHelper.executeJS(new JSData() { @type = "JDP_IMPORT", detail = { filename = Path.GetFileName(jdpFile), error = "No space disk" } });

                        this.jdpImportManager.StartNextImport();
                        return;
                    }
                    break;
                }
            }
            // end disk space check

            Trace.WriteLine("Starting  JDP import JDP : " + jdpFile);
            this.tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempFolder);
            // The JDP is extracted straight into the temp folder. ExtractJDP reports 50 to 70 to
            // the no-op ProgressUpdated.
            this.jdpFolder = tempFolder;

            ExtractJDP();
        }

        protected override void ExtractJDPCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;
            if (this.canceled || e.Error != null)
            {
                if (e.Error != null)
                {
                    Trace.WriteLine("Error extracting jdp : " + e.Error.Message);
                }
                else
                {
                    Trace.WriteLine("Extracting jdp cancel !");
                }
                // The .jdp file itself is kept, so a failed import leaves it in the import folder.
                Directory.Delete(this.tempFolder, true);
                this.jdpImportManager.StartNextImport();
                return;
            }

            string jdpPackagePath = Path.Combine(tempFolder, "package.json");
            string json = File.ReadAllText(jdpPackagePath);
            JDPPackage jdpPackage = Newtonsoft.Json.JsonConvert.DeserializeObject<JDPPackage>(json);
            // package.json is deleted so it does not remain among the extracted files.
            File.Delete(jdpPackagePath);

            // The id becomes a folder name under epubs, and the epub path must resolve inside the
            // temp folder.
            if (!IsFolderName(Convert.ToString(jdpPackage.id)) || !IsInsideFolder(Path.Combine(this.tempFolder, jdpPackage.epub), this.tempFolder))
            {
                Trace.WriteLine("Invalid jdp package : " + jdpFile);
                Directory.Delete(this.tempFolder, true);
                this.jdpImportManager.StartNextImport();
                return;
            }

            this.book             = new BookVO();
            this.book.id          = jdpPackage.id;
            // With id 7 the epub goes to "/epubs/7/epub" and the cover path is
            // "/epubs/7/cover.jpg". UpdateBookFolder then sets the book folder to "/epubs/7" under
            // the root.
            this.book.url_prefix  = "/epubs/" + this.book.id + "/epub";
            this.book.url_cover   = "/epubs/" + this.book.id + "/cover.jpg";

            UpdateBookFolder();
            // Clears any existing copy of this book and its database state before the new files
            // are placed.
            delete();

            this.book.updated_at = jdpPackage.updated_at;

            string searchIndex = Path.Combine(this.tempFolder, "search-1.db");
            if (File.Exists(searchIndex))
            {
                // Moved beside the epub folder, where delete looks for it.
                File.Move(searchIndex, Path.Combine(this.bookFolder, "search-1.db"));
            }

            this.epubFile   = Path.Combine(this.tempFolder, jdpPackage.epub);
            this.epubFolder = PathHelper.GetEpubsRootFolder() + book.url_prefix;

            this.thumbnailsFile       = Path.Combine(this.tempFolder, "thumbnails.zip");
            this.thumbnailsFolder     = Path.Combine(this.bookFolder, "thumbnails");
            // Gives "/epubs/7/thumbnails", the prefix written into thumbnails.json.
            this.thumbnailsFolderURL  = book.url_cover.Substring(0, 1 + book.url_cover.LastIndexOf('/')) + "thumbnails";

            ExtractEpub();
        }
        
        protected override void ExtractEpubCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.worker = null;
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
                delete();
                Directory.Delete(this.tempFolder, true);
                this.jdpImportManager.StartNextImport();
                return;
            }

            File.Delete(this.epubFile);
            
            OPFReader opfReader     = new OPFReader();
            // Fills the book from the extracted package and returns the id found in the epub.
            string epubBookID = opfReader.Read(book, this.epubFolder);

            // A mismatch is only logged. The import continues under the package id.
            if (epubBookID != book.id)
            {
                Trace.WriteLine("jdp import - book id mismatch : epub id and jdp package book id are different");
                Trace.WriteLine("jdp book id = " + book.id);
                Trace.WriteLine("epub book id = " + epubBookID);
            }

            // thumbnails.zip is optional in a package.
            if (File.Exists(this.thumbnailsFile))
            {
                ExtractThumbnails();
            }
            else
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
                delete();
                Directory.Delete(this.tempFolder, true);
                this.jdpImportManager.StartNextImport();
                return;
            }

            File.Delete(this.thumbnailsFile);

            EndImport();
        }

        private void EndImport()
        {
            // Recursive delete, so any extracted files left over are removed with the folder.
            Directory.Delete(this.tempFolder, true);
            // The source .jdp is removed only once its book is in place, so a failed import keeps it.
            File.Delete(jdpFile);
            Trace.WriteLine("JDP import complete : " + this.jdpFile);
            databaseHelper.books.setBookImported(book);

            /*JavaScript*/
            JSHelper.executeJS(new JSData() { @type = "JDP_IMPORT", detail = { filename = Path.GetFileName(this.jdpFile) } });

            // Continues with the next queued package after a successful import.
            this.jdpImportManager.StartNextImport();
        }
    }
}
