/*
 * Holds one wireless network profile as a serializable object: a display name, interface, SSID,
 * password and encryption type, all set and read through plain properties.
 */
using System;

namespace MelmeZo.Network
{
    [Serializable]
    public class WlanConfig
    {
        public enum ENCRYPTION_TYPE { NONE = 0, WEP = 1, WPA = 2, WPA2 = 3 };

        /// <summary>
        /// Starts as an empty string, and the setter throws on null, so Name never returns null.
        /// </summary>
        private string mtName = "";
        private string mtInterface;
        private string mtSsid;
        private string mtPassword;
        /// <summary>
        /// Left unset, this reads as NONE because NONE has the value 0.
        /// </summary>
        private ENCRYPTION_TYPE mtEncryption;

        public WlanConfig()
        {
        }

#region Properties

        public string Name
        {
            get
            {
                return mtName;
            }
            set
            {
                // Every ampersand is removed, so "A&B" is stored as "AB"; a null value throws
                // here, unlike in the other setters.
                mtName = value.Replace("&", "");
            }
        }

        public string Interface
        {
            get { return mtInterface; }
            set { mtInterface = value; }
        }

        public string SSID
        {
            get { return mtSsid; }
            set { mtSsid = value; }
        }

        public string Password
        {
            get { return mtPassword; }
            set { mtPassword = value; }
        }

        public ENCRYPTION_TYPE Encryption
        {
            get { return mtEncryption; }
            set { mtEncryption = value; }
        }

#endregion

        public override string ToString()
        {
            // With SSID "Home" and WPA2 this gives "Home (WPA2)"; a null SSID is formatted as an
            // empty string.
            return string.Format("{0} ({1})", SSID, Encryption.ToString());
        }
    }
}
