/*
 * Downloads a book's epub archive, then its thumbnails archive, then its search index, each step
 * started from the completion handler of the step before. The zips are saved to unique temp files,
 * and the base class extracts them and calls back into the overridden completion methods. Each
 * handler clears fileDownloader and stops if canceled is set, so a cancel takes effect at the next
 * step. Only an epub download error ends the book's download; thumbnail and index failures do not.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

namespace MiraTec.Download
{
	public class EpubDownloader: BookDownloader
	{
		/// <summary>
		/// Local path of the downloaded search index, kept so that a cancel or a failed download
		/// can delete it.
		/// </summary>
		private string searchIndexFile;


		public EpubDownloader( MiraTec.Model.VO.BookVO b, DownloadManager dlManager ) : base(b, dlManager)
		{

		}

		public override void startDownload ()
		{
			Trace.WriteLine( DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download start : " + book.url_download );
			string epubURL = book.url_download;
			epubFile = PathHelper.GetUniqueTempFilePath("zip");
			epubFolder = PathHelper.GetEpubsRootFolder() + book.url_prefix;
			if ( Directory.Exists(epubFolder) )
			{
				hasBeenDeleted = false;
			}
			Directory.CreateDirectory(epubFolder);
			fileDownloader = new FileDownloader( epubURL, epubFile );
			fileDownloader.ProgressEventHandler += new EventHandler(DownloadProgress);
			fileDownloader.DownloadCompleteEventHandler += new EventHandler(EpubCompleted);
			fileDownloader.DownloadFile();
		}

		private void DownloadProgress( object sender, EventArgs e )
		{
			// The epub transfer fills 70% of the overall progress, so 50% downloaded reports 35,
			// and the manager is told only when that whole number changes.
			int loop_progress = (int)( ((FileDownloader)sender).progress * 0.7 );
			if ( progress != loop_progress )
			{
				progress = loop_progress;
				if ( !canceled )
				{
					downloadManager.bookDownloadProgress(this);
				}
			}
		}

		private void EpubCompleted (object sender, EventArgs e)
		{
			fileDownloader = null;
			if ( canceled ) return;
			// An epub failure is reported and ends the chain before any thumbnails are requested.
			if ( ((FileDownloader)sender).error )
			{
				Trace.WriteLine( DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]") + " Book download error : " + book.url_download );
				downloadManager.bookDownloadError(this);
				return;
			}
			DownloadThumbnails();
		}

		private void DownloadThumbnails (  )
		{
			string thumbnailsURL = book.url_download;
			// The thumbnails archive sits beside the epub on the server, so a/b/book.epub gives
			// a/b/thumbnails.zip.
			thumbnailsURL = thumbnailsURL.Substring( 0, 1 + thumbnailsURL.LastIndexOf('/') ) + "thumbnails.zip";

			// The local thumbnails folder copies the directory of the cover URL under the epubs
			// root.
			thumbnailsFolderURL = book.url_cover.Substring( 0, 1 + book.url_cover.LastIndexOf('/') ) + "thumbnails";

			thumbnailsFile = PathHelper.GetUniqueTempFilePath("zip");
			thumbnailsFolder = PathHelper.GetEpubsRootFolder() + thumbnailsFolderURL;
			Directory.CreateDirectory(thumbnailsFolder);
			fileDownloader = new FileDownloader( thumbnailsURL, thumbnailsFile );
			fileDownloader.DownloadCompleteEventHandler += new EventHandler(ThumbnailsCompleted);
			fileDownloader.DownloadFile();
		}

		private void ThumbnailsCompleted( object sender, EventArgs e )
		{
			fileDownloader = null;
			if ( canceled ) return;
			// A failed thumbnails download does not stop the book, because a null thumbnailsFile
			// makes ExtractEpubCompleted skip thumbnail extraction.
			if ( ((FileDownloader)sender).error )
			{
				// si le fichier tiendrait pas, on oublie pas pour autant !
				thumbnailsFile = null;
			}
			downloadManager.bookDownloadRemoteFilesCompleted(this);
			delete();
			ExtractEpub();
		}

		protected override void ExtractEpubCompleted (object sender, RunWorkerCompletedEventArgs e)
		{
			worker = null;
			if ( canceled )
			{
				delete();
				return;
			}
			// The temp zip is deleted only once extraction has finished, and OPFReader then fills
			// the book from the extracted folder.
			File.Delete(epubFile);
			OPFReader opfReader = new OPFReader();
			opfReader.Read(book, epubFolder);
			if ( thumbnailsFile != null )
			{
				ExtractThumbnails();
			}
			else
			{
				DownloadSearchIndex();
			}
		}

		protected override void ExtractThumbnailsCompleted (object sender, RunWorkerCompletedEventArgs e)
		{
			worker = null;
			if ( canceled )
			{
				delete();
				return;
			}
			File.Delete(thumbnailsFile);
			DownloadSearchIndex();
		}


		private void DownloadSearchIndex ()
		{
			string searchFileURL = book.url_download;
			searchFileURL = searchFileURL.Substring( 0, 1 + searchFileURL.LastIndexOf('/') ) + "search-1.db";

			// The index is fetched from beside the epub but stored under the cover URL's
			// directory.
			string searchFileLocalURL = book.url_cover.Substring( 0, 1 + book.url_cover.LastIndexOf('/') ) + "search-1.db";

			searchIndexFile = PathHelper.GetEpubsRootFolder() + searchFileLocalURL;
			Directory.CreateDirectory( Path.GetDirectoryName(searchIndexFile) );

			fileDownloader = new FileDownloader( searchFileURL, searchIndexFile );
			fileDownloader.DownloadCompleteEventHandler += new EventHandler( SearchIndexCompleted );
			fileDownloader.DownloadFile();
		}

		private void SearchIndexCompleted ( object sender, EventArgs e )
		{
			fileDownloader = null;
			if ( canceled )
			{
				try
				{
					File.Delete(searchIndexFile);
				}
				catch (Exception err)
				{
					Trace.WriteLine("Error removing index file : " + err.Message);
				}
				return;
			}

			// A failed index download removes any partial file, but the book is still reported as
			// complete.
			if ( ((FileDownloader)sender).error )
			{
				if ( File.Exists(searchIndexFile) )
				{
					try
					{
						File.Delete(searchIndexFile);
					}
					catch (Exception err)
					{
						Trace.WriteLine("Error removing index file : " + err.Message);
					}
				}
			}
			Trace.WriteLine( "Book download complete : " + book.url_download );
			downloadManager.bookDownloadCompleted(this);
		}
	}
}
