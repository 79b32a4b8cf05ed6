/*
 * Lists the .jdp files in the configured import folder and imports them one after another.
 * CheckImport fills a queue and returns its paths as a JSON array, or "[]" if the folder is
 * missing; StartNextImport starts one JDPImporter, which calls StartNextImport again as it
 * finishes, so the queue drains one file at a time.
 */
using MiraTec.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace MiraTec.Download
{
    public class JDPImportManager
    {
        private DatabaseHelper databaseHelper;
        private Queue<string> jdpFiles;
        public JDPImportManager(DatabaseHelper dbHelper)
        {
            this.databaseHelper = dbHelper;
        }

        public string CheckImport()
        {
            string pageJson = "[]";

            if (Directory.Exists(Settings.Default.ImportJDP))
            {
                string[] files = Directory.GetFiles(Settings.Default.ImportJDP, "*.jdp");
                jdpFiles = new Queue<string>(files);
                pageJson = JsonConvert.SerializeObject(jdpFiles);
            }
            return pageJson;
        }

        public void StartNextImport()
        {
            // Does nothing before CheckImport has been called or once the queue is empty.
            if (jdpFiles==null || jdpFiles.Count == 0)
            {
                return;
            }
            JDPImporter jdpImporter = new JDPImporter(jdpFiles.Dequeue(), this.databaseHelper, this);
            jdpImporter.StartImport();
        }
    }
}
