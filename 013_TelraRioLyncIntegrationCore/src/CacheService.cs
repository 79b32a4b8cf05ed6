using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Two-level cache keyed by name: objects in memory, plus one XML file per name under the
    /// configured folder. A name must be registered through RegisterCacheOperator before it can be
    /// saved or read from disk, because the registration supplies the type the serializer uses.
    /// </summary>
    public class CacheService : ILyncIntegrationService, ICacheService
    {
        string _cacheFileFolder;

        Dictionary<string, object> _memoryCache;

        Dictionary<string, CacheObjectProperty> _cacheOperators;
               
        #region ILyncIntegrationService
        public string Name
        {
            get { return "CacheService"; }
        }

        /// <summary>
        /// ApplicationEnvironment must be set first. The folder is the "cache" configuration value
        /// under the user's local application data, and it is created if absent.
        /// </summary>
        public void Initialize()
        {
            _cacheFileFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                this.ApplicationEnvironment.GetConfiguration("cache")
            );

            if(!Directory.Exists(_cacheFileFolder))
            {
                Directory.CreateDirectory(_cacheFileFolder);
            }
        }
        #endregion

        public TelraRio.LyncIntegration.Core.Service.IApplicationEnvironment ApplicationEnvironment { get; set; }

        #region ICacheService
        public CacheService()
        {
            _memoryCache = new Dictionary<string, object>();
            _cacheOperators = new Dictionary<string, CacheObjectProperty>();
        }

        /// <summary>
        /// Memory is updated first and the old file is deleted before the write. If the name has no
        /// registered operator or serialization fails, the memory entry is removed again and
        /// CacheOperationException is thrown, so a failed save keeps no memory entry.
        /// </summary>
        public void SaveCache(string name, object cacheObject)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (cacheObject == null)
            {
                throw new ArgumentNullException("cacheObject");
            }

            if (_memoryCache.ContainsKey(name))
            {
                _memoryCache[name] = cacheObject;
            }
            else
            {
                _memoryCache.Add(name, cacheObject);
            }

            string fullPath = Path.Combine(_cacheFileFolder, name);

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }

            if (_cacheOperators.ContainsKey(name))
            {
                try
                {
                    using (TextWriter writer = new StreamWriter(fullPath))
                    {
                        // The serializer uses the registered type, not the runtime type of
                        // cacheObject, so a derived type unknown to it fails here.
                        XmlSerializer serializer = new XmlSerializer(_cacheOperators[name].CacheObjectTpye);
                        serializer.Serialize(writer, cacheObject);
                    }
                }
                catch (Exception ex)
                {
                    this.ClearCacheInMemory(name);
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                    throw new CacheOperationException(name, "Error occurs when saving cache!", ex);
                }
            }
            else
            {
                this.ClearCacheInMemory(name);
                throw new CacheOperationException(name, "Could not find cache writer for object!");
            }
        }

        /// <summary>
        /// Memory wins over disk. A value read from disk is not put back into memory, so each later
        /// call reads the file again. Returns default(T) when the file is missing or its contents
        /// are not a T. An unregistered name that is not in memory throws.
        /// </summary>
        public T RetrieveCache<T>(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            T returnValue = default(T);

            if (_memoryCache.ContainsKey(name))
            {
                // This is a direct cast outside the try, so a memory entry of another type throws
                // InvalidCastException, not CacheOperationException.
                returnValue = (T)_memoryCache[name];
            }
            else if (_cacheOperators.ContainsKey(name))
            {
                try
                {
                    string fullPath = Path.Combine(_cacheFileFolder, name);

                    if (File.Exists(fullPath))
                    {
                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(_cacheOperators[name].CacheObjectTpye);

                            object cacheObject = serializer.Deserialize(fileStream);

                            if (cacheObject is T)
                            {
                                returnValue = (T)cacheObject;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new CacheOperationException(name, "Error occurs when retrieving cache!", ex);
                }
            }
            else
            {
                throw new CacheOperationException(name, "Could not find cache reader for object!");
            }

            return returnValue;
        }

        /// <summary>
        /// Removes both copies. A missing file or memory entry is not an error.
        /// </summary>
        public void ClearCache(string name)
        {
            this.ClearCacheInMemory(name);

            string fullPath = Path.Combine(_cacheFileFolder, name);

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// A duplicate name throws from Dictionary.Add, so a registration cannot be replaced.
        /// </summary>
        public void RegisterCacheOperator(CacheObjectProperty cacheObjectProperty)
        {
            if (cacheObjectProperty != null)
            {
                if (string.IsNullOrEmpty(cacheObjectProperty.CacheObjectName))
                {
                    throw new CacheOperationException(null, "CacheObjectName should not be null!");
                }

                _cacheOperators.Add(cacheObjectProperty.CacheObjectName, cacheObjectProperty);
            }
            else
            {
                throw new ArgumentNullException("cacheObjectProperty");
            }
        }
        #endregion

        #region Private Method

        private void ClearCacheInMemory(string name)
        {
            if (_memoryCache.ContainsKey(name))
            {
                _memoryCache.Remove(name);
            }
        }
        #endregion

    }
    
    /// <summary>
    /// Carries the cache name. Message puts it on its own line when it is not empty, e.g.
    /// "CacheObjectName: AccountInfo" followed by the base message.
    /// </summary>
    public class CacheOperationException : Exception
    {
        private string _cacheObjectName;

        public CacheOperationException(string cacheObjectName, string message) 
            : this(cacheObjectName, message, null)
        {
        }

        public CacheOperationException(string cacheObjectName, string message, Exception innerException)
            : base(message, innerException)
        {
            this._cacheObjectName = cacheObjectName;
        }

        public override string Message
        {
            get
            {
                StringBuilder messageString = new StringBuilder();

                if (!string.IsNullOrEmpty(this.CacheObjectName))
                {
                    messageString.Append("CacheObjectName: ");
                    messageString.AppendLine(this._cacheObjectName);
                }

                messageString.Append(base.Message);

                return messageString.ToString();
            }
        }

        public string CacheObjectName
        {
            get
            {
                return this._cacheObjectName;
            }
        }
    }
}
