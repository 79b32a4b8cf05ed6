using System;
using System.IO;
using System.Xml;

using MiraTec.Model.VO;

namespace MiraTec.Download
{
	class OPFReader
	{
		public OPFReader ()
		{
		}
		
		/// <summary>
		/// Returns the dc:identifier named by the package's unique-identifier, or null when absent
		/// or on any error. Also sets teacherEdition.
		/// </summary>
		public string Read (BookVO book, string epubFolder)
		{
			var identifier = (string)null;
			
			// Reset before the try so a failed read leaves it false.
			book.teacherEdition = false;
			
			try {
				var containerFile = Path.Combine (epubFolder, "META-INF/container.xml");
				
				var doc = new XmlDocument ();
				// A null resolver keeps DTDs and external entities in book files from being
				// fetched.
				doc.XmlResolver = null;
				doc.Load (containerFile);
				var nsmgrContainer = new XmlNamespaceManager (doc.NameTable);
				nsmgrContainer.AddNamespace ("ns", "urn:oasis:names:tc:opendocument:xmlns:container");
				// container.xml names the package file; full-path is relative to the epub folder.
				var opfNode = doc.DocumentElement.SelectSingleNode ("//ns:rootfile[@media-type='application/oebps-package+xml']", nsmgrContainer);
				
				var opfFile = Path.Combine (epubFolder, opfNode.Attributes ["full-path"].InnerText);
				var docOpf = new XmlDocument ();
				docOpf.XmlResolver = null;
				docOpf.Load (opfFile);
				var nsmgrOpf = new XmlNamespaceManager (docOpf.NameTable);
				nsmgrOpf.AddNamespace ("ns", "http://www.idpf.org/2007/opf");
				nsmgrOpf.AddNamespace ("dc", "http://purl.org/dc/elements/1.1/");
				var uniqueidentifierid = docOpf.DocumentElement.Attributes ["unique-identifier"].Value;
				var identifierNode = docOpf.DocumentElement.SelectSingleNode ("//dc:identifier[@id='" + uniqueidentifierid + "']", nsmgrOpf);
				if (identifierNode != null)
					identifier = identifierNode.InnerText;

				var teacherEditionNode = docOpf.DocumentElement.SelectSingleNode ("//ns:meta[@property='fenvobex:teacherEdition']", nsmgrOpf);
				if (teacherEditionNode != null)
					book.teacherEdition = (teacherEditionNode.InnerText == "true");
				
			} catch (Exception ex) {
				System.Diagnostics.Trace.WriteLine ("Error reading opf file (book id = " + book.id + " ) : " + ex.Message);
			}
			
			return identifier;
		}
	}
}
