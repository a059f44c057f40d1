/*
 * Connects COM connection-point events to .NET delegates for three event sources: a device-change
 * event with an int argument, a sensor-input event with no arguments, and key-down and key-up
 * events that carry a key code. Each source has a dispatch interface that the COM object calls, a
 * sink helper that forwards each call to the one delegate it holds, and an event provider that
 * owns the connection point. Adding a handler finds the connection point on first use, advises a
 * new sink with it and keeps that sink in a list. Removing a handler unadvises the first matching
 * sink, and after the last sink goes it releases the connection point, so the next add starts
 * over. Add and remove both lock on the provider instance.
 */
namespace TDxInput
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Outgoing dispatch interface that the COM source calls on each advised sink; calls are routed
    /// by DispId, so DispId 1 is what reaches DeviceChange.
    /// </summary>
    [ComImport, Guid("8FE3A216-E235-49A6-9136-F9D81FDADEF5"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISimpleDeviceEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void DeviceChange([In] int reserved);
    }

    [ComVisible(false)]
    public delegate void _ISimpleDeviceEvents_DeviceChangeEventHandler([In] int reserved);

    /// <summary>
    /// Object passed to Advise. One helper is created for each added handler, so a delegate added
    /// twice gets two helpers and runs twice per event.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ISimpleDeviceEvents_SinkHelper : _ISimpleDeviceEvents
    {
        /// <summary>
        /// Set by add_DeviceChange only after Advise returns.
        /// </summary>
        public _ISimpleDeviceEvents_DeviceChangeEventHandler m_DeviceChangeDelegate;
        /// <summary>
        /// Cookie returned by Advise; Unadvise needs it to detach exactly this sink.
        /// </summary>
        public int m_dwCookie;
        public void DeviceChange(int reserved)
        {
            // A call can arrive after Advise but before the delegate is assigned; this check drops
            // such a call instead of throwing.
            if (this.m_DeviceChangeDelegate != null)
            {
                this.m_DeviceChangeDelegate(reserved);
            }
        }

        internal _ISimpleDeviceEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_DeviceChangeDelegate = null;
        }
    }

    internal sealed partial class _ISimpleDeviceEvents_EventProvider : _ISimpleDeviceEvents_Event, IDisposable
    {
        /// <summary>
        /// Set by the constructor and read only by Init to look up the connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sinks that are currently advised, in the order they were added. It is null before the
        /// first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no connection is held: add calls Init when it sees null, and remove resets it
        /// to null after releasing the last sink.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Runs only from add, under the lock, when no connection point is held. If
        /// FindConnectionPoint throws, m_ConnectionPoint is never assigned, so a later add tries
        /// the lookup again.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP;
            // Guid(byte[]) reads the first three fields in little-endian order, so these bytes are
            // not in the order of the GUID's text form.
            Guid guid = new Guid(new byte[] { 0x16, 0xa2, 0xe3, 0x8f, 0x35, 0xe2, 0xa6, 0x49, 0x91, 0x36, 0xf9, 0xd8, 0x1f, 0xda, 0xde, 0xf5 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Advises a new sink even for a delegate that was already added, so each registration has
        /// to be removed separately. If Advise throws, the helper is never stored, but a connection
        /// point set up by Init stays held.
        /// </summary>
        public void add_DeviceChange(_ISimpleDeviceEvents_DeviceChangeEventHandler value)
        {
            // Locking on the provider keeps the connection point and the sink list consistent when
            // add and remove run at the same time.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISimpleDeviceEvents_SinkHelper helper = new _ISimpleDeviceEvents_SinkHelper();
                int pdwCookie = 0;
                // The cookie goes on the helper because remove only receives the delegate and must
                // find the cookie from it.
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_DeviceChangeDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Detaches the first sink whose delegate equals value, that is, the same method on the
        /// same target. Example: with sinks for A, B and A, removing A detaches only the one at
        /// index 0 and leaves B, A. A delegate that was never added, or a remove before any add,
        /// does nothing.
        /// </summary>
        public void remove_DeviceChange(_ISimpleDeviceEvents_DeviceChangeEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is read once before the loop; the loop stops at the first removal, so
                    // the old count is never used to index the shorter list.
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _ISimpleDeviceEvents_SinkHelper helper = (_ISimpleDeviceEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_DeviceChangeDelegate != null) && helper.m_DeviceChangeDelegate.Equals(value))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // count is the size before RemoveAt, so count <= 1 means the list
                                // is now empty. Example: with one sink, count is 1, the list drops
                                // to 0, and the connection point is released and both fields are
                                // reset so the next add calls Init again.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object does not implement
        /// IConnectionPointContainer. No connection point is requested until the first add.
        /// </summary>
        public _ISimpleDeviceEvents_EventProvider(object pCPCAsObj)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) pCPCAsObj;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Same shape as the device-change source, but the event takes no arguments; DispId 1 routes to
    /// SensorInput.
    /// </summary>
    [ComImport, Guid("E6929A4A-6F41-46C6-9252-A8CC53472CB1"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISensorEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void SensorInput();
    }

    [ComVisible(false)]
    public delegate void _ISensorEvents_SensorInputEventHandler();

    /// <summary>
    /// Forwards SensorInput to the one delegate set by add_SensorInput, or drops the call while
    /// that delegate is still null.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ISensorEvents_SinkHelper : _ISensorEvents
    {
        public _ISensorEvents_SensorInputEventHandler m_SensorInputDelegate;
        public int m_dwCookie;
        public void SensorInput()
        {
            if (this.m_SensorInputDelegate != null)
            {
                this.m_SensorInputDelegate();
            }
        }

        internal _ISensorEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_SensorInputDelegate = null;
        }
    }

    internal sealed partial class _ISensorEvents_EventProvider : _ISensorEvents_Event, IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sensor sinks in the order they were added; the null and empty rules match the
        /// device-change provider.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up this source's own connection point, chosen by the GUID below. This provider
        /// holds a connection separate from the device-change provider.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP;
            Guid guid = new Guid(new byte[] { 0x4a, 0x9a, 0x92, 230, 0x41, 0x6f, 0xc6, 70, 0x92, 0x52, 0xa8, 0xcc, 0x53, 0x47, 0x2c, 0xb1 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call adds one more sink, and each one is advised before it is stored in the list.
        /// </summary>
        public void add_SensorInput(_ISensorEvents_SensorInputEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISensorEvents_SinkHelper helper = new _ISensorEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_SensorInputDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes only the first equal delegate and releases the connection point when the list
        /// had one entry before the removal.
        /// </summary>
        public void remove_SensorInput(_ISensorEvents_SensorInputEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _ISensorEvents_SinkHelper helper = (_ISensorEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_SensorInputDelegate != null) && helper.m_SensorInputDelegate.Equals(value))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast requires the object to implement IConnectionPointContainer; the connection is
        /// made lazily on the first add.
        /// </summary>
        public _ISensorEvents_EventProvider(object pCPCAsObj)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) pCPCAsObj;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A single interface carries both key events: DispId 1 routes to KeyDown and DispId 2 to
    /// KeyUp.
    /// </summary>
    [ComImport, Guid("6B6BB0A8-4491-40CF-B1A9-C15A801FE151"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IKeyboardEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void KeyDown([In] int keyCode);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void KeyUp([In] int keyCode);
    }

    [ComVisible(false)]
    public delegate void _IKeyboardEvents_KeyDownEventHandler([In] int keyCode);

    [ComVisible(false)]
    public delegate void _IKeyboardEvents_KeyUpEventHandler([In] int keyCode);

    /// <summary>
    /// One helper class serves both events. A helper made by add_KeyDown has only m_KeyDownDelegate
    /// set, so KeyUp calls on it are dropped, and the reverse holds for helpers made by add_KeyUp.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _IKeyboardEvents_SinkHelper : _IKeyboardEvents
    {
        public _IKeyboardEvents_KeyDownEventHandler m_KeyDownDelegate;
        public _IKeyboardEvents_KeyUpEventHandler m_KeyUpDelegate;
        public int m_dwCookie;
        public void KeyDown(int keyCode)
        {
            if (this.m_KeyDownDelegate != null)
            {
                this.m_KeyDownDelegate(keyCode);
            }
        }

        public void KeyUp(int keyCode)
        {
            if (this.m_KeyUpDelegate != null)
            {
                this.m_KeyUpDelegate(keyCode);
            }
        }

        internal _IKeyboardEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_KeyDownDelegate = null;
            this.m_KeyUpDelegate = null;
        }
    }

    internal sealed partial class _IKeyboardEvents_EventProvider : _IKeyboardEvents_Event, IDisposable
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// A single list holds both KeyDown and KeyUp sinks, and both share one connection point.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP;
            Guid guid = new Guid(new byte[] { 0xa8, 0xb0, 0x6b, 0x6b, 0x91, 0x44, 0xcf, 0x40, 0xb1, 0xa9, 0xc1, 90, 0x80, 0x1f, 0xe1, 0x51 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// The first add of either key event calls Init; every later add reuses the same connection
        /// point.
        /// </summary>
        public void add_KeyDown(_IKeyboardEvents_KeyDownEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IKeyboardEvents_SinkHelper helper = new _IKeyboardEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_KeyDownDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Searches the shared list only for KeyDown delegates. The release check uses the combined
        /// count of both kinds, so the connection is dropped only when the removed sink was the
        /// last one of either kind. Example: with one KeyDown sink and one KeyUp sink, count is 2,
        /// so removing the KeyDown sink keeps the connection open.
        /// </summary>
        public void remove_KeyDown(_IKeyboardEvents_KeyDownEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _IKeyboardEvents_SinkHelper helper = (_IKeyboardEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            // KeyUp helpers have a null KeyDown delegate, so this check skips
                            // them.
                            if ((helper.m_KeyDownDelegate != null) && helper.m_KeyDownDelegate.Equals(value))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Mirrors add_KeyDown but sets only m_KeyUpDelegate on the new helper.
        /// </summary>
        public void add_KeyUp(_IKeyboardEvents_KeyUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IKeyboardEvents_SinkHelper helper = new _IKeyboardEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_KeyUpDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same search as remove_KeyDown, but it matches only KeyUp delegates against the shared
        /// list and count.
        /// </summary>
        public void remove_KeyUp(_IKeyboardEvents_KeyUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            _IKeyboardEvents_SinkHelper helper = (_IKeyboardEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                            if ((helper.m_KeyUpDelegate != null) && helper.m_KeyUpDelegate.Equals(value))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The same object serves both key events; the first add of either one asks it for the
        /// connection point.
        /// </summary>
        public _IKeyboardEvents_EventProvider(object pCPCAsObj)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) pCPCAsObj;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
