// Stand-in for the 3D mouse's driver and device (a COM host that Linux does not have). It has
// the public names of the driver's interop library (008_TDxInput) that SpaceNavigator calls, and
// takes that library's place in out/SpaceNavigator/TDxInput.dll.
//
// The device follows a text file like a device stream: the file named by the environment
// variable TDXINPUT_MOTIONS, read from its start and then line by line as lines are appended.
// Each line is one motion of the cap: key=value pairs, separated by blanks, with the keys
// tx, ty, tz (translation), rx, ry, rz (rotation axis) and angle; a missing key is 0, numbers
// use a '.', and lines starting with '#' are skipped. Example, a forward tilt, then a push:
//   rx=1 angle=-30
//   ty=-100
// For each line SensorInput is raised on the thread that called Connect (the UI thread).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace TDxInput
{
	public delegate void _ISensorEvents_SensorInputEventHandler();

	public interface _ISensorEvents_Event
	{
		event _ISensorEvents_SensorInputEventHandler SensorInput;
	}

	public interface ISimpleDevice
	{
		void Connect();
		void Disconnect();
	}

	public interface Device : ISimpleDevice
	{
		Sensor Sensor { get; }
	}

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

	class Values : Vector3D, AngleAxis
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public double Angle { get; set; }
	}

	class SensorClass : Sensor
	{
		public Values mTranslation = new Values();
		public Values mRotation = new Values();
		public Vector3D Translation { get { return mTranslation; } }
		public AngleAxis Rotation { get { return mRotation; } }
		public event _ISensorEvents_SensorInputEventHandler SensorInput;

		/// <summary>
		/// Takes one motion line and raises SensorInput; a line that is no motion is skipped.
		/// </summary>
		public void Input(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			Values t = new Values(), r = new Values();
			foreach (string pair in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				double v;
				if (kv.Length != 2 || !double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return;
				switch (kv[0].ToLowerInvariant())
				{
					case "tx": t.X = v; break;
					case "ty": t.Y = v; break;
					case "tz": t.Z = v; break;
					case "rx": r.X = v; break;
					case "ry": r.Y = v; break;
					case "rz": r.Z = v; break;
					case "angle": r.Angle = v; break;
					default: return;
				}
			}
			mTranslation = t;
			mRotation = r;
			if (SensorInput != null) SensorInput();
		}
	}

	public class DeviceClass : Device
	{
		SensorClass mSensor = new SensorClass();
		Thread mReader;
		volatile bool mfConnected;

		public Sensor Sensor { get { return mSensor; } }

		public void Connect()
		{
			string file = System.Environment.GetEnvironmentVariable("TDXINPUT_MOTIONS");
			if (mfConnected || string.IsNullOrEmpty(file)) return;
			SynchronizationContext ui = SynchronizationContext.Current ?? new SynchronizationContext();
			mfConnected = true;
			mReader = new Thread(() => Follow(file, ui));
			mReader.IsBackground = true;
			mReader.Start();
		}

		public void Disconnect()
		{
			mfConnected = false;
			if (mReader != null) mReader.Join();
			mReader = null;
		}

		/// <summary>
		/// Reads the file as it grows, waiting for it to appear, and hands on each whole line.
		/// </summary>
		void Follow(string file, SynchronizationContext ui)
		{
			StringBuilder pending = new StringBuilder();
			char[] buffer = new char[4096];
			StreamReader reader = null;
			try
			{
				while (mfConnected)
				{
					if (reader == null && File.Exists(file))
						reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
					int n = reader == null ? 0 : reader.Read(buffer, 0, buffer.Length);
					if (n == 0) { Thread.Sleep(50); continue; }
					pending.Append(buffer, 0, n);
					string text = pending.ToString();
					int end = text.LastIndexOf('\n');
					if (end < 0) continue;
					pending.Remove(0, end + 1);
					foreach (string line in text.Substring(0, end).Split('\n'))
						ui.Post(s => { if (mfConnected) mSensor.Input(line); }, null);
				}
			}
			finally
			{
				if (reader != null) reader.Dispose();
			}
		}
	}
}
