/*
 * Book record with title, dates, download and cover URLs, download and USB copy counters, and
 * user-book state, filled from JSON inside a UserVO by Users.saveUser.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class BookVO
    {
        public string id { get; set; }

        public string title { get; set; }

        /// <summary>
        /// Dates are kept as strings, except ebook_deep_updated_at, which is a nullable number.
        /// </summary>
        public string expired_at { get; set; }
        public string updated_at { get; set; }

        public string url_download { get; set; }

        public string url_local_cache { get; set; }

        public long? number_downloads_limit { get; set; }

        public long? number_downloads { get; set; }
        /// <summary>
        /// The @ only escapes the keyword; the property's name is public, and that is the name
        /// Newtonsoft.Json reads and writes.
        /// </summary>
        public bool @public { get; set; }


        public IDictionary<string, object> metadatas { get; set; }

        public string url_cover { get; set; }

        public string url_prefix { get; set; }

        public string download_date { get; set; }

        public bool userbook_is_associated { get; set; }

        public string userbook_last_open_date { get; set; }

        public string userbook_last_open_page { get; set; }

        public bool teacherEdition { get; set; }

        public long? ebook_deep_updated_at {get; set;}
        public long? size { get; set; }

        public long? number_copy_usb_limit { get; set; }
        public long? number_copy_usb { get; set; }
        public bool mode_offline { get; set; }
        public string ean_source { get; set; }
    }
}
