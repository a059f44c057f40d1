/*
 * Runs a blocking loop, meant for a background thread, that once a second checks for an active
 * WLAN connection and, when there is none, clears the "WLAN" state and connects to a stored config
 * whose SSID matches a visible access point. Stop ends the loop from another thread.
 */
using MelmeZo.Network;
using System.Threading;
using System.Collections.Generic;

namespace MelmeZo.Network
{
    public class WlanBgWorker
    {
        /// <summary>
        /// Volatile, so that a write from Stop on another thread is seen by the loop in doConnect.
        /// </summary>
        volatile private bool mStop = false;

        wlan wlan = wlan.getInstance();

        public void doConnect()
        {
            Environment.Log("Start search thread");
            while (!mStop)
            {
                if (wlan.ActiveConnection() == null)
                {
                    Runtime.DeleteState(this, "WLAN");

                    List<string> aps = wlan.getInstance().AccessPoints();
                    List<WlanConfig> configs = wlan.getInstance().getWlanConfig();

                    WlanConfig target = null;

                    // Target is overwritten on every match, so the last matching access point and
                    // config pair wins.
                    foreach (string ap in aps)
                    {
                        foreach (WlanConfig config in configs)
                        {
                            if (config.SSID == ap)
                            {
                                target = config;
                            }
                        }
                    }

                    if (target != null)
                    {
                        wlan.Connect(target);
                    }

                }

                // Stop therefore takes effect only after this pause ends.
                Thread.Sleep(1000);
            }
            Environment.Log("Exit search thread");
        }

        public void Stop()
        {
            mStop = true;
        }
    }
}
