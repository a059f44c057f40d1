// Stand-in for the car and its GPS receiver (devices). An AutoStart, NoMainRegion add-in that
// follows a text file like a device stream, reading each line as it is appended, and posts
// MSG_GPS and MSG_CAR_INFO from the values it reads. It answers WM_GET_CAR_INFO with the current
// values and applies the Request messages of CarInfo (a reset, heating or condition on/off).
//
// The file is named by the environment variable MELMEZO_VEHICLE or else by the setting FILE.
// Each line holds Key=Value pairs separated by ';'; keys are case-insensitive, numbers use a
// '.', and lines starting with '#' are skipped. Example:
//   Latitude=48.1372;Longitude=11.5756;City=München;Street=Marienplatz;Altitude=519 m;UTCtime=12:00:05
//   Speed=50;MotorSpeed=2100;Odometer=12345;Range=420;Distance=12.5;Limit=0;AverageSpeed=48.5
//   Arrival=14:30;Heating=on;Condition=off;Temperature.Outside=12.5;Consumption.1=7.4
// Latitude and Longitude are signed degrees (south and west below 0); LatitudeString and
// LongitudeString are passed on as written. A line with GPS keys posts MSG_GPS, a line with car
// keys posts MSG_CAR_INFO, each with all values known so far.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MelmeZo;
using MelmeZo.Config;
using MelmeZo.Forms;
using MelmeZo.Interfaces;
using static MelmeZo.Message;

namespace Vehicle
{
	public class Vehicle : Component, AutoStart, NoMainRegion
	{
		MSG_CAR_INFO mCar = new MSG_CAR_INFO();
		MSG_GPS mGPS = new MSG_GPS();
		System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();
		string mtFile = null;
		long mPosition = 0;

		public Vehicle()
		{
			StringConfigElement file = new StringConfigElement();
			file.Key = "FILE";
			file.Name = "File";
			file.Editor = Editor.TYP.FILE;
			this.Config.Add(file);
			mTimer.Interval = 100;
			mTimer.Tick += delegate { ReadLines(); };
		}

		string FileName
		{
			get
			{
				string file = System.Environment.GetEnvironmentVariable("MELMEZO_VEHICLE");
				return string.IsNullOrEmpty(file) ? ((StringConfigElement)Config["FILE"]).Value : file;
			}
		}

		public override void OnLoaded(EventArgs e)
		{
			base.OnLoaded(e);
			mTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) mTimer.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reads the whole lines appended since the last call; a line still being written is read
		/// once it ends. Another file, or a file that got shorter, is read from its start.
		/// </summary>
		void ReadLines()
		{
			string file = FileName;
			if (file != mtFile)
			{
				mtFile = file;
				mPosition = 0;
			}
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			byte[] data;
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				if (fs.Length < mPosition) mPosition = 0;
				fs.Position = mPosition;
				data = new byte[fs.Length - mPosition];
				Array.Resize(ref data, fs.Read(data, 0, data.Length));
			}
			int end = Array.LastIndexOf(data, (byte)'\n');
			if (end < 0) return;
			mPosition += end + 1;
			foreach (string line in Encoding.UTF8.GetString(data, 0, end).Split('\n'))
				if (!line.TrimStart().StartsWith("#")) Apply(line.Trim());
		}

		void Apply(string line)
		{
			bool gps = false, car = false;
			foreach (string pair in line.Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq < 0) continue;
				string name = pair.Substring(0, eq).Trim();
				string key = name.ToLowerInvariant();
				string value = pair.Substring(eq + 1).Trim();
				try
				{
					if (SetGPS(key, value)) gps = true;
					else if (SetCar(key, name, value)) car = true;
					else MelmeZo.Environment.Log("Vehicle: unknown key " + name);
				}
				catch (FormatException)
				{
					MelmeZo.Environment.Log("Vehicle: bad value " + pair);
				}
			}
			if (gps) PostMessage(GPS());
			if (car) PostMessage(CarInfo());
		}

		public override bool OnMessage(MSG msg)
		{
			if (msg.Msg == MESSAGES.WM_GET_CAR_INFO)
			{
				// The answer goes to the asking component alone.
				MSG answer = CarInfo();
				answer.Receiver = msg.Sender;
				PostMessage(answer);
				answer = GPS();
				answer.Receiver = msg.Sender;
				PostMessage(answer);
			}
			else if (msg is MSG_CAR_INFO && msg.State == MSG.STATE.Request)
			{
				MSG_CAR_INFO request = (MSG_CAR_INFO)msg;
				if (request.Distance != null) mCar.Distance = request.Distance;
				if (request.AverageSpeed != null) mCar.AverageSpeed = request.AverageSpeed;
				if (request.Heating != null) mCar.Heating = request.Heating;
				if (request.Condition != null) mCar.Condition = request.Condition;
				if (request.Consumption != null)
					foreach (KeyValuePair<string, float> kvp in request.Consumption)
						Set(ref mCar.Consumption, kvp.Key, kvp.Value);
				PostMessage(CarInfo());
			}
			return base.OnMessage(msg);
		}

		/// <summary>
		/// New messages with the current values: a posted message is delivered later, when the
		/// values may have changed again.
		/// </summary>
		MSG_GPS GPS()
		{
			MSG_GPS m = new MSG_GPS();
			m.State = MSG.STATE.set;
			m.Latitude = mGPS.Latitude;
			m.Longitude = mGPS.Longitude;
			m.LatitudeNorth = mGPS.LatitudeNorth;
			m.LongitudeEast = mGPS.LongitudeEast;
			m.LatitudeString = mGPS.LatitudeString;
			m.LongitudeString = mGPS.LongitudeString;
			m.City = mGPS.City;
			m.Street = mGPS.Street;
			m.Altitude = mGPS.Altitude;
			m.UTCtime = mGPS.UTCtime;
			return m;
		}

		MSG_CAR_INFO CarInfo()
		{
			MSG_CAR_INFO m = new MSG_CAR_INFO();
			m.State = MSG.STATE.set;
			m.Speed = mCar.Speed;
			m.MotorSpeed = mCar.MotorSpeed;
			m.Odometer = mCar.Odometer;
			m.Range = mCar.Range;
			m.Distance = mCar.Distance;
			m.Limit = mCar.Limit;
			m.AverageSpeed = mCar.AverageSpeed;
			m.Arrival = mCar.Arrival;
			m.Heating = mCar.Heating;
			m.Condition = mCar.Condition;
			if (mCar.Temperature != null) m.Temperature = new Dictionary<string, float>(mCar.Temperature);
			if (mCar.Consumption != null) m.Consumption = new Dictionary<string, float>(mCar.Consumption);
			return m;
		}

		bool SetGPS(string key, string value)
		{
			switch (key)
			{
				case "latitude":
					mGPS.Latitude = double.Parse(value, CultureInfo.InvariantCulture);
					mGPS.LatitudeNorth = mGPS.Latitude >= 0;
					return true;
				case "longitude":
					mGPS.Longitude = double.Parse(value, CultureInfo.InvariantCulture);
					mGPS.LongitudeEast = mGPS.Longitude >= 0;
					return true;
				case "latitudestring": mGPS.LatitudeString = value; return true;
				case "longitudestring": mGPS.LongitudeString = value; return true;
				case "city": mGPS.City = value; return true;
				case "street": mGPS.Street = value; return true;
				case "altitude": mGPS.Altitude = value; return true;
				case "utctime": mGPS.UTCtime = value; return true;
			}
			return false;
		}

		/// <summary>
		/// Temperature.X and Consumption.X set the entry X, spelled as in the file.
		/// </summary>
		bool SetCar(string key, string name, string value)
		{
			if (key.StartsWith("temperature."))
				return Set(ref mCar.Temperature, name.Substring(12), Number(value));
			if (key.StartsWith("consumption."))
				return Set(ref mCar.Consumption, name.Substring(12), Number(value));
			switch (key)
			{
				case "speed": mCar.Speed = Number(value); return true;
				case "motorspeed": mCar.MotorSpeed = Number(value); return true;
				case "odometer": mCar.Odometer = Number(value); return true;
				case "range": mCar.Range = Number(value); return true;
				case "distance": mCar.Distance = Number(value); return true;
				case "limit": mCar.Limit = Number(value); return true;
				case "averagespeed": mCar.AverageSpeed = Number(value); return true;
				case "arrival": mCar.Arrival = TimeSpan.Parse(value, CultureInfo.InvariantCulture); return true;
				case "heating": mCar.Heating = OnOff(value); return true;
				case "condition": mCar.Condition = OnOff(value); return true;
			}
			return false;
		}

		static bool Set(ref Dictionary<string, float> values, string name, float value)
		{
			if (values == null) values = new Dictionary<string, float>();
			values[name] = value;
			return true;
		}

		static float Number(string value)
		{
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		static bool OnOff(string value)
		{
			switch (value.ToLowerInvariant())
			{
				case "on": case "true": case "1": return true;
				case "off": case "false": case "0": return false;
			}
			throw new FormatException();
		}
	}
}
