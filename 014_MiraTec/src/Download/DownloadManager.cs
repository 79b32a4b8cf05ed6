using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MiraTec.Model.VO;
using MiraTec.Properties;

namespace MiraTec.Download
{
	/// <summary>
	/// Single instance that tracks cover downloads, book downloads and pending rights requests.
	/// databaseHelper must be set before any completion callback runs.
	/// </summary>
	public class DownloadManager
	{
		//*************************
		// Singleton
		//
		private static readonly DownloadManager instance = new DownloadManager();

		private DownloadManager() {
			this.coverDownloaders = new List<CoverDownloader>();
			this.bookDownloaders = new List<BookDownloader>();
			this.downloadCounters = new List<DownloadCounter> ();
		}

		public static DownloadManager Instance
		{
			get
			{
				return instance;
			}
		}

		public DatabaseHelper databaseHelper { get; set; }

		//*************************
		// Downloaders
		//

		private List<CoverDownloader> coverDownloaders;
		public List<BookDownloader> bookDownloaders;
		public List<DownloadCounter> downloadCounters;

		//*************************
		// Delegate DownloadManager
		//

		public static DownloadBookDelegate downloadProgressDelegate = null;
		public static DownloadBookDelegate downloadRemoteFilesCompleteDelegate = null;
		public static DownloadBookDelegate downloadCompleteDelegate = null;
		public static DownloadBookDelegate downloadErrorDelegate = null;

		public delegate void DownloadBookDelegate(BookDownloader b);


		//*************************
		// Cover
		//

		public void downloadCovers(List<BookVO> books) {
			foreach (var book in books) {
				CoverDownloader cv = new CoverDownloader (book, this);
				this.coverDownloaders.Add (cv);
				cv.startDownload (); 
			}
		}

		public void coverDownloadCompleted(CoverDownloader coverDownloader) {
			
			JSHelper.executeJS (
				new JSData {
					type = "LIBRARY_REFRESHED",
				}
			);

			this.coverDownloaders.Remove (coverDownloader);
			this.databaseHelper.books.setCoverDownloaded (coverDownloader.book); 
		}

		public void coverDownloadError(CoverDownloader coverDownloader) {

			this.coverDownloaders.Remove (coverDownloader);
		}

		//*************************
		// Book
		//

		// telecharge le livre
		public void downloadBook (BookVO book, string authorizationHeader) {

			JSHelper.executeJS (new JSData {
				type = "DOWNLOAD_PROGRESS",
				detail = { bookId = book.id, progress = 0 }
			});

			// Drive root such as "C:\", the same form as DriveInfo.Name. A root that matches no
			// drive skips the space check.
			string localDrive = PathHelper.GetEpubsRootFolder().Substring(0,3);

			DriveInfo[] drives = DriveInfo.GetDrives();

			// A size of zero or less skips the space check.
			if (book.size > 0) {

				foreach (DriveInfo drive in drives) {
					
					if (drive.Name == localDrive) {
					
						long freeMegaBytes = drive.AvailableFreeSpace / 1024 / 1024;

						// book.size is compared as megabytes and needs twice its size free, e.g. a
						// 300 MB book needs at least 600 MB free.
						if (freeMegaBytes < (2*book.size)) {
							
							JSHelper.executeJS (
								new JSData {
									type = "DOWNLOAD_FAILED",
									detail = { bookId = book.id, error = "No space disk" }
								});
							
							return;
						} else{
							break;
						}
					}
				}
			}
			
			// A book not yet tied to the user first needs a right from the server; its download
			// then starts from the DownloadCounter callback.
			if(!book.userbook_is_associated)
			{
				DownloadCounter downloadCounter = new DownloadCounter(
					new List<BookVO> { book }, this, this.databaseHelper
				);

				this.downloadCounters.Add (downloadCounter);
				downloadCounter.CheckGetRights (authorizationHeader);
			}
			else
			{
				startBookDownload(book);
			}
				
		}

		public void startBookDownload(BookVO book)
		{
			// Only one downloader per book id; repeat requests are ignored.
			foreach (BookDownloader bd in this.bookDownloaders)
			{
				if (bd.book.id == book.id)
					return;
			}
			
			BookDownloader bookDownloader;
			
			// A non-empty url_local_cache selects JDPDownloader; otherwise EpubDownloader.
			if (book.url_local_cache != null && book.url_local_cache != "")
			{
				bookDownloader = new JDPDownloader (book, this);
			}
			else
			{
				bookDownloader = new EpubDownloader (book, this);
			}
			
			this.bookDownloaders.Add (bookDownloader);
			bookDownloader.startDownload (); 
		}

		public void bookDownloadProgress(BookDownloader bookDownloader) {


			// The delegate replaces the page event, hence the early return.
			if (DownloadManager.downloadProgressDelegate != null) {
				DownloadManager.downloadProgressDelegate (bookDownloader);
				return;
			}

			JSHelper.executeJS (
				new JSData {
					type = "DOWNLOAD_PROGRESS",
					detail = { bookId = bookDownloader.book.id, progress = bookDownloader.progress }
				}
			);
		}

		public void bookDownloadRemoteFilesCompleted(BookDownloader bookDownloader) {

			if (DownloadManager.downloadRemoteFilesCompleteDelegate != null) {
				DownloadManager.downloadRemoteFilesCompleteDelegate (bookDownloader);
			}
		}

		public void bookDownloadCompleted(BookDownloader bookDownloader) {

			if (DownloadManager.downloadCompleteDelegate != null) {
				DownloadManager.downloadCompleteDelegate (bookDownloader);
			}
			else
			{
				JSHelper.executeJS (
					new JSData {
						type = "DOWNLOAD_SUCCESS",
						detail = { bookId = bookDownloader.book.id, teacherEdition = bookDownloader.book.teacherEdition, fromProxy = bookDownloader.fromProxy }
					}
				);
			}
				
			// Removal and the downloaded mark in the database happen whether or not a delegate
			// handled completion.
			this.bookDownloaders.Remove (bookDownloader);
			this.databaseHelper.books.setBookDownloaded (bookDownloader.book);
		}

		public void bookDownloadError(BookDownloader bookDownloader) {

			if(DownloadManager.downloadErrorDelegate != null)
			{
				DownloadManager.downloadErrorDelegate (bookDownloader);
			}
			else{
				JSHelper.executeJS (
					new JSData {
						type = "DOWNLOAD_FAILED",
						detail = { bookId = bookDownloader.book.id, deleted = bookDownloader.hasBeenDeleted, error = "Error"}
				});
			}
				
			this.bookDownloaders.Remove (bookDownloader);
		}

		// supprime le livre
		public void deleteBook(BookVO book, string authorizationHeader) {

			bool wasDownloading = false;

			foreach (BookDownloader bookDownloader in this.bookDownloaders) {
				if(bookDownloader.book.id == book.id) {
					wasDownloading = true;

					bookDownloader.Cancel();
					// Removing during foreach is only possible because the break follows before
					// the next iteration.
					this.bookDownloaders.Remove (bookDownloader);
					
					JSHelper.executeJS (
						new JSData {
							type = "DOWNLOAD_CANCELED",
							detail = { bookId = book.id, deleted = bookDownloader.hasBeenDeleted  }
					});

					break;
				}
			}

			// In standalone mode no rights are freed; only the stored book is deleted.
			if (Settings.Default.ModeStandalone) {
				if (!wasDownloading) {
					BookDownloader standaloneDownloader = new EpubDownloader (book, this);
					standaloneDownloader.delete ();
				}
				return;
			}

			if(this.downloadCounters.Count > 0) {
				foreach (DownloadCounter downloadCounter in this.downloadCounters) {

					// Single-book requests still in flight are flagged so their reply frees the
					// right instead of downloading.
					if (downloadCounter.books.Count () == 1 && downloadCounter.books [0].id == book.id) {
						downloadCounter.canceled = true;
					}
				}
			}

			if(book.userbook_is_associated)
			{
				List<BookVO> books = new List<BookVO>();
				books.Add(book);
				
				// A null manager makes the reply only update the flag and database.
				var downloadCounter = new DownloadCounter(books, null, this.databaseHelper);
				downloadCounter.FreeRights(authorizationHeader);
			}

			if (!wasDownloading) {
				// An EpubDownloader is built only to delete the stored book, whatever downloader
				// type would have fetched it.
				BookDownloader bookDownloader = new EpubDownloader (book, this);
				bookDownloader.delete ();
			}
		}

		public string getThumbnailsJSON(BookVO book) {
			// Built only to read the thumbnails JSON; no download starts.
			BookDownloader bookDownloader = new EpubDownloader(book, this);
			return bookDownloader.readThumbnailsJSON ();
		}

	}
}
