namespace MelmeZo.Interfaces
{
    /// <summary>
    /// A component that is created at start, without being opened.
    /// </summary>
    public interface AutoStart
    {
    }

    /// <summary>
    /// A component that never fills the main region.
    /// </summary>
    public interface NoMainRegion
    {
    }

    /// <summary>
    /// A component that can fill a skin's corner region.
    /// </summary>
    public interface SpecialRegion
    {
    }

    /// <summary>
    /// A component that fills the whole window.
    /// </summary>
    public interface FullScreen
    {
    }
}
