using System;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Pairs a cache name with the type XmlSerializer uses for that name's file.
    /// </summary>
    public class CacheObjectProperty
    {
        public CacheObjectProperty(string cacheObjectName, Type objectType)
        {
            this.CacheObjectName = cacheObjectName;
            this.CacheObjectTpye = objectType;
        }

        public string CacheObjectName { get; private set; }

        public Type CacheObjectTpye { get; private set; }
    }
}
