/*
 * Wraps one MPlayer at a time behind the Audio interface, and registers with AudioManager on
 * construction and unregisters on Dispose. Play and PlayList tear down any previous player, create
 * a fresh one at the stored volume and route its OnAudioChanged through _OnAudioChanged, so
 * listeners see this wrapper as the sender. OnAudioMessage maps transport, track and volume
 * messages onto the current player or onto the OnNextTrack and OnPrevTrack events. While no player
 * exists, the getters return zero, empty or default values.
 */
using System;
using System.Collections.Generic;
using MelmeZo.Interfaces;

namespace MelmeZo.Media {
    public class Audio : IDisposable, MelmeZo.Interfaces.Audio {

        public EventHandler OnAudioChanged;
        public EventHandler OnNextTrack;
        public EventHandler OnPrevTrack;
        /// <summary>
        /// Null until the first Play or PlayList; each later call replaces it with a new player
        /// instead of reusing it.
        /// </summary>
        MPlayer CurrentPlayer = null;
        /// <summary>
        /// Kept so the delegate added to a player can be removed from that same player before it is
        /// discarded.
        /// </summary>
        EventHandler CurrentEventHandler = null;

        /// <summary>
        /// Volume given to every newly created player; it stays 100 until the Volume setter changes
        /// it.
        /// </summary>
        int miVolume = 100;
        bool mIsPausedFromAudioManager = false;

        public Audio() {
            AudioManager.Add(this);
        }

        void _OnAudioChanged(object sender, EventArgs e) {
            if (OnAudioChanged != null) OnAudioChanged(this, e);
        }

        /// <summary>
        /// Unregisters from AudioManager first, then stops and disposes the current player and
        /// forces a garbage collection.
        /// </summary>
        public void Dispose() {
            AudioManager.Remove(this);
            if (CurrentPlayer != null) {
                CurrentPlayer.Stop();
                CurrentPlayer.Dispose();
                GC.Collect();
            }
        }


        public void OnAudioMessage(Message.MSG msg) {
            switch (msg.Msg) {
                case Message.MESSAGES.AUDIO_PAUSE:
                    // For a pause sent by AUDIOMANAGER, records whether this instance was playing
                    // beforehand; a pause from any other sender leaves the flag as it was.
                    if (msg.Sender.ToString() == "AUDIOMANAGER") mIsPausedFromAudioManager = !IsPaused;
                    Pause();
                    break;

                case Message.MESSAGES.AUDIO_STOP:
                    Stop();
                    break;

                case Message.MESSAGES.AUDIO_CONTINUE:
                    // Continue requests from other senders always resume, but ones from
                    // AUDIOMANAGER resume only when the flag shows the manager did the pausing.
                    if (msg.Sender.ToString() != "AUDIOMANAGER" || mIsPausedFromAudioManager) Continue();
                    break;

                case Message.MESSAGES.AUDIO_FAST_BACK:
                    if (CurrentPlayer != null) CurrentPlayer.Spool(MediaPlayer.SPOOL.REWIND);
                    break;

                case Message.MESSAGES.AUDIO_FAST_FORWARD:
                    if (CurrentPlayer != null) CurrentPlayer.Spool(MediaPlayer.SPOOL.FORWARD);
                    break;

                case Message.MESSAGES.AUDIO_FAST_STOP:
                    if (CurrentPlayer != null) CurrentPlayer.Spool(MediaPlayer.SPOOL.STOP);
                    break;

                case Message.MESSAGES.AUDIO_NEXT_TRACK:
                    if (OnNextTrack != null) OnNextTrack(this, new EventArgs());
                    break;

                case Message.MESSAGES.AUDIO_PREV_TRACK:
                    if (OnPrevTrack != null) OnPrevTrack(this, new EventArgs());
                    break;

                case Message.MESSAGES.AUDIO_VOL_UP:
                    // Changes only the current player's volume, in steps of 2; miVolume keeps its
                    // value, so the next Play or PlayList starts again at the stored volume.
                    if (CurrentPlayer != null) CurrentPlayer.Volume += 2;
                    break;

                case Message.MESSAGES.AUDIO_VOL_DOWN:
                    if (CurrentPlayer != null) CurrentPlayer.Volume -= 2;
                    break;
            }
        }



        public static string[] AudioExtensions {
            get { return MediaPlayer.mtAudioExt; }
        }


        /// <summary>
        /// Plays a file on a separate MPlayer that this class keeps no reference to; only the given
        /// callback is subscribed to it.
        /// </summary>
        public static void Play(string file, EventHandler CBAudioChanged) {
            MPlayer mp = new MPlayer();
            mp.OnAudioChanged += CBAudioChanged;
            mp.Play(file);
        }


        public void PlayList(string playlist) {

            // Unsubscribing before Stop keeps the outgoing player's events from reaching this
            // instance's listeners.
            if (CurrentPlayer != null) {
                CurrentPlayer.OnAudioChanged -= CurrentEventHandler;
                CurrentPlayer.Stop();
                CurrentPlayer.Dispose();
            }

            CurrentPlayer = new MPlayer();
            CurrentPlayer.Volume = miVolume;
            CurrentEventHandler = new EventHandler(_OnAudioChanged);
            CurrentPlayer.OnAudioChanged += CurrentEventHandler;
            CurrentPlayer.PlayList(playlist);
        }


        public void Play(string file) {
            // A default DateTime (DateTime.MinValue) is passed as the start time.
            this.Play(file, new DateTime());
        }
        public void Play(string file, DateTime StartTime) {
            if (CurrentPlayer != null) {
                CurrentPlayer.OnAudioChanged -= CurrentEventHandler;
                CurrentPlayer.Stop();
                CurrentPlayer.Dispose();
            }

            CurrentPlayer = new MPlayer();
            CurrentPlayer.Volume = miVolume;
            CurrentEventHandler = new EventHandler(_OnAudioChanged);
            CurrentPlayer.OnAudioChanged += CurrentEventHandler;
            CurrentPlayer.Play(file, StartTime);
        }

        /// <summary>
        /// Rewinds and plays the currently playing audio.
        /// </summary>
        public void Restart() {
            if (CurrentPlayer != null) CurrentPlayer.Restart();
        }
        public void Pause() {
            if (CurrentPlayer != null && !CurrentPlayer.IsPaused) CurrentPlayer.Pause();
        }
        public void Continue() {
            // Resumes by calling the player's Pause again, and only while the player reports
            // IsPaused; Pause above calls it only while the player is not paused.
            if (CurrentPlayer != null && CurrentPlayer.IsPaused) CurrentPlayer.Pause();
        }
        public void Stop() {
            if (CurrentPlayer != null) CurrentPlayer.Stop();
        }

        public bool IsPaused {
            get { return CurrentPlayer != null && CurrentPlayer.IsPaused; }
        }
        public bool IsAlive {
            get { return CurrentPlayer != null && CurrentPlayer.IsAlive; }
        }
        public bool IsActivePlayer {
            get { return AudioManager.IsActivePlayer(this); }
        }
        public int Volume {
            get { return miVolume; }
            set {
                miVolume = value;
                if (CurrentPlayer != null) CurrentPlayer.Volume = value;
            }
        }

        public DateTime Time {
            // With no player, this getter and the two below return a default DateTime.
            get { if (CurrentPlayer != null) return CurrentPlayer.Time; else return new DateTime(); }
        }
        public DateTime BalanceTime {
            get { if (CurrentPlayer != null) return CurrentPlayer.BalanceTime; else return new DateTime(); }
        }
        public DateTime TimeLength {
            get { if (CurrentPlayer != null) return CurrentPlayer.TimeLength; else return new DateTime(); }
        }

        public int Bitrate {
            get { return (CurrentPlayer == null) ? 0 : CurrentPlayer.Bitrate; }
        }

        public Queue<string> StreamInfo {
            get { return (CurrentPlayer == null) ? new Queue<string>() : CurrentPlayer.StreamInfo; }
        }

        public string StreamName {
            get { return (CurrentPlayer == null) ? "" : CurrentPlayer.StreamName; }
        }
        public bool MasterPlayer {
            get { return AudioManager.MasterPlayer == this; }
            // Assigning true makes this instance the master, while assigning false writes null
            // whichever instance was master.
            set { AudioManager.MasterPlayer = value ? this : null; }
        }
    }
}
