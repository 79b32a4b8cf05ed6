/*
 * Keeps string settings in the current user's registry under Software\CompanyName\ProductName,
 * fronted by an in-memory dictionary. get reads through the cache, filling it from the registry on
 * first use; set writes both cache and registry under one lock, and a null value removes the
 * registry value. Typed helpers store booleans as "True"/"False" and objects as JSON from
 * DataContractJsonSerializer. Registry failures are logged at Debug and swallowed, so reads then
 * yield null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Win32;
using NLog;

namespace Miner
{
    public class Storage
    {
        private static Storage instance = new Storage();
        /// <summary>
        /// Holds every value already read or written, including nulls from the registry, so a key
        /// is read from the registry at most once per process.
        /// </summary>
        private Dictionary<string, string> storage = new Dictionary<string, string>();

        private object obj = new object();

        private Storage()
        {
        }

        public static Storage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Storage();
                }
                return instance;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key writable, creating it if missing; each call returns a new
        /// handle that the caller disposes.
        /// </summary>
        private RegistryKey openAppStorageRegistryKey()
        {
            return Registry.CurrentUser.CreateSubKey(
              @"Software\" + System.Windows.Forms.Application.CompanyName + "\\" + System.Windows.Forms.Application.ProductName);
        }

        public string get(string key)
        {
            lock (obj)
            {
                if (!storage.ContainsKey(key))
                {
                    storage[key] = getRegistryValue(key);
                }
                return storage[key];
            }
        }

        /// <summary>
        /// The cache is updated before the registry write, so a failed write still leaves the new
        /// value visible for the rest of this run.
        /// </summary>
        public void set(string key, string value)
        {
            lock (obj)
            {
                storage[key] = value;
                setRegistryValue(key, value);
            }
        }
        public string getRegistryValue(string key)
        {
            try
            {
                using (RegistryKey storageKey = openAppStorageRegistryKey())
                {
                    // A registry value of a non-string type fails the cast and is logged, giving
                    // null.
                    return (string)storageKey.GetValue(key);
                }
            }
            catch (Exception e)
            {
                logger.Debug(e);
                return null;
            }
        }

        public void setRegistryValue(string key, string value)
        {
            try
            {
                using (RegistryKey storageKey = openAppStorageRegistryKey())
                {
                    if (value != null)
                    {
                        storageKey.SetValue(key, value);
                    }
                    else
                    {
                        // Passing false makes a missing value no error.
                        storageKey.DeleteValue(key, false);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Debug(e);
            }
        }

        /// <summary>
        /// Missing or "False" reads as false; any other text, such as "True", reads as true.
        /// </summary>
        public bool getBoolFlag(string flag)
        {
            var val = get(flag);
            if (val == null || val == bool.FalseString)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void setBoolFlag(string flag, bool value)
        {
            set(flag, value.ToString());
        }

        /// <summary>
        /// A missing key gives default(T), which is null for classes. Malformed JSON is not caught
        /// and throws from ReadObject.
        /// </summary>
        public T getObject<T>(string key)
        {
            var val = get(key);
            if (val == null)
            {
                return default(T);
            }
            else
            {
                return deserialize<T>(val);
            }
        }

        /// <summary>
        /// The caller's fallback is returned but never written to storage.
        /// </summary>
        public T getObjectOrDefault<T>(string key, T  @default)
        {
            string val = get(key);
            if (val == null)
            {
                return @default;
            }
            else
            {
                return deserialize<T>(val);
            }
        }
        public void setObject(string key, object value)
        {
            if (value == null)
            {
                set(key, null);
            }
            else
            {
                set(key, serialize(value));
            }
        }

        /// <summary>
        /// Writes JSON into the stream, rewinds to position 0 so the reader starts at the
        /// beginning, then reads the text back.
        /// </summary>
        private string serialize(object obj)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (StreamReader streamReader = new StreamReader(memoryStream))
                {
                    var serializer = new DataContractJsonSerializer(obj.GetType());
                    serializer.WriteObject(memoryStream, obj);
                    memoryStream.Position = 0;
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Encodes the JSON as UTF-8 and rewinds before reading an object of type T.
        /// </summary>
        private T deserialize<T>(string json)
        {
            using (Stream stream = new MemoryStream())
            {
                var data = Encoding.UTF8.GetBytes(json);
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
