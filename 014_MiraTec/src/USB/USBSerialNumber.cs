using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace MiraTec.USB
{
    /// <summary>
    /// Builds the stick id as a SHA-1 hash over a fixed prefix, the drive serial reported by
    /// usbid.exe, and Config.ReaderKey. The same drive and key always give the same id, which lets
    /// CheckUSBID compare it with the id stored at copy time.
    /// </summary>
    public class USBSerialNumber
    {
        private string _driveLetter;
        private string _serialNumber = "";

        public string getIdFromDrive(String drive)
        {
            // keep only the letter
            string _drive = drive.Replace("\\", "");
            // Turns "e:\" into "E:", the form passed to usbid.exe.
            _driveLetter = _drive.ToUpper();
            if (!_driveLetter.Contains(":")) _driveLetter += ":";

            // get serial number
            getUsbId();

            // construct id
            string cle = "gardevel" + _serialNumber + Config.ReaderKey;
            // calcul la clé avec SHA1
            string id;
            using (System.Security.Cryptography.SHA1 hashCSP = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                // conversion en string  
                id = Crypto.GetHash(hashCSP, cle);
            }
            return id;
        }

        // recupere le serial number avec usbid.exe
        private void getUsbId()
        {
            string usbId = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), "usbid.exe");
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo()
            {
                FileName = usbId,
                Arguments = "-drive " + _driveLetter + " -sign",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            process.Start();
            // Only the last line of output is kept as the serial.
            while (!process.StandardOutput.EndOfStream)
            {
                _serialNumber = process.StandardOutput.ReadLine();
            }
        }

        // match le numero de serie avec la lettre de drive
        private void matchDriveLetterWithSerial()
        {
            // Maps the logical disk to its physical drive number, then reads the serial from that
            // USB disk's PNP device id.
            ManagementObjectSearcher searcher =  new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");

            string[] r;
            string x;
            string y;
            foreach (ManagementObject driveShare in searcher.Get())
            {
                r = null;
                y = getValueInQuotes(driveShare["Dependent"].ToString());
                r = getValueInQuotes(driveShare["Antecedent"].ToString()).Split(',');
                // Drops the 6-character prefix of the partition name, so "Disk #1" becomes "1".
                x = r[0].Remove(0, 6).Trim();

                if (y == _driveLetter)
                {
                    ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'");
                    foreach (ManagementObject oReturn in searcher2.Get())
                    {
                        if (oReturn["Name"].ToString() == @"\\.\PHYSICALDRIVE" + x)
                        {
                            _serialNumber = parseSerialFromDeviceID(oReturn["PNPDeviceID"].ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the last backslash segment up to its first '&amp;'. For example,
        /// "USBSTOR\DISK&amp;VEN_X\ABC123&amp;0" gives "ABC123".
        /// </summary>
        private string parseSerialFromDeviceID(string deviceId)
        {
            string[] splitDeviceId = deviceId.Split('\\');
            string[] splitSerial;
            string serial;

            int arrayLen = splitDeviceId.Length - 1;
            splitSerial = splitDeviceId[arrayLen].Split('&');
            serial = splitSerial[0];

            return serial;
        }
        /// <summary>
        /// Returns the text between the first two double quotes, and throws if there are fewer than
        /// two.
        /// </summary>
        private string getValueInQuotes(string inValue)
        {
            string returnValue = "";
            int ind1 = 0;
            int ind2 = 0;
            ind1 = inValue.IndexOf(@"""");
            ind2 = inValue.IndexOf(@"""", ind1 + 1);
            returnValue = inValue.Substring(ind1 + 1, ind2 - ind1 - 1);
            return returnValue;
        }
    }
}
