using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The events the host raises on a registered callback object, one flag each.
    /// </summary>
    [Flags]
    public enum CallbackEvents
    {
        None = 0,
        MenuItem = 1,
        WindowChanged = 2,
        SetStatusText = 4
    }

    /// <summary>
    /// What the host calls, through IDispatch, for each subscribed CallbackEvents flag.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITeltaTroCallback
    {
        void MenuItem(uint id);

        void WindowChanged(uint windowId);

        void SetStatusText(string text);
    }

    /// <summary>
    /// Hands the host's callbacks to the events of its TeltaTroApplication.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class TeltaTroCallBack : ITeltaTroCallback
    {
        internal TeltaTroApplication TeltaTroApplication { get; set; }

        public void MenuItem(uint id)
        {
            TeltaTroApplication.OnMenuItemClick(id);
        }

        public void WindowChanged(uint windowId)
        {
            TeltaTroApplication.OnWindowContentsChanged(windowId);
        }

        public void SetStatusText(string text)
        {
            TeltaTroApplication.OnStatusBarTextChanged(text);
        }
    }
}
