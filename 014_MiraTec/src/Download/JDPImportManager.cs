/*
 * Finds .jdp packages in the folder named by the ImportJDP setting and imports them one at a time.
 * Each JDPImporter calls StartNextImport when it finishes or fails, which keeps the queue moving.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

using MiraTec.Properties;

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
            if (Directory.Exists(Settings.Default.ImportJDP))
            {
                string[] jdps = Directory.GetFiles(Settings.Default.ImportJDP, "*.jdp");
                // Each check replaces the queue with the files found now.
                this.jdpFiles = new Queue<string>(jdps);

                return JsonConvert.SerializeObject(jdpFiles);
		    }

		    // An empty JSON array when the import folder does not exist.
		    return "[]";
        }

        public void StartNextImport()
        {
            // Does nothing before CheckImport or once the queue is empty.
            if (jdpFiles == null || jdpFiles.Count == 0)
            {
                return;
            }

            string jdpFilePath = jdpFiles.Dequeue();

            JDPImporter jdpImporter = new JDPImporter(jdpFilePath, this.databaseHelper, this);
            jdpImporter.StartImport();
        }
    }
}
