using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MelmeZo.Network
{
    /// <summary>
    /// The stored WLAN configurations and the connection to one of them through the system's
    /// WLAN tool (NetworkManager's nmcli), run with sudo.
    /// </summary>
    public class WLanEx
    {
        /// <summary>
        /// Kept with Runtime.SerializeObject as network/wlan.xml in the user's folder.
        /// </summary>
        private const string SubFolder = "network";
        private const string FileName = "wlan.xml";

        public WLanEx()
        {
        }

        /// <summary>
        /// The stored configurations. The program writes none itself: the file is what the user
        /// puts there. When there is no file yet, an empty one is written for the user to fill.
        /// </summary>
        public static List<WlanConfig> GetWLanConfig
        {
            get
            {
                object configs = new List<WlanConfig>();
                if (!Runtime.DeSerializeObject(ref configs, SubFolder, FileName))
                {
                    configs = new List<WlanConfig>();
                    if (!System.IO.File.Exists(Runtime.GetPersonalFile(SubFolder, FileName)))
                        Runtime.SerializeObject(ref configs, SubFolder, FileName);
                }
                return (List<WlanConfig>)configs;
            }
        }

        /// <summary>
        /// Hands the configuration to nmcli through sudo: its SSID, its key unless it has no
        /// encryption, and its interface if it names one. Returns without waiting.
        /// </summary>
        public static void Connect2ESSID(WlanConfig config)
        {
            string args = "nmcli device wifi connect " + Quote(config.SSID);
            if (config.Encryption != WlanConfig.ENCRYPTION_TYPE.NONE && !String.IsNullOrEmpty(config.Password))
                args += " password " + Quote(config.Password);
            if (!String.IsNullOrEmpty(config.Interface))
                args += " ifname " + Quote(config.Interface);

            Environment.Log("WLAN: connect to " + config.SSID);
            try
            {
                Process.Start(new ProcessStartInfo("sudo", args) { UseShellExecute = false }).Dispose();
            }
            catch (Exception e)
            {
                Environment.Log("WLAN: sudo failed: " + e.Message);
            }
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\"", "\\\"") + "\"";
        }
    }
}
