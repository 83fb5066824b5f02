namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The side of the main window a DockWindow docks to.
    /// </summary>
    public enum DockPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// A window in the host's dock manager. After each call LastErrorCode holds the host's error
    /// code, 0 when the call worked.
    /// </summary>
    public interface IDockWindow
    {
        int id { get; }

        string Title { get; set; }

        bool Pinned { get; }

        void Pin();

        void Close();

        bool Closed { get; }

        bool Floating { get; }

        void Activate();

        bool Active { get; }

        void Dock(DockPosition dockPosition, int cx, int cy);

        void Float(int left, int top, int right, int bottom);

        DockPosition DockPosition { get; }

        int DockSizeCX { get; }

        int DockSizeCY { get; }

        void FloatSize(out int left, out int top, out int right, out int bottom);

        int LastErrorCode { get; }
    }
}
