/*
 * Runs an external media player as a child process in slave mode and steers it through text
 * commands on its standard input. Each Play overload builds a command line and hands it to _Play.
 * _Play stops and kills any running process, starts a new one with redirected input and output,
 * and creates an idle one-shot timer. The first output line arms that timer; each tick writes
 * query commands, and the answers coming back through p_OutputDataReceived update the position,
 * length, remaining time and bitrate fields. A separate static scan process collects DVB channel
 * lines into a channels file while a background thread animates a status icon until the scan
 * exits. On Unix, the first play also patches the player's input and config files in the home
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using MelmeZo.Forms;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using System.Text;
using MelmeZo.Properties;

namespace MelmeZo.Media
{
	public class MPlayer : MediaPlayer
	{


		#region Private Member Variables

		/// <summary>
		/// Symbolic commands that SendKey turns into one text line each on the player's standard
		/// input.
		/// </summary>
		private enum MPLAYER_KEYS { PAUSE, STOP, CONTINUE, GET_TIME_LENGTH, GET_TIME_POS, GET_PERCENT_POS, GET_AUDIO_BITRATE, RESTART, SWITCH_MASTER_VOLUME };
		/// <summary>
		/// One-shot timer: _Play creates it unarmed, the first output line arms it, and each tick
		/// re-arms it for 200 ms at its end, so the next tick is scheduled only after the previous
		/// one finished.
		/// </summary>
		private System.Threading.Timer mTimer;
		/// <summary>
		/// Guards mTimer between a tick re-arming it and DisposeTimer disposing and clearing it on
		/// another thread.
		/// </summary>
		private object mTimerLock = new object();
		private int miTimePercent;

		/// <summary>
		/// Win32 call that writes the short form of a path into the buffer; ConvertFileName uses it
		/// only on non-Unix platforms.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
		[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);
		/// <summary>
		/// The current player process; _Play and Dispose set it to null before dropping a process,
		/// so p_Exited can ignore late events from older processes by comparing the sender.
		/// </summary>
		private Process mProcess = null;
		private string mtFile = "";
		/// <summary>
		/// The channels file lives in a .mplayer folder under the user's personal folder;
		/// DVBChannels reads it and SearchDone overwrites it.
		/// </summary>
		private static string HOME = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		private static string MPLAYER_FOLDER = System.IO.Path.Combine(HOME, ".mplayer");
		private static string TARGET_FILE = System.IO.Path.Combine(MPLAYER_FOLDER, "channels.conf");
		/// <summary>
		/// Static so that the static searchOutputHandler can append to mSearchOutput; isScanning
		/// checks this one process across all instances.
		/// </summary>
		private static Process mSearchProcess = null;
		private static StringBuilder mSearchOutput = null;
		private int miVolume = 100;
		private int miBitrate = 0;
		/// <summary>
		/// Zero ticks means no time known; before a play mTime holds the start position passed as
		/// -ss, afterwards the current position parsed from the player.
		/// </summary>
		private DateTime mTime = new DateTime();
		private DateTime mBalanceTime = new DateTime();
		private DateTime mTimeLength = new DateTime();
		/// <summary>
		/// Toggled locally by Pause rather than read back from the process; _Play resets it for
		/// each new process.
		/// </summary>
		private bool mbPause = false;
		/// <summary>
		/// Set for the length of a tick so a tick that starts while another runs returns at once.
		/// </summary>
		private bool mbInTimer = false;
		private bool mbProcessInit = false;
		/// <summary>
		/// Static, so UpdateMPlayer patches the player's files at most once per application run,
		/// whatever the number of instances.
		/// </summary>
		private static bool mfInitMPlayer = false;
		/// <summary>
		/// Seek step in seconds for each tick; the sign gives the direction and zero means no
		/// spooling.
		/// </summary>
		private float mfSpool = 0;
		private VideoControl mVideoControl = null;
		private Thread mIconThread = null;
		/// <summary>
		/// Cleared by ScanDVB and set by SearchProcess_Exited; it ends the loop in SearchIcon.
		/// </summary>
		private bool mfSearchFinished = true;
		private ScanFinished scanFinished = null;
		/// <summary>
		/// Set while _Play runs, so a nested or concurrent call returns false instead of starting a
		/// second process.
		/// </summary>
		private bool mfStartPlaying = false;

		/// <summary>
		/// Hidden transparent control whose window handle is passed to the player with -wid, so
		/// video is drawn inside it.
		/// </summary>
		private class VideoControl : Control
		{ 
			public VideoControl()
			{
				this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
				this.BackColor = Color.Transparent;
				this.Visible = false;
			}
		}
		#endregion

		#region Creation and Disposal

		/// <summary>
		/// The control is added to Runtime.Form only when that form exists; its clicks are
		/// forwarded as messages.
		/// </summary>
		public MPlayer()
		{
			mVideoControl = new VideoControl();
			mVideoControl.MouseClick += new MouseEventHandler(mVideoControl_MouseClick);
			if (Runtime.Form != null)
				Runtime.Form.Controls.Add(mVideoControl);

		}

		private void mVideoControl_MouseClick(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Left: Message.PostMessage(this, Message.MESSAGES.USER_CLICK); break;
				case MouseButtons.Right: Message.PostMessage(this, Message.MESSAGES.USER_RIGHT_CLICK); break;
			}
		}

		/// <summary>
		/// Falls back to the form's bounds while the base rectangle has zero width or height;
		/// ShowVideoControl sizes the video area from it.
		/// </summary>
		public new System.Drawing.Rectangle Bounds
		{
			get
			{
				if (base.Bounds.Width == 0 || base.Bounds.Height == 0)
					return Runtime.Form.Bounds;
				return base.Bounds;
			}
			set
			{
				base.Bounds = value;
			}
		}

		/// <summary>
		/// Returning from these checks leaves mbInTimer set and the timer unarmed, so polling
		/// stops; DisposeTimer, called from _Play and p_Exited, clears the flag. If reading
		/// HasExited throws, the tick ends the same way.
		/// </summary>
		private void mTimer_Tick(object state)
		{
			if (mbInTimer)
				return;

			mbInTimer = true;
			try
			{
				if (mProcess == null || mProcess.HasExited)
					return;
			}
			catch
			{
				return;
			}
			// Queries are only written while not paused; their answers arrive later through
			// p_OutputDataReceived on the output thread.
			if (!mbPause)
			{
				SendKey(MPLAYER_KEYS.GET_TIME_POS);
				SendKey(MPLAYER_KEYS.GET_PERCENT_POS);
				SendKey(MPLAYER_KEYS.GET_AUDIO_BITRATE);
			}
			if (mfSpool != 0)
				Spool();		

			// p_Exited may dispose and clear the timer on another thread meanwhile.
			lock (mTimerLock)
				if (mTimer != null)
					mTimer.Change(200, Timeout.Infinite);
			mbInTimer = false;
		}

		#endregion

		#region Play Overloads

		/// <summary>
		/// On Unix the path is returned as given; elsewhere it is replaced by what GetShortPathName
		/// writes into a 255-character buffer.
		/// </summary>
		private string ConvertFileName(string file)
		{
			if (System.Environment.OSVersion.Platform == PlatformID.Unix)
				return file;
			StringBuilder temp = new StringBuilder(255);
			//The first parameter is the path to be converted (IN).
			//The second parameter is the shortname returned(OUT).
			//The third parameter is the length of the buffer.
			GetShortPathName(file, temp, 255);
			return temp.ToString();
		}
		public override void Play(string file)
		{
			Play(file, new DateTime());
		}
		/// <summary>
		/// The file name is quoted so spaces stay in one argument; StartTime becomes the -ss offset
		/// in _Play when it is not zero.
		/// </summary>
		public override void Play(string file, DateTime StartTime)
		{
			mtFile = ConvertFileName(file);
			mTime = StartTime;
			this._Play("\"" + mtFile + "\"");
		}
		public override void PlayVideo(string file)
		{
			PlayVideo(file, new DateTime());
		}
		public override void PlayVideo(string file, DateTime StartTime)
		{
			mtFile = ConvertFileName(file);
			mTime = StartTime;

			// The -wid argument also makes _Play show the video control before it starts the
			// process.
			string param = string.Format("\"{0}\" -wid {1}", this.mtFile, this.mVideoControl.Handle);
			this._Play(param);
		}
		public override void PlayDVD(string path)
		{
			PlayDVD(path, new DateTime());
		}
		public override void PlayDVD(string path, DateTime StartTime)
		{
			mtFile = ConvertFileName(path);
			mTime = StartTime;
			// The device argument uses the path as passed, not the converted mtFile, and always
			// asks for title 1.
			string param = string.Format( "dvd://1 -dvd-device \"{0}\" -wid {1}", path, mVideoControl.Handle);
			_Play(param);
		}
		/// <summary>
		/// With a live process, loadfile switches the channel inside it, keeping the process and
		/// its timer; otherwise a new process is started with the channel in single quotes.
		/// </summary>
		public override void PlayDVB(string arg)
		{
			mTime = new DateTime();
			if (mProcess != null && !mProcess.HasExited)
			{
				string param = "loadfile 'dvb://" + arg + "'";
				mProcess.StandardInput.WriteLine(param);
			}
			else
			{
				string param = string.Format("'dvb://{0}' -wid {1}", arg, mVideoControl.Handle);
				_Play(param);
			}
		}
		public override bool isScanning()
		{
			return mSearchProcess != null && !mSearchProcess.HasExited;
		}
		/// <summary>
		/// A call made while a scan still runs is ignored, and its callback is not stored. The
		/// output is read line by line into mSearchOutput. On exit, SearchProcess_Exited stops the
		/// icon thread and queues SearchDone on the form's thread.
		/// </summary>
		public override void ScanDVB(ScanFinished finished, string country)
		{
			if (!isScanning())
			{
				scanFinished = finished;
				mSearchProcess = new Process();
				mSearchProcess.StartInfo.FileName = "/usr/bin/w_scan";

				string param = "-c" + country + " -X";

				if (DVBDiversityAvailable()) { 
					param += " -a1";
				}

				mSearchProcess.StartInfo.Arguments = param;
				mSearchProcess.StartInfo.UseShellExecute = false;
				mSearchProcess.StartInfo.RedirectStandardOutput = true;
				mSearchProcess.StartInfo.CreateNoWindow = true;
				mSearchProcess.EnableRaisingEvents = true;
				mSearchOutput = new StringBuilder("");
				mSearchProcess.OutputDataReceived += new DataReceivedEventHandler(searchOutputHandler);
				mSearchProcess.Exited += new EventHandler(SearchProcess_Exited);
				mSearchProcess.Start();
				mSearchProcess.BeginOutputReadLine();
				mfSearchFinished = false;
				mIconThread = new System.Threading.Thread(SearchIcon);
				mIconThread.Start();
			}
		}
		public override bool DVBAvailable()
		{
			return Directory.Exists("/dev/dvb");
		}
		/// <summary>
		/// Counts adapter folders under /dev/dvb; the folder must exist, because GetDirectories
		/// throws when it does not.
		/// </summary>
		public override bool DVBDiversityAvailable()
		{
			return Directory.GetDirectories("/dev/dvb").Length > 1;
		}
		/// <summary>
		/// Runs on its own thread until mfSearchFinished is set, then removes the status entry;
		/// both bitmaps are disposed after that.
		/// </summary>
		private void SearchIcon()
		{
			Environment.Log("Start Thread: Search Icon");
			using (Bitmap ai = global::MelmeZo.Properties.Resources.dvbsearcha)
			{
				using (Bitmap bi = global::MelmeZo.Properties.Resources.dvbsearchb)
				{
					Bitmap[] icons = new Bitmap[2];
					icons[0] = bi;
					icons[1] = ai;
					int id = 0;
					while (!mfSearchFinished)
					{
						// icons[id = 1 - id] flips id between 0 and 1 on each pass, so the status icon
						// alternates every 500 ms until the scan process exits.
						Runtime.SetState(this, "DVBTSearch", true, icons[id = 1 - id]);
						System.Threading.Thread.Sleep(500);
					}
					Runtime.DeleteState(this, "DVBTSearch");
				}
			}
			Environment.Log("Stop Thread: Search Icon");
		}
		/// <summary>
		/// Runs on the form's thread through BeginInvoke. If the scan produced no output and the
		/// old file has channels, the user is asked: Yes keeps the old list and No writes the empty
		/// output. Without old channels, the empty output is written straight away. The callback
		/// runs in every case.
		/// </summary>
		private void SearchDone()
		{
			Boolean save = true;
			if (mSearchOutput.Length == 0 && DVBChannels().Count > 0)
			{
				save = (MelmeZo.Forms.MessageBox.Show("No Channels found. Would you like to keep the old Channel List?", MessageBoxButtons.YesNo) == DialogResult.No);
			}
			if (save)
			{
				DirectoryInfo di = new DirectoryInfo(MPLAYER_FOLDER);
				if (!di.Exists) di.Create();
				// StreamWriter replaces any existing file content.
				TextWriter tw = new StreamWriter(TARGET_FILE);
				tw.Write(mSearchOutput);
				tw.Close();
			}
			if (scanFinished != null) scanFinished();
		}
		private void SearchProcess_Exited(Object sender, EventArgs e)
		{
			mfSearchFinished = true;
			Runtime.Form.BeginInvoke(new MethodInvoker(SearchDone));
		}

		/// <summary>
		/// Each line's text before its first colon is taken as a channel name; for example
		/// "ABC:522000000:..." gives "ABC", and an empty line gives an empty entry. Returns an
		/// empty list when the file is missing.
		/// </summary>
		public override List<string> DVBChannels()
		{
			//default channel file
			FileInfo fi = new FileInfo(TARGET_FILE);
			List<string> channels = new List<string>();
			if (fi.Exists)
			{
				TextReader tr = new StreamReader(TARGET_FILE);
				string sLine = tr.ReadLine();

				while (sLine != null)
				{
					channels.Add(sLine.Split(':')[0]);
					sLine = tr.ReadLine();
				}
			}
			return channels;
		}
		/// <summary>
		/// Removes only the first parenthesized span from each line. For "Chan (X):123", p1 is 5
		/// and p2 is 7, so three characters go and "Chan :123" remains. When ')' comes before '(',
		/// the line is kept as it is.
		/// </summary>
		private static void searchOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
		{
			if (!String.IsNullOrEmpty(outLine.Data))
			{
				string l = outLine.Data;
				int p1 = l.IndexOf('(');
				int p2 = l.IndexOf(')');
				if (p1 >= 0 && p2 > p1)
					l = l.Remove(p1, p2 - p1 + 1);
				mSearchOutput.Append(l + System.Environment.NewLine);
			}
		}
		public override void PlayDevice(string device, string norm, int fps, int input)
		{
			mTime = new DateTime();

			string param = "";
			if (System.Environment.OSVersion.Platform == PlatformID.Unix)
				param = "-vo xv -tv driver=v4l2:device=" + device;
			else
				param = "-vo direct3d -tv driver=dshow:device=" + device;

			if (norm.Length > 0)
				param += ":norm=" + norm;
			if (input >= 0)
				param += ":input=" + input;
			param =  string.Format("{0} tv:// -wid {1}", param, mVideoControl.Handle);
			if (fps > 0)
				param += " -fps " + fps;

			_Play(param);
		}
		/// <summary>
		/// The shorter overloads default to no norm, no fps and input 1.
		/// </summary>
		public override void PlayDevice(string device)
		{
			PlayDevice(device, "", 0, 1);
		}
		public override void PlayDevice(string device, int fps)
		{
			PlayDevice(device, "", fps, 1);
		}

		public override void PlayDevice(string device, string norm)
		{
			PlayDevice(device, norm, 0, 1);
		}

		public override void PlayDevice(string device, string norm, int fps)
		{
			PlayDevice(device, norm, fps, 1);
		}

		public override void PlayList(string playlist)
		{
			mTime = new DateTime();

			_Play("-playlist \"" + playlist + "\"");
		}
		#endregion

		#region Commands

		/// <summary>
		/// The flag flips even when no process runs; IsPaused still reports false then, because it
		/// also requires IsAlive.
		/// </summary>
		public override void Pause()
		{
			mbPause = !mbPause;
			SendKey(MPLAYER_KEYS.PAUSE);
		}

		/// <summary>
		/// The value is clamped to 0..100, stored, then scaled by AudioManager.VolumeFactor before
		/// sending; for example 80 with a factor of 0.5 sends "volume 40 1". p_OutputDataReceived
		/// assigns Volume to itself to push the stored value into each new process.
		/// </summary>
		public override int Volume
		{
			get { return miVolume; }
			set
			{
				if (value < 0) value = 0;
				if (value > 100) value = 100;
				miVolume = value;
				try
				{
					if (mProcess != null && !mProcess.HasExited)
						mProcess.StandardInput.WriteLine("volume " + (int)(miVolume * AudioManager.VolumeFactor) + " 1");
				}
				catch { }
			}
		}

		public override void Restart()
		{
			SendKey(MPLAYER_KEYS.RESTART);
		}

		public override bool IsAlive
		{
			get { return mProcess != null && !mProcess.HasExited; }
		}
		public override bool IsPaused
		{
			get { return IsAlive && mbPause; }
		}
		/// <summary>
		/// Only sets the starting step; each timer tick then seeks by mfSpool and grows it by 10
		/// percent, so forward spooling seeks +4, +4.4, +4.84 seconds and so on every 200 ms until
		/// STOP sets it to zero.
		/// </summary>
		public override void Spool(SPOOL s)
		{
			switch (s)
			{
				case SPOOL.FORWARD: mfSpool = +4; break;
				case SPOOL.REWIND: mfSpool = -4; break;
				case SPOOL.STOP: mfSpool = 0; break;
			}
		}

		public override void Stop()
		{
			SendKey(MPLAYER_KEYS.STOP);
		}

		public override DateTime Time
		{
			get { return mTime; }
		}

		public override DateTime TimeLength
		{
			get { return mTimeLength; }
		}
		public override DateTime BalanceTime
		{
			get { return mBalanceTime; }
		}
		public override int Bitrate
		{
			get { return miBitrate; }
		}

		#endregion

		#region Private Methods

		
		private void Spool()
		{
			try
			{
				if (mfSpool != 0 && mProcess != null && !mProcess.HasExited)
				{
					mProcess.StandardInput.WriteLine("seek " + mfSpool + " 0");
					mfSpool *= 1.1f;
				}
			}
			catch { }
		}		
						
		/// <summary>
		/// Does nothing when no process is alive; write errors are swallowed, for instance when the
		/// process ends between the check and the write.
		/// </summary>
		private void SendKey(MPLAYER_KEYS key)
		{
			try
			{
				if (mProcess != null && !mProcess.HasExited)
				{
					switch (key)
					{
						case MPLAYER_KEYS.PAUSE: mProcess.StandardInput.WriteLine("pause"); break;
						case MPLAYER_KEYS.STOP: mProcess.StandardInput.WriteLine("quit 0"); break;
						case MPLAYER_KEYS.RESTART: mProcess.StandardInput.WriteLine("seek 0 2"); break;
						case MPLAYER_KEYS.CONTINUE: mProcess.StandardInput.WriteLine("speed_set 1"); break;
						case MPLAYER_KEYS.GET_TIME_LENGTH: mProcess.StandardInput.WriteLine("get_time_length"); break;
						case MPLAYER_KEYS.GET_TIME_POS: mProcess.StandardInput.WriteLine("get_time_pos"); break;
						case MPLAYER_KEYS.GET_PERCENT_POS: mProcess.StandardInput.WriteLine("get_percent_pos"); break;
						case MPLAYER_KEYS.GET_AUDIO_BITRATE: mProcess.StandardInput.WriteLine("get_audio_bitrate"); break;
						case MPLAYER_KEYS.SWITCH_MASTER_VOLUME: mProcess.StandardInput.WriteLine("use_master"); break;
					}
				}
			}
			catch { }
		}


		private bool _Play(string param)
		{
			return _Play(param, false, false);
		}
		/// <summary>
		/// Returns false when another start is in progress, when the executable is missing or when
		/// Start throws; each of these paths clears mfStartPlaying again. Any extra start position
		/// comes from mTime, so for 1 h 2 min 3 s the arguments end with " -ss 01:02:03".
		/// </summary>
		private bool _Play(string param, bool noinput, bool nooutput)
		{
			if (this.mfStartPlaying)
				return false;
			this.mfStartPlaying = true;

			UpdateMPlayer();

			if (param.Contains("-wid "))
				ShowVideoControl();

			// A quit command is written first; if the process is still alive at the next check it
			// is killed. Clearing mProcess before the new start makes the old process's Exited
			// event fail the sender check in p_Exited.
			SendKey(MPLAYER_KEYS.STOP);
			if (mProcess != null && !mProcess.HasExited)
				mProcess.Kill();
			mProcess = null;
			DisposeTimer();
			mbProcessInit = false;			
			mbPause = false;
			mTimeLength = new DateTime();

			Process p = new Process();
			String AppPath, ProgramPath;
			if (System.Environment.OSVersion.Platform == PlatformID.Unix)
			{
				AppPath = Application.StartupPath;
				ProgramPath = "/usr/bin/mplayer";
			}
			else
			{
				AppPath = Path.Combine(Application.StartupPath, "mplayer");
				ProgramPath = Path.Combine(AppPath, "mplayer.exe");
			}
			if (!File.Exists(ProgramPath))
			{
				MelmeZo.Forms.MessageBox.Show(Language.GetString("Could not find music player.") + "\n" + ProgramPath, MessageBoxButtons.OK);
				this.mfStartPlaying = false;
				return false;
			}
			ProcessStartInfo pi = new ProcessStartInfo(ProgramPath);
			// -slave makes the player read commands from standard input, which every command
			// method here depends on; Runtime.PlayerParams is appended as given.
			pi.Arguments = param + " -msglevel all=5 -slave -quiet -ontop " + Runtime.PlayerParams;
			if (mTime.Ticks > 0)
				pi.Arguments += " -ss " + mTime.ToString("HH:mm:ss");

			pi.WorkingDirectory = AppPath;
			pi.UseShellExecute = false;
			if (!nooutput)
				pi.RedirectStandardOutput = true;
			if (!noinput)
				pi.RedirectStandardInput = true;
			pi.CreateNoWindow = true;
			pi.WindowStyle = ProcessWindowStyle.Hidden;

			p.StartInfo = pi;

			p.OutputDataReceived += new DataReceivedEventHandler(p_OutputDataReceived);
			p.ErrorDataReceived += new DataReceivedEventHandler(mProcess_ErrorDataReceived);
			p.Exited += new EventHandler(p_Exited);
			p.EnableRaisingEvents = true;

			Environment.Log(string.Format("{0} {1}", ProgramPath, pi.Arguments
				));
			try
			{
				p.Start();
			}
			catch (Exception ex)
			{
				MelmeZo.Forms.MessageBox.Show(ex.Message);
				this.mfStartPlaying = false;
				return false;
			}

			// Commands end with a bare line feed on every platform, and AutoFlush sends each
			// WriteLine to the process at once.
			if (!noinput)
			{
				p.StandardInput.NewLine = "\n";
				p.StandardInput.AutoFlush = true;
			}
			if (!nooutput)
				p.BeginOutputReadLine();
			// Created without a due time, so it stays idle until p_OutputDataReceived arms it on
			// the first output line.
			mTimer = new System.Threading.Timer(new TimerCallback(mTimer_Tick));

			mProcess = p;
			this.mfStartPlaying = false;
			return true;
		}
		/// <summary>
		/// Treats any error line as an exit of the sending process; p_Exited acts only if that is
		/// the current process.
		/// </summary>
		void mProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			p_Exited(sender, e);
		}
		/// <summary>
		/// Disposal happens under the lock so a tick cannot re-arm a disposed timer; clearing
		/// mbInTimer lets the next timer's ticks run.
		/// </summary>
		private void DisposeTimer()
		{
			lock (mTimerLock)
				if (mTimer != null)
				{
					mTimer.Dispose();
					mTimer = null;
				}
			mbInTimer = false;
		}
		public void HideVideoControl()
		{
			if (mVideoControl != null)
				mVideoControl.Visible = false;
		}
		private void ShowVideoControl()
		{
			mVideoControl.Visible = true;
			mVideoControl.SetBounds(0, 0, Bounds.Width, Bounds.Height);
			mVideoControl.BringToFront();
		}
		/// <summary>
		/// Called on a thread-pool thread; hiding the control is queued to the form's thread, then
		/// the timer is dropped and all times are reset to zero before listeners are notified.
		/// </summary>
		private void p_Exited(object sender, System.EventArgs e)
		{
			// A process that _Play replaced or Dispose dropped may end late; only the current one
			// resets the timer, the times and the video.
			if (sender != mProcess)
				return;
			if (Runtime.Form != null)
				Runtime.Form.BeginInvoke(new MethodInvoker(HideVideoControl));
			DisposeTimer();
			mTime = new DateTime();
			mBalanceTime = new DateTime();
			mTimeLength = new DateTime();
			
			this.InvokeAudioChanged();
		}

		/// <summary>
		/// Output that arrives while no timer exists is ignored. The first non-empty line arms the
		/// timer and resends the volume. Only lines with exactly one '=' are parsed. For example,
		/// "ANS_LENGTH=5025.4" sets the length to 1:23:45.4; a later "ANS_TIME_POSITION=25.4" sets
		/// the position to 0:00:25.4 and the balance to 1:23:20.
		/// </summary>
		private void p_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (mTimer == null)
				return;
			if (e.Data == null || e.Data.Length == 0)
				return;
			if (!mbProcessInit)
			{
				mbProcessInit = true;
				
				mTimer.Change(200, Timeout.Infinite);
				Volume = Volume;
			}

			// Each entry of a playlist starts with "Playing <file>." and has a length of its own.
			if (e.Data.StartsWith("Playing "))
				mTimeLength = new DateTime();

			// While the length is unknown, every output line asks for it again.
			if (mTimeLength.Ticks == 0)
				SendKey(MPLAYER_KEYS.GET_TIME_LENGTH);

			string sLine = e.Data;
			string[] param = sLine.Split('=');
			if (param.Length == 2)
			{
				Environment.Log(param[0] + " : " + param[1]);
				switch (param[0])
				{
					case "ANS_TIME_POSITION":
						{
							mTime = new DateTime();
							double d = double.Parse(param[1], CultureInfo.InvariantCulture);
							if (d > 0)
								mTime = mTime.AddSeconds(d);
							mBalanceTime = new DateTime();
							if (mTimeLength.Ticks > mTime.Ticks)
								mBalanceTime = new DateTime(mTimeLength.Ticks - mTime.Ticks);
							if (!this.mProcess.HasExited)
								InvokeAudioChanged();
							break;
						}
					case "ANS_LENGTH":
						{
							double d = double.Parse(param[1], CultureInfo.InvariantCulture);
							mTimeLength = new DateTime();
							if (d > 0)
								mTimeLength = mTimeLength.AddSeconds(d);
							break;
						}
					case "ANS_PERCENT_POSITION":
						{
							miTimePercent = int.Parse(param[1]);
							break;
						}
					case "ANS_AUDIO_BITRATE":
						{
							// Quotes and spaces are trimmed and the last five characters dropped,
							// so "'128 kbps'" becomes "128 kbps" and then 128.
							string sValue = param[1].Trim(new char[] { '\'', ' ' });
							if (sValue.Length > 0)
								miBitrate = Convert.ToInt32(sValue.Substring(0, sValue.Length - 5));
							break;
						}
					default:
						{
							// remaining unknown lines:
							Debug.WriteLine(e.Data);
							break;
						}
				}
			}

		}
		#endregion
		#region IDisposable Members


		/// <summary>
		/// The timer goes first so no tick writes to a process being killed; clearing mProcess
		/// makes a late Exited event fail the sender check. The static scan process is left
		/// running.
		/// </summary>
		public override void Dispose()
		{
			DisposeTimer();
			if (IsAlive)
				mProcess.Kill();
			mProcess = null;
			mVideoControl.Dispose();
			mVideoControl = null;

		}
		#endregion

		/// <summary>
		/// INSERT means no matching line was found, CHANGED means a line was rewritten, and UP2DATE
		/// means it already had the wanted text.
		/// </summary>
		enum LINE_STATE { INSERT, CHANGED, UP2DATE }
		/// <summary>
		/// The flag is set on every platform, so the files are checked at most once per run. The
		/// input file goes first because it creates the .mplayer folder that the config file needs.
		/// </summary>
		private void UpdateMPlayer()
		{
			if (!mfInitMPlayer && System.Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UpdateMPlayerInputFile();
				UpdateMPlayerConfigFile();
			}
			mfInitMPlayer = true;
		}
		/// <summary>
		/// Guarded by mfInitMPlayer itself, so it only has an effect before UpdateMPlayer sets that
		/// flag. Each line starting with "ontop" is made to read ontop = "0", and the line is
		/// appended when none exists. The file is written only when something changed, or created
		/// with that single line.
		/// </summary>
		public void UpdateMPlayerConfigFile()
		{
			if (!mfInitMPlayer && System.Environment.OSVersion.Platform == PlatformID.Unix)
			{
				List<string> lines;

				LINE_STATE ontopState = LINE_STATE.INSERT;

				string configFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".mplayer/config");
				if (File.Exists(configFilePath))
				{
					lines = new List<string>(File.ReadAllLines(configFilePath));

					for (int i = 0; i < lines.Count; ++i)
					{
						if (lines[i].StartsWith("ontop"))
						{
							if (lines[i] == "ontop = \"0\"")
								ontopState = LINE_STATE.UP2DATE;
							else
							{
								lines[i] = "ontop = \"0\"";
								ontopState = LINE_STATE.CHANGED;
							}
						}
					}
					if (ontopState == LINE_STATE.INSERT)
						lines.Add("ontop = \"0\"");

					if (ontopState != LINE_STATE.UP2DATE)
						File.WriteAllLines(configFilePath, lines.ToArray());
				}
				else
				{
					File.WriteAllText(configFilePath, "ontop = \"0\"");
				}
			}
		}
		/// <summary>
		/// Makes sure MOUSE_BTN0 and MOUSE_BTN2 are bound to get_video_resolution and
		/// get_file_name, overwriting other bindings for those buttons and appending missing ones.
		/// A missing file gets the full default key map below, which ends with both bindings.
		/// </summary>
		public void UpdateMPlayerInputFile()
		{
			string dotMPlayerPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".mplayer");
			if (!Directory.Exists(dotMPlayerPath))
				Directory.CreateDirectory(dotMPlayerPath);

			string inputFilePath = Path.Combine(dotMPlayerPath, "input.conf");
			List<string> lines;

			LINE_STATE beginVideoState = LINE_STATE.INSERT;
			LINE_STATE beginFileState = LINE_STATE.INSERT;

			if (File.Exists(inputFilePath))
			{
				lines = new List<string>(File.ReadAllLines(inputFilePath));

				for (int i = 0; i < lines.Count; ++i)
				{
					if (lines[i].StartsWith("MOUSE_BTN0"))
					{
						if (lines[i].StartsWith("MOUSE_BTN0 get_video_resolution"))
							beginVideoState = LINE_STATE.UP2DATE;
						else
						{
							lines[i] = "MOUSE_BTN0 get_video_resolution # used by MelmeZo";
							beginVideoState = LINE_STATE.CHANGED;
						}
					}
					else if (lines[i].StartsWith("MOUSE_BTN2"))
					{
						if (lines[i].StartsWith("MOUSE_BTN2 get_file_name"))
							beginFileState = LINE_STATE.UP2DATE;
						else
						{
							lines[i] = "MOUSE_BTN2 get_file_name # used by MelmeZo";
							beginFileState = LINE_STATE.CHANGED;
						}
					}
				}
				if (beginVideoState == LINE_STATE.INSERT)
					lines.Add("MOUSE_BTN0 get_video_resolution # used by MelmeZo");
				if (beginFileState == LINE_STATE.INSERT)
					lines.Add("MOUSE_BTN2 get_file_name # used by MelmeZo");

			}
			else
			{
				lines = new List<string>(new string[] {
					"RIGHT seek +10",
					"LEFT seek -10",
					"DOWN seek -60",
					"UP seek +60",
					"PGUP seek 600",
					"PGDWN seek -600",
					"m mute",
					"+ audio_delay 0.100",
					"- audio_delay -0.100",
					"[ speed_mult 0.9091	# scale playback speed",
					"] speed_mult 1.1",
					"{ speed_mult 0.5",
					"} speed_mult 2.0",
					"BS speed_set 1.0	# reset speed to normal",
					"q quit",
					"ESC quit",
					"ENTER pt_step 1 1       # skip to next file",
					"p pause",
					". frame_step            # advance one frame and pause",
					"SPACE pause",
					"HOME pt_up_step 1",
					"END pt_up_step -1",
					"> pt_step 1             # skip to next file",
					"< pt_step -1            #         previous",
					"INS alt_src_step 1",
					"DEL alt_src_step -1",
					"o osd",
					"I osd_show_property_text \"${filename}\"     # display filename in osd",
					"z sub_delay -0.1        # subtract 100 ms delay from subs",
					"x sub_delay +0.1        # add",
					"9 volume -1",
					"/ volume -1",
					"0 volume 1",
					"* volume 1",
					"1 contrast -1",
					"2 contrast 1",
					"3 brightness -1",
					"4 brightness 1",
					"5 hue -1",
					"6 hue 1",
					"7 saturation -1",
					"8 saturation 1",
					"( balance -0.1          # adjust audio balance in favor of left",
					") balance +0.1          #                                  right",
					"d frame_drop",
					"D step_property deinterlace  # toggle deinterlacer, requires -vf yadif or kerndeint",
					"r sub_pos -1            # move subtitles up",
					"t sub_pos +1            #                down",
					"f vo_fullscreen",
					"T vo_ontop              # toggle video window ontop of other windows",
					"w panscan -0.1          # zoom out with -panscan 0 -fs",
					"e panscan +0.1          #      in",
					"s screenshot            # take a png screenshot with -vf screenshot",
					"h tv_step_channel 1",
					"l tv_step_channel -1",
					"n tv_step_norm",
					"b tv_step_chanlist",
					"JOY_RIGHT seek 10",
					"JOY_LEFT seek -10",
					"JOY_UP seek 60",
					"JOY_DOWN seek -60",
					"JOY_BTN0 pause",
					"JOY_BTN1 osd",
					"JOY_BTN2 volume 1",
					"JOY_BTN3 volume -1",
					"JOY_BTN4 set_menu main",
					"AR_PLAY pause",
					"AR_PLAY_HOLD quit",
					"AR_NEXT seek 30",
					"AR_NEXT_HOLD seek 120",
					"AR_PREV seek -10",
					"AR_PREV_HOLD seek -120",
					"AR_MENU menu up",
					"AR_MENU_HOLD mute",
					"AR_VUP volume 1",
					"AR_VDOWN volume -1",
					"UP    {dvdnav} dvdnav up          # DVDNav UP",
					"DOWN  {dvdnav} dvdnav down        # DVDNav DOWN",
					"LEFT  {dvdnav} dvdnav left        # DVDNav LEFT",
					"RIGHT {dvdnav} dvdnav right       # DVDNav RIGHT",
					"ESC   {dvdnav} dvdnav menu        # DVDNav MENU",
					"ENTER {dvdnav} dvdnav select      # DVDNav SELECT (ok)",
					"BS    {dvdnav} dvdnav prev        # DVDNav PREVIOUS menu (in the order chapter->title->root)",
					"AR_VUP    {dvdnav} dvdnav up      # DVDNav UP",
					"AR_VDOWN  {dvdnav} dvdnav down    # DVDNav DOWN",
					"AR_PREV   {dvdnav} dvdnav left    # DVDNav LEFT",
					"AR_NEXT   {dvdnav} dvdnav right   # DVDNav RIGHT",
					"AR_MENU   {dvdnav} dvdnav menu    # DVDNav MENU",
					"AR_PLAY   {dvdnav} dvdnav select  # DVDNav SELECT (ok)",
					"MOUSE_BTN0 get_video_resolution",
					"MOUSE_BTN2 get_file_name"
				});
			}
			// A new file starts with both states at INSERT, so it is always written; an existing
			// file is written only when a line was changed or appended.
			if (beginVideoState != LINE_STATE.UP2DATE || beginFileState != LINE_STATE.UP2DATE)
				File.WriteAllLines(inputFilePath, lines.ToArray());
		}
	}
}
