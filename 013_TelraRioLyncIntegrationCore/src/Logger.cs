using System;
using System.Linq;
using System.Text;
using System.IO;

namespace TelraRio.LyncIntegration.Core
{
    public class Logger : ILogger
    {
        /// <summary>
        /// Reads the "cache" app setting directly, so it does not need IApplicationEnvironment to
        /// be set. Entries go to a file named "log" in that folder.
        /// </summary>
        public Logger()
        {
            string cacheFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                System.Configuration.ConfigurationManager.AppSettings["cache"]
            );

            if (!Directory.Exists(cacheFolder))
            {
                Directory.CreateDirectory(cacheFolder);
            }

            _filePath = Path.Combine(cacheFolder, "log");
        }

        string _filePath;

        static readonly object _writeLock = new object();

        /// <summary>
        /// An entry is "[Error]", the local time, ":" and the message, then the exception text on
        /// the next line. A null exception leaves an empty line.
        /// </summary>
        public void Error(string message, Exception ex)
        {
            StringBuilder log = new StringBuilder();

            log.Append("[Error]");
            log.Append(DateTime.Now);
            log.Append(":");
            log.AppendLine(message);

            log.AppendLine(ex == null ? string.Empty : ex.ToString());
        
            this.WriteLog(log.ToString());
        }

        public void Debug(string message)
        {
            StringBuilder log = new StringBuilder();

            log.Append("[Debug]");
            log.Append(DateTime.Now);
            log.Append(":");
            log.AppendLine(message);

            this.WriteLog(log.ToString());
        }

        /// <summary>
        /// Opens the file in append mode for each entry, creating it if needed.
        /// </summary>
        void WriteLog(string data)
        {
            lock (_writeLock)
            {
                using (var fileStream = new FileStream(_filePath, FileMode.Append))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.Write(data);
                    }
                }
            }
        }
    }
}
