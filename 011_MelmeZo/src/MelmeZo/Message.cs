/*
 * Carries messages between components, dialogs, controls and the audio manager. PostMessage only
 * queues Deliver on the main form's thread with BeginInvoke, so the poster returns before anyone
 * sees the message and must not change it afterwards. Deliver picks one route: a set Receiver gets
 * the message alone, AUDIO_ kinds go to the audio manager, and input kinds go to the focus chain
 * of the current dialog or else the current component. Every other message is broadcast to the
 * loaded components, and a skin change is also walked through every control of the main form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Forms;

namespace MelmeZo
{
	/// <summary>
	/// The messages between the components, the controls, the dialogs and the audio players.
	/// Posting is deferred to the main form's message loop, so any thread may post.
	/// </summary>
	public class Message
	{
		/// <summary>
		/// Deliver routes by name: any member starting with AUDIO_ goes to the audio manager and
		/// any starting with USER_ counts as input, so adding or renaming a member with such a
		/// prefix changes where it is delivered.
		/// </summary>
		public enum MESSAGES
		{
			NONE,
			ACTION_CHANGE_TAB,
			ACTION_CONTEXT_MENU,
			ACTION_COPY,
			ACTION_DELETE,
			ACTION_MOVE,
			ACTION_NEW_FOLDER,
			ACTION_RENAME,
			AUDIO_CONTINUE,
			AUDIO_FAST_BACK,
			AUDIO_FAST_FORWARD,
			AUDIO_FAST_STOP,
			AUDIO_NEXT_TRACK,
			AUDIO_PAUSE,
			AUDIO_PREV_TRACK,
			AUDIO_STOP,
			AUDIO_VOL_DOWN,
			AUDIO_VOL_UP,
			CLICK,
			DOWN,
			KEY_PRESS,
			KNOB_PRESSED,
			LEFT,
			LONG_MESSAGE,
			MSG_DARKNIGHT_CHANGED,
			MSG_GPS,
			MSG_OK,
			REFRESHALL,
			RESIZEBASE,
			RIGHT,
			SCROLL,
			SELECT_BUTTON,
			SYSTEM_SKIN_CHANGED,
			SYSTEM_STATE,
			UP,
			USER_BACK,
			USER_CLICK,
			USER_CONTEXT,
			USER_FORWARD,
			USER_KEY_1,
			USER_KEY_2,
			USER_KEY_3,
			USER_KEY_4,
			USER_KEY_5,
			USER_KEY_6,
			USER_LEFT,
			USER_RIGHT,
			USER_RIGHT_CLICK,
			WM_GET_CAR_INFO,
		}

		public class MSG
		{
			public enum STATE { get, set, unregister, Request, COMMAND, PRESET, ENABLE }

			public MESSAGES Msg = MESSAGES.NONE;
			public object Sender = null;
			/// <summary>
			/// A component, or a component's full type name; null sends the message by its kind.
			/// </summary>
			public object Receiver = null;
			public STATE State = STATE.get;

			public MSG() { }

			public MSG(object sender, MESSAGES msg)
			{
				Sender = sender;
				Msg = msg;
			}
		}

		public class MSG_STATE : MSG
		{
			public string Key;
			public bool Value;
			public Bitmap Icon;

			public MSG_STATE(object sender, string key, bool value) : this(sender, key, value, null) { }

			public MSG_STATE(object sender, string key, bool value, Bitmap icon) : base(sender, MESSAGES.SYSTEM_STATE)
			{
				Key = key;
				Value = value;
				Icon = icon;
			}
		}

		public class MSG_GPS : MSG
		{
			public double? Latitude;
			public double? Longitude;
			public bool LatitudeNorth;
			public bool LongitudeEast;
			public string LatitudeString;
			public string LongitudeString;
			public string City;
			public string Street;
			public string Altitude;
			public string UTCtime;

			public MSG_GPS() { Msg = MESSAGES.MSG_GPS; }
		}

		/// <summary>
		/// Unlike MSG_GPS, this class and the two below set no kind, so Msg stays NONE unless the
		/// poster sets it; with no Receiver, NONE is neither audio nor input and is broadcast.
		/// </summary>
		public class MSG_CAR_INFO : MSG
		{
			public float? Speed;
			public float? MotorSpeed;
			public float? Odometer;
			public float? Range;
			public float? Distance;
			public float? Limit;
			public float? AverageSpeed;
			public TimeSpan? Arrival;
			public bool? Heating;
			public bool? Condition;
			public bool? PDCActive;
			public bool? ReverseGear;
			public Dictionary<string, float> Temperature;
			public Dictionary<string, float> Consumption;
		}

		public class MSG_CODE : MSG
		{
			public string CodeString;
			public string DataSender;
			public string DataReceiver;
			public string Data;
			public bool? DTR;
			public bool? RTS;
			public bool? CTS;
		}

		public class MSG_DATETIME : MSG
		{
			public DateTime NewDate;
			public DateTime NewTime;
		}

		public static void PostMessage(object sender, MESSAGES msg)
		{
			PostMessage(new MSG(sender, msg));
		}

		public static void PostMessage(MSG msg)
		{
			// A message posted while there is no main form, or after it is disposed, is dropped
			// without notice; so is one whose BeginInvoke throws InvalidOperationException, as it
			// does before the form's handle exists.
			Form form = Runtime.Form;
			if (form == null || form.IsDisposed) return;
			try
			{
				form.BeginInvoke(new Action<MSG>(Deliver), msg);
			}
			catch (InvalidOperationException) { }
		}

		static bool IsInput(MESSAGES msg)
		{
			switch (msg)
			{
				case MESSAGES.CLICK:
				case MESSAGES.SCROLL:
				case MESSAGES.KEY_PRESS:
				case MESSAGES.KNOB_PRESSED:
				case MESSAGES.SELECT_BUTTON:
				case MESSAGES.LONG_MESSAGE:
				case MESSAGES.UP:
				case MESSAGES.DOWN:
				case MESSAGES.LEFT:
				case MESSAGES.RIGHT:
					return true;
			}
			// Beyond the listed kinds, any USER_ name is input: USER_KEY_3 gives true, MSG_GPS
			// gives false.
			return msg.ToString().StartsWith("USER_");
		}

		static bool IsLive(object target)
		{
			return !(target is System.Windows.Forms.Control) || !((System.Windows.Forms.Control)target).IsDisposed;
		}

		/// <summary>
		/// Hands the message to one target: a dialog or a MelmeZo control.
		/// </summary>
		static bool Send(object target, MSG msg)
		{
			// Returns whether the target took the message; a target that is neither a Dialog nor a
			// MelmeZo control gets nothing.
			if (target == null || !IsLive(target)) return false;
			if (target is Dialog) return ((Dialog)target).OnMessage(msg);
			if (target is Interfaces.Control) return ((Interfaces.Control)target).OnMessage(msg);
			return false;
		}

		/// <summary>
		/// Offers the message to the focused controls inside the target, innermost first, then to
		/// the target itself, and stops at the first that takes it.
		/// </summary>
		static bool SendFocused(System.Windows.Forms.Control target, MSG msg)
		{
			System.Windows.Forms.Control focused = target;
			// Takes ActiveControl down through nested containers: for a dialog whose active
			// control is a container holding a focused list, the list is offered first, then the
			// container, and the dialog last.
			while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
				focused = ((ContainerControl)focused).ActiveControl;
			for (System.Windows.Forms.Control c = focused; c != null && c != target; c = c.Parent)
				if (c is Interfaces.Control && Send(c, msg)) return true;
			return Send(target, msg);
		}

		static void SendAll(System.Windows.Forms.Control parent, MSG msg)
		{
			foreach (System.Windows.Forms.Control c in parent.Controls)
			{
				// Components are skipped here, so only other MelmeZo controls get the message, but
				// the walk still descends into every child, components included.
				if (c is Interfaces.Control && !(c is Component)) Send(c, msg);
				SendAll(c, msg);
			}
		}

		internal static void Deliver(MSG msg)
		{
			if (msg.Receiver != null)
			{
				object receiver = msg.Receiver;
				if (receiver is string) receiver = Components.Load((string)receiver, true);
				Send(receiver, msg);
			}
			else if (msg.Msg.ToString().StartsWith("AUDIO_"))
				Media.AudioManager.OnMessage(msg);
			else if (IsInput(msg.Msg))
			{
				System.Windows.Forms.Control target = Dialog.CurrentDialog;
				if (target == null) target = Components.Current;
				if (target != null && !target.IsDisposed) SendFocused(target, msg);
			}
			else
			{
				// The copy keeps a handler that loads or closes components from changing the
				// collection being enumerated; the sender is skipped, and every other component
				// gets the message whatever the others return.
				foreach (Component comp in new List<Component>(Components.Loaded.Values))
					if (comp != msg.Sender) Send(comp, msg);
				if (msg.Msg == MESSAGES.SYSTEM_SKIN_CHANGED && Runtime.Form != null)
					SendAll(Runtime.Form, msg);
			}
		}
	}
}
