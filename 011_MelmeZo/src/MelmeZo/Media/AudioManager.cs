/*
 * Keeps a static stack of audio players where index 0 is the active one. Adding a player pauses
 * the current front and moves the new one to the front, and removing a player resumes whichever
 * one is left in front. A master player, while set, lowers the front player's volume. Volume
 * messages change a shared factor, and every other message goes to the front player.
 */
using System;
using System.Collections.Generic;
using static MelmeZo.Message;

namespace MelmeZo.Media
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AudioManager
    {
        private static List<Interfaces.Audio> PlayerQueue = new List<MelmeZo.Interfaces.Audio>();

        /// <summary>
        /// Sends stop to every queued player, not just the front one; the players stay in the
        /// queue.
        /// </summary>
        internal void StopAll() { foreach (Interfaces.Audio a in PlayerQueue) a.OnAudioMessage(new MSG(this, MESSAGES.AUDIO_STOP)); }
#region Adjust master volume
        static float mfVolumeFactor = 1.0f;

        /// <summary>
        /// Assigns each player's Volume to itself so that every setter runs again after
        /// VolumeFactor changes.
        /// </summary>
        private static void RefreshVolume()
        {
            foreach (Interfaces.Audio a in PlayerQueue) a.Volume = a.Volume;
        }

        internal static float VolumeFactor { get { return mfVolumeFactor; } }
#endregion


#region The player queue
        /// <summary>
        /// Null when the queue is empty.
        /// </summary>
        private static Interfaces.Audio CurrentPlayer { get { if (PlayerQueue.Count > 0) return PlayerQueue[0]; else return null; } }


        static Interfaces.Audio mMasterPlayer = null;
        static int miLastVolume;
        static Interfaces.Audio mLastVolumePlayer = null;
        public static MelmeZo.Interfaces.Audio MasterPlayer {
            get { return mMasterPlayer; }
            set 
            {
                // Only the null-to-set and set-to-null changes do anything; assigning a new player
                // while one is already set is ignored.
                if (mMasterPlayer == null)
                {
                    mMasterPlayer = value;
                    if (CurrentPlayer != null)
                    {
                        mLastVolumePlayer = CurrentPlayer;
                        miLastVolume = CurrentPlayer.Volume;
                        // Integer quarter of the volume, e.g. 83 becomes 20; the old value is
                        // saved for restoring later.
                        CurrentPlayer.Volume=CurrentPlayer.Volume / 4;
                    }
                }
                else if (value == null)
                {
                    mMasterPlayer = null;
                    // Restores the saved volume to the player that was lowered, even if it is no
                    // longer in front.
                    if (mLastVolumePlayer != null) mLastVolumePlayer.Volume = miLastVolume;
                    mLastVolumePlayer = null;
                    
                }
                
            }
        }

        public static bool IsPaused
        {
            get { return CurrentPlayer != null && CurrentPlayer.IsPaused; }
        }


        public static void Add(Interfaces.Audio a)
        {
            // Re-adding the front player does nothing, so it is not paused.
            if (PlayerQueue.Count > 0 && PlayerQueue[0] == a) return;

            if (PlayerQueue.Count > 0) { PlayerQueue[0].OnAudioMessage(new MSG("AUDIOMANAGER", MESSAGES.AUDIO_PAUSE)); }
            // A player that is already queued further back is moved to the front instead of
            // appearing twice.
            if (PlayerQueue.Contains(a)) { PlayerQueue.Remove(a); }
            PlayerQueue.Insert(0, a);
        }


        public static void Remove(Interfaces.Audio a)
        {
            if (PlayerQueue.Contains(a)) { PlayerQueue.Remove(a); }
            // Only a paused front player is resumed.
            if (PlayerQueue.Count > 0 && PlayerQueue[0].IsPaused)
            {
                PlayerQueue[0].OnAudioMessage(new MSG("AUDIOMANAGER", MESSAGES.AUDIO_CONTINUE));
            }
        }



        public static bool IsActivePlayer(Interfaces.Audio a)
        {
            if (PlayerQueue.Count > 0) 
                return PlayerQueue[0] == a;
            else return false;
        }


        public static void OnMessage(MSG msg)
        {
            switch (msg.Msg)
            {
                case MESSAGES.AUDIO_VOL_UP:
                    // The bound is checked before the 0.05 step is applied.
                    if (mfVolumeFactor < 1.0f) { mfVolumeFactor += 0.05f; RefreshVolume(); }
                    break;
                case MESSAGES.AUDIO_VOL_DOWN:
                    if (mfVolumeFactor > 0.0f) { mfVolumeFactor -= 0.05f; RefreshVolume(); }
                    break;
                default:
                    // Messages are dropped when no player is queued.
                    if(PlayerQueue.Count>0)PlayerQueue[0].OnAudioMessage(msg);
                    break;
            }
        }


        public static bool Contains(Interfaces.Audio a)
        {
            return PlayerQueue.Contains(a);
        }
#endregion
    }
}
