/*
 * Contract for an audio player that handles messages and reports its playback state and volume.
 */
namespace MelmeZo.Interfaces
{
    public interface Audio
    {
        void OnAudioMessage(Message.MSG msg);

        bool IsActivePlayer { get; }

        bool IsPaused { get; }

        bool IsAlive { get; }

        int Volume { get; set; }
    }
}
