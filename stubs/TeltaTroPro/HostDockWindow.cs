// Stands in for a window of the host program's dock manager (IDockWindow). It keeps the state a
// docked window has and sets LastErrorCode after each call as the host does.
using System.Linq;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTroPro
{
    public class HostDockWindow : IDockWindow
    {
        private const int InvalidWindow = 1721;
        private const int CreateWindowFailed = 1724;

        private readonly Application _application;
        private readonly int _hwnd;
        private string _title = "";
        private bool _pinned, _closed, _floating, _active;
        private DockPosition _dockPosition;
        private int _dockSizeCX, _dockSizeCY;
        private int _left, _top, _right, _bottom;

        public HostDockWindow(Application application, int id, int hwnd, int domainId)
        {
            _application = application;
            this.id = id;
            _hwnd = hwnd;
            DomainId = domainId;
        }

        public int id { get; private set; }

        public int DomainId { get; private set; }

        public int LastErrorCode { get; private set; }

        public string Title
        {
            get { Worked(); return _title; }
            set { if (Worked()) _title = value; }
        }

        public bool Pinned { get { Worked(); return _pinned; } }

        public bool Closed { get { Worked(); return _closed; } }

        public bool Floating { get { Worked(); return _floating; } }

        public bool Active { get { Worked(); return _active; } }

        public DockPosition DockPosition { get { Worked(); return _dockPosition; } }

        public int DockSizeCX { get { Worked(); return _dockSizeCX; } }

        public int DockSizeCY { get { Worked(); return _dockSizeCY; } }

        public void Pin()
        {
            if (Worked())
                _pinned = true;
        }

        public void Close()
        {
            if (Worked())
                _closed = true;
        }

        public void Activate()
        {
            if (!Worked())
                return;
            foreach (HostDockWindow window in _application.DockWindows)
                window._active = false;
            _active = true;
        }

        public void Dock(DockPosition dockPosition, int cx, int cy)
        {
            if (!Worked())
                return;
            _dockPosition = dockPosition;
            _dockSizeCX = cx;
            _dockSizeCY = cy;
            _floating = false;
        }

        public void Float(int left, int top, int right, int bottom)
        {
            if (!Worked())
                return;
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
            _floating = true;
        }

        public void FloatSize(out int left, out int top, out int right, out int bottom)
        {
            Worked();
            left = _left;
            top = _top;
            right = _right;
            bottom = _bottom;
        }

        /// <summary>
        /// Sets LastErrorCode for the call under way: invalid once the application dropped the
        /// window, create-window failed for a window without a handle, and 0 otherwise.
        /// </summary>
        private bool Worked()
        {
            LastErrorCode = !_application.DockWindows.Contains(this) ? InvalidWindow : _hwnd == 0 ? CreateWindowFailed : 0;
            return LastErrorCode == 0;
        }
    }
}
