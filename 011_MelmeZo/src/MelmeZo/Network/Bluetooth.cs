/*
 * Runs the hcitool and pactl command-line tools as child processes and parses their tab-separated
 * standard output to list Bluetooth adapters and nearby devices. It also routes audio from a
 * Bluetooth source to a sound card output through a loopback module. Each helper builds a Process
 * that is not yet started; the caller must Start it, wait for it to exit, then read
 * StandardOutput. The audio helpers spawn a fresh pactl for each lookup, so one connect or
 * disconnect runs several processes in sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MelmeZo.Network
{
    public class Bluetooth
    {
        public static void ActivateBlueTooth()
        {
        }

        public static List<BTDevice> createLocalDevices()
        {
            List<BTDevice> allLocalDevices = new List<BTDevice>();

            Process hciProcess = Bluetooth.GetHCIToolProcess("dev");
            hciProcess.Start();
            hciProcess.WaitForExit();
            string result = hciProcess.StandardOutput.ReadToEnd();

            // Lines without a tab, such as the header line, are skipped.
            foreach (string line in result.Split('\n'))
            {
                if (line.Contains("\t"))
                {
                    BTDevice localDevice = new BTDevice();
                    int indexOfTab = line.IndexOf('\t');
                    int indexNextTab = line.IndexOf('\t', indexOfTab + 1);
                    // For "\thci0\t<address>" the text between the two tabs, "hci0", is the name,
                    // and everything after the second tab is the address.
                    localDevice.name = line.Substring(indexOfTab + 1, indexNextTab - indexOfTab - 1);
                    localDevice.macAddress = line.Substring(indexNextTab + 1);
                    allLocalDevices.Add(localDevice);
                }
            }

            return allLocalDevices;
        }

        public static List<BTDevice> scan()
        {
            List<BTDevice> nearbyDevices = new List<BTDevice>();
            Process hciProcess = Bluetooth.GetHCIToolProcess("scan");
            hciProcess.Start();
            hciProcess.WaitForExit();
            string result = hciProcess.StandardOutput.ReadToEnd();

            foreach (string line in result.Split('\n'))
            {
                if (line.Contains("\t"))
                {
                    BTDevice nearbyDevice = new BTDevice();
                    int indexOfTab = line.IndexOf('\t');
                    int indexNextTab = line.IndexOf('\t', indexOfTab + 1);
                    // In scan output the address comes first and the name follows the second tab,
                    // the reverse of the dev listing.
                    nearbyDevice.macAddress = line.Substring(indexOfTab + 1,indexNextTab - 1);  
                    nearbyDevice.name = line.Substring(indexNextTab + 1);
                    nearbyDevices.Add(nearbyDevice);
                }
            }

            return nearbyDevices;
        }

        public static void connect(BTDevice localDevice, BTDevice remoteDevice)
        {
        }        

        public static void connectAudioStream()
        {
            // Source and sink are looked up now, each by its own pactl run. If either is missing,
            // an empty value is passed in the command.
            Process pactlProcess = Bluetooth.getPactlProcess(
                    string.Format("load-module module-loopback source={0} sink={1}", Bluetooth.getBTSource(), Bluetooth.getAudioSink()));
            pactlProcess.Start();
            pactlProcess.WaitForExit();
        }

        public static void disconnectAudioStream()
        {
            // The module number is found by listing modules, so only the loopback using the
            // current Bluetooth source is unloaded.
            string args = string.Format("unload-module {0}", getAudioLoopBackModuleNumber());
            Process pactlProcess = Bluetooth.getPactlProcess(args);
            pactlProcess.Start();
            pactlProcess.WaitForExit();
        }

        private static string getAudioLoopBackModuleNumber()
        {
            Process pactlProcess = Bluetooth.getPactlProcess("list short modules");
            pactlProcess.Start();
            pactlProcess.WaitForExit();
            string result = pactlProcess.StandardOutput.ReadToEnd();

            string loopBackModuleNumber = "";
            string source = Bluetooth.getBTSource();
            
            foreach (string line in result.Split('\n'))
            {
                if (line.Contains("loopback"))
                {
                    // A module must mention both "loopback" and the current Bluetooth source; the
                    // first such line wins. Its first tab field is the module index, and the
                    // result is empty if none match.
                    if (source.Length > 0 && line.Contains(source))
                    {
                        loopBackModuleNumber = line.Split('\t')[0];
                        break;
                    }
                }
            }

            return loopBackModuleNumber;

        }

        private static string getAudioSink()
        {
            Process pactlProcess = Bluetooth.getPactlProcess("list short sinks");
            pactlProcess.Start();
            pactlProcess.WaitForExit();
            string result = pactlProcess.StandardOutput.ReadToEnd();

            string sink = "";

            foreach (string line in result.Split('\n'))
            {
                if (line.Contains("alsa_output.pci"))
                {
                    // In the short listing, field 1 is the sink name; the first line with
                    // "alsa_output.pci" is used.
                    sink = line.Split('\t')[1];
                    break;
                }
            }

            return sink;
        }

        private static string getBTSource()
        {
            Process pactlProcess = Bluetooth.getPactlProcess("list short sources");
            pactlProcess.Start();
            pactlProcess.WaitForExit();
            string result = pactlProcess.StandardOutput.ReadToEnd();

            string source = "";

            foreach (string line in result.Split('\n'))
            {
                if (line.Contains("bluez_source"))
                {
                    // Takes the name of the first source whose line contains "bluez_source"; empty
                    // when no device is streaming.
                    source = line.Split('\t')[1];
                    break;
                }
            }

            return source;
        }

        private static Process getPactlProcess(string args)
        {
            Process p = new Process();
            p.StartInfo.FileName = @"/usr/bin/pactl";
            p.StartInfo.Arguments = args;
            // Output redirection requires UseShellExecute to be false.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            return p;
        }

        private static Process GetHCIToolProcess(string args)
        {
            Process p = new Process();
            p.StartInfo.FileName = @"/usr/bin/hcitool";
            p.StartInfo.Arguments = args;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            return p;
        }
    }
}
