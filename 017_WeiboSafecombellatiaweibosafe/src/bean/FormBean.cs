/*
 * Two small key/value holders. ComboboxItem shows its Key as the text of a combo box entry, and
 * the static finders look entries up among a ComboBox's items by Key or by Value. FormBean carries
 * one name/value pair, and SysUtils gathers these into lists that become the form fields of its
 * HTTP posts.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using WeiboSafe.com.bellatia.weibosafe.windows;
using WeiboSafe.com.bellatia.weibosafe.bean;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace WeiboSafe.com.bellatia.weibosafe.bean
{
    /// <summary>
    /// Combobox Item
    /// </summary>
    class ComboboxItem
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public ComboboxItem(string strKey, string strValue)
        {
            Key = strKey;
            Value = strValue;
        }

        public override string ToString()
        {
            return Key;
        }

        public static ComboboxItem FindByValue(ComboBox cmb, string strValue)
        {
            // Casts every item to ComboboxItem, so a combo box holding any other item type throws
            // InvalidCastException. If keys or values repeat, the first match in list order wins.
            // If nothing matches, the result is null.
            return cmb.Items.Cast<ComboboxItem>().FirstOrDefault(li => li.Value == strValue);
        }

        public static ComboboxItem FindByText(ComboBox cmb, string strText)
        {
            return cmb.Items.Cast<ComboboxItem>().FirstOrDefault(li => li.Key == strText);
        }
    }
    class FormBean
    {
        public FormBean()
        {

        }
        public FormBean(String key, String value)
        {
            this.key = key;
            this.value = value;
        }
        private String key;
        private String value;
        public String Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }
        public String Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
    }


}
