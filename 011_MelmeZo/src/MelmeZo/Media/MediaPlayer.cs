/*
 * An abstract media-player base that declares the operations a concrete player supplies: file,
 * video, DVD, DVB and capture-device playback, transport control, volume, and time and bitrate
 * queries. It also holds shared state, namely the display bounds, a stream name and a queue of
 * stream info strings. A helper raises OnAudioChanged on the UI thread.
 */
using System;
using System.Collections.Generic;

namespace MelmeZo.Media
{
    public abstract class MediaPlayer : IDisposable
    {
        public System.Drawing.Rectangle Bounds
        {
            get
            {
                return mBounds;
            }
            set
            {
                mBounds = value;
            }
        }

        private System.Drawing.Rectangle mBounds = new System.Drawing.Rectangle();

        /// <summary>
        /// Direction or halt passed to Spool.
        /// </summary>
        public enum SPOOL
        {
            FORWARD,
            REWIND,
            STOP
        }

        public string StreamName = "";
        public Queue<string> StreamInfo = new Queue<string>();
        private static string DEFAULT_COUNTRY = "DE";
        public delegate void ScanFinished();
        public EventHandler OnAudioChanged;

        public abstract void Restart();
        public abstract void Play(string file);
        public abstract void Play(string file, DateTime StartTime);

        public abstract void PlayVideo(string file);
        public abstract void PlayVideo(string path, DateTime StartTime);

        public abstract void PlayDVD(string path);
        public abstract void PlayDVD(string path, DateTime StartTime);

        public abstract void PlayDVB(string arg);
        public abstract void ScanDVB(ScanFinished finished, string country);
        /// <summary>
        /// Scanning without a country passes DEFAULT_COUNTRY, so ScanDVB(f) is the same call as
        /// ScanDVB(f, "DE").
        /// </summary>
        public void ScanDVB(ScanFinished finished)
        {
            ScanDVB(finished, DEFAULT_COUNTRY);
        }
        public abstract List<string> DVBChannels();

        public abstract void PlayDevice(string device);
        public abstract void PlayDevice(string device, int fps);
        public abstract void PlayDevice(string device, string norm);
        public abstract void PlayDevice(string device, string norm, int fps);
        public abstract void PlayDevice(string device, string norm, int fps, int input);
        public abstract void PlayList(string playlist);

        public abstract bool IsAlive { get; }
        public abstract bool IsPaused { get; }
        public abstract void Pause();
        public abstract void Stop();
        public abstract void Spool(SPOOL s);
        public abstract int Volume { get; set; }
        public abstract DateTime Time { get; }
        public abstract DateTime BalanceTime { get; }
        public abstract DateTime TimeLength { get; }
        public abstract int Bitrate { get; }

        public abstract bool DVBAvailable();
        public abstract bool DVBDiversityAvailable();
        public abstract bool isScanning();
        public abstract void Dispose();

        /// <summary>
        /// Posts OnAudioChanged to the UI thread of Runtime.Form with BeginInvoke, so it can be
        /// called from another thread and returns without waiting for the handlers. Nothing is
        /// raised when the form is missing, being disposed or already disposed, or when no handler
        /// is attached.
        /// </summary>
        protected void InvokeAudioChanged()
        {
            if (Runtime.Form != null && !Runtime.Form.Disposing && !Runtime.Form.IsDisposed && OnAudioChanged != null)
                Runtime.Form.BeginInvoke(OnAudioChanged, this, new EventArgs());
        }
        
        protected MediaPlayer()
        {
        }

        /// <summary>
        /// Lower-case extensions with their leading dot; a name must be in that form to match an
        /// entry.
        /// </summary>
        internal static string[] mtVideoExt = { ".avi", ".mpg", ".mpeg", ".mp4", ".asf", ".wmv", ".divx", ".mkv", ".flv", ".f4v"};
        internal static string[] mtAudioExt = { ".wav", ".wma", ".mp3", ".midi", ".aiff", ".au", ".m4a", ".cda", ".3gpp"};
        
    }
}
