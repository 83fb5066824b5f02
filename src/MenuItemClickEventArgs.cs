using System;


namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Handles TeltaTroApplication.MenuItemClick.
    /// </summary>
    public delegate void MenuItemClickEventHandler(object sender, MenuItemClickEventArgs e);

    /// <summary>
    /// A class representing the arguments to the MenuItemClickEventHandler.
    /// </summary>
    public class MenuItemClickEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructs a MenuItemClickEventArgs
        /// </summary>
        /// <param name="id">The clicked menu item's Id</param>
        public MenuItemClickEventArgs(uint id)
        {
            // Set only here. The private setter keeps the value fixed for every handler of the
            // event.
            Id = id;
        }

        /// <summary>
        /// Gets the Id of the menu item that is about to be clicked
        /// </summary>
        public uint Id { get; private set; }
    }
}
