/*
 * Contract for an object that handles a message and returns a boolean result.
 */
namespace MelmeZo.Interfaces
{
    public interface Control
    {
        bool OnMessage(Message.MSG msg);
    }
}
