namespace TDxInput
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Event interfaces of the coclasses. Subscribing through an object of the driver creates the
    /// matching event provider, which advises a sink on the object's connection point.
    /// </summary>
    [ComEventInterface(typeof(_ISimpleDeviceEvents), typeof(_ISimpleDeviceEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISimpleDeviceEvents_Event
    {
    }

    [ComEventInterface(typeof(_ISensorEvents), typeof(_ISensorEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISensorEvents_Event
    {
        event _ISensorEvents_SensorInputEventHandler SensorInput;
    }

    [ComEventInterface(typeof(_IKeyboardEvents), typeof(_IKeyboardEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IKeyboardEvents_Event
    {
    }

    internal sealed partial class _ISensorEvents_EventProvider
    {
        event _ISensorEvents_SensorInputEventHandler _ISensorEvents_Event.SensorInput
        {
            add { this.add_SensorInput(value); }
            remove { this.remove_SensorInput(value); }
        }
    }

    /// <summary>
    /// Coclass interfaces: they carry the IID of the default interface, so new Device() creates a
    /// DeviceClass.
    /// </summary>
    [ComImport, Guid("CB3BF65E-0816-482A-BB11-64AF1E837812"), CoClass(typeof(DeviceClass))]
    public interface Device : ISimpleDevice, _ISimpleDeviceEvents_Event
    {
        [DispId(3)]
        Sensor Sensor { [DispId(3)] get; }
    }

    [ComImport, Guid("D6F968E7-2993-48D7-AF24-8B602D925B2C"), CoClass(typeof(KeyboardClass))]
    public interface Keyboard : IKeyboard, _IKeyboardEvents_Event
    {
    }

    [ComImport, Guid("00612962-8FB6-47B2-BF98-4E8C0FF5F559"), CoClass(typeof(TDxInfoClass))]
    public interface TDxInfo : ITDxInfo
    {
    }

    /// <summary>
    /// The device's motion sensor. Translation is the cap's shift along X, Y and Z; Rotation is
    /// its turn, an axis (X, Y, Z) and the Angle about it.
    /// </summary>
    public interface Sensor : _ISensorEvents_Event
    {
        Vector3D Translation { get; }
        AngleAxis Rotation { get; }
    }

    public interface Vector3D
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface AngleAxis
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
        double Angle { get; }
    }
}
