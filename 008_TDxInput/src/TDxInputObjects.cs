/*
 * Declares the managed view of a set of COM objects: dual interfaces for key queries, for
 * connecting a device and loading preferences, and for returning a revision string, plus creatable
 * classes whose extern members the runtime forwards to the COM object. DeviceClass and
 * KeyboardClass also name the outgoing event interfaces they raise, which the event sinks
 * implement.
 */
namespace TDxInput
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Keys are passed as int. Labels and names come back as BSTR, which the marshaler converts to
    /// string.
    /// </summary>
    [ComImport, Guid("D6F968E7-2993-48D7-AF24-8B602D925B2C"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IKeyboard
    {
        [return: MarshalAs(UnmanagedType.BStr)][DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        string GetKeyLabel([In] int key);
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)][DispId(4)]
        string GetKeyName([In] int key);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsKeyDown([In] int key);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsKeyUp([In] int key);
    }

    /// <summary>
    /// The DispIds here (1, 2 and 7) match the members of DeviceClass, which repeat them.
    /// </summary>
    [ComImport, Guid("CB3BF65E-0816-482A-BB11-64AF1E837812"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ISimpleDevice
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        void Connect();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        void LoadPreferences([MarshalAs(UnmanagedType.BStr), In] string PreferencesName);
    }

    [ComImport, Guid("00612962-8FB6-47B2-BF98-4E8C0FF5F559"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITDxInfo
    {
        [return: MarshalAs(UnmanagedType.BStr)][MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        string RevisionNumber();
    }

    /// <summary>
    /// Creating this class creates the COM object registered under its GUID. The source-interface
    /// string is a list of interface names separated by nulls and ended by a double null.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("82C5AB54-C92C-4D52-AAC5-27E25E22604C"), ComSourceInterfaces("TDxInput._ISimpleDeviceEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class DeviceClass : ISimpleDevice, Device, _ISimpleDeviceEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void Connect();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        /// <summary>
        /// Sensor, at DispId 3, is available on this class but is not part of ISimpleDevice.
        /// </summary>
        [DispId(3)]
        public virtual extern Sensor Sensor { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadPreferences([MarshalAs(UnmanagedType.BStr), In] string PreferencesName);
    }

    /// <summary>
    /// Raises the key events through _IKeyboardEvents and, unlike the other two classes, is marked
    /// aggregatable.
    /// </summary>
    [Guid("25BBE090-583A-4903-A61B-D0EC629AC4EC"), ComSourceInterfaces("TDxInput._IKeyboardEvents\0\0"), ClassInterface(ClassInterfaceType.None), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FAggregatable)]
    public class KeyboardClass : IKeyboard, Keyboard, _IKeyboardEvents_Event
    {
        [return: MarshalAs(UnmanagedType.BStr)][DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetKeyLabel([In] int key);
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)][DispId(4)]
        public virtual extern string GetKeyName([In] int key);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool IsKeyDown([In] int key);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern bool IsKeyUp([In] int key);
    }

    /// <summary>
    /// Lists no source interface, so no events are declared for this class.
    /// </summary>
    [Guid("1A960ECE-0E57-4A68-B694-8373114F1FF4"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class TDxInfoClass : ITDxInfo, TDxInfo
    {
        [return: MarshalAs(UnmanagedType.BStr)][MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern string RevisionNumber();
    }
}
