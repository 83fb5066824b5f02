/*
 * Event plumbing for TeltaTroApplication. Each of the three events keeps its handlers in a private
 * delegate field. After every add or remove, the set of wanted callback kinds is rebuilt from
 * those fields and sent to the proxy. The first subscription creates one TeltaTroCallBack, wraps
 * it as an IDispatch pointer and registers it. Later changes only update the event flags, and once
 * no handlers remain, the registration is undone and the pointer released.
 */
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{   
    public partial class TeltaTroApplication
    {
        /// <summary>
        /// A null field means no subscribers for that event; GetCallbackEvents relies on this, and
        /// Dispose sets all three fields to null.
        /// </summary>
        private WindowContentsChangedEventHandler _windowContentsChangedEventStore;
        private StatusBarTextChangedEventHandler _statusBarTextChangedEventStore;
        private MenuItemClickEventHandler _menuItemClickEventStore;

        /// <summary>
        /// Called when the contents of a window have changed.
        /// </summary>
        public event WindowContentsChangedEventHandler WindowContentsChanged
        {
            add
            {
                _windowContentsChangedEventStore += value;
                // The proxy is told about the change only after the delegate is combined, so the
                // recomputed flags include the new handler.
                OnEventSubscribe();
            }
            remove
            {
                _windowContentsChangedEventStore -= value;
                OnEventUnsubscribe();
            }
        }

        /// <summary>
        /// Called when the status bar text has changed.
        /// </summary>
        public event StatusBarTextChangedEventHandler StatusBarTextChanged
        {
            add
            {
                _statusBarTextChangedEventStore += value;
                OnEventSubscribe();
            }
            remove
            {
                _statusBarTextChangedEventStore -= value;
                OnEventUnsubscribe();
            }
        }

        /// <summary>
        /// Called when a menu item is clicked.
        /// </summary>
        public event MenuItemClickEventHandler MenuItemClick
        {
            add
            {
                _menuItemClickEventStore += value;
                OnEventSubscribe();
            }
            remove
            {
                _menuItemClickEventStore -= value;
                OnEventUnsubscribe();
            }
        }

        internal void OnMenuItemClick(uint id)
        {
            // The null check avoids invoking an empty delegate, which would throw.
            if (_menuItemClickEventStore != null)
                _menuItemClickEventStore(this, new MenuItemClickEventArgs(id));
        }

        internal void OnStatusBarTextChanged(string text)
        {
            if (_statusBarTextChangedEventStore != null)
                _statusBarTextChangedEventStore(this, new StatusBarTextChangedEventArgs(text));
        }

        internal void OnWindowContentsChanged(uint id)
        {
            if (_windowContentsChangedEventStore != null)
                _windowContentsChangedEventStore(this, new WindowContentsChangedEventArgs(id));
        }

        /// <summary>
        /// The callback object and its IDispatch pointer are created and registered only while
        /// _teltatroCallback is null. SetCallbackEvents receives the whole current set each time,
        /// not just the newly added event.
        /// </summary>
        private void OnEventSubscribe()
        {
            if (_teltatroCallback == null)
            {
                // Create object that implements ITeltaTroCallback...
                _teltatroCallback = new TeltaTroCallBack
                {
                    TeltaTroApplication = this
                };

                // ...and the IDISP that represents it for marshalling.
                _teltatroCallbackIDisp = Marshal.GetIDispatchForObjectInContext(_teltatroCallback);
                _teltatro.RegisterCallback(_teltatroCallbackIDisp);
            }

            _teltatro.SetCallbackEvents(_teltatroCallbackIDisp, (int)GetCallbackEvents());          
        }

        private void OnEventUnsubscribe()
        {
            CallbackEvents required = GetCallbackEvents();
            // When the last handler goes, unregistering comes before Marshal.Release, so the
            // pointer is still valid for that call. Clearing both fields lets a later subscription
            // register afresh.
            if (required == CallbackEvents.None)
            {          
               _teltatro.UnregisterCallback(_teltatroCallbackIDisp);
                Marshal.Release(_teltatroCallbackIDisp);
                _teltatroCallbackIDisp = System.IntPtr.Zero;
                _teltatroCallback = null;
            }
            else
            {
                _teltatro.SetCallbackEvents(_teltatroCallbackIDisp, (int) required);
            }
        }

        private CallbackEvents GetCallbackEvents()
        {
            // For example, with only MenuItemClick and StatusBarTextChanged handled, the result is
            // MenuItem | SetStatusText.
            CallbackEvents events = CallbackEvents.None;
            if (_menuItemClickEventStore != null)
                events |= CallbackEvents.MenuItem;
            if (_windowContentsChangedEventStore != null)
                events |= CallbackEvents.WindowChanged;
            if (_statusBarTextChangedEventStore != null)
                events |= CallbackEvents.SetStatusText;

            return events;
        }
    }
}
