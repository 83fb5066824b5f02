using System;


namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Handles TeltaTroApplication.StatusBarTextChanged.
    /// </summary>
    public delegate void StatusBarTextChangedEventHandler(object sender, StatusBarTextChangedEventArgs e);

    /// <summary>
    /// Handles TeltaTroApplication.WindowContentsChanged.
    /// </summary>
    public delegate void WindowContentsChangedEventHandler(object sender, WindowContentsChangedEventArgs e);

    /// <summary>
    /// A class representing the arguments to the StatusBarTextChangedEventHandler
    /// </summary>
    public class StatusBarTextChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructs a StatusBarTextChangedEventArgs
        /// </summary>
        /// <param name="text">The new text that will appear in the status bar</param>
        public StatusBarTextChangedEventArgs(string text)
        {
            // Stored unchanged from the host callback. There is no null or empty check, so
            // handlers must accept either.
            Text = text;
        }

        /// <summary>
        /// Gets the text that will appear in the status bar
        /// </summary>
        public string Text { get; private set; }
    }

    /// <summary>
    /// A class representing the arguments to the WindowContentsChangedEventHandler
    /// </summary>
    public class WindowContentsChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructs a WindowContentsChangedEventArgs
        /// </summary>
        /// <param name="id">The Id of the Map that will be changed</param>
        public WindowContentsChangedEventArgs(uint id)
        {
            // The id is taken as the host reports it and is not validated here.
            Id = id;
        }

        /// <summary>
        /// Gets the Id of the window that is triggering this event
        /// </summary>
        public uint Id { get; private set; }
    }
}
