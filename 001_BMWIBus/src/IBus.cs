using System;
using System.Collections.Generic;
using MelmeZo.Forms;
using static MelmeZo.Message;

namespace BMWIBus
{
    /// <summary>
    /// Runs the car's I-Bus from start, without a screen: the car's keys become the program's
    /// input messages, and the component that enables it gets every frame as a MSG_CODE.
    /// </summary>
    public class IBus : Component, MelmeZo.Interfaces.AutoStart, MelmeZo.Interfaces.NoMainRegion
    {
        /// <summary>
        /// The key frames, as GetKnownMessage in IBusTester names them. Release and "Longer"
        /// frames post nothing.
        /// </summary>
        public static readonly Dictionary<string, MESSAGES> Keys = new Dictionary<string, MESSAGES>()
        {
            { "F0 04 3B 49 01 87", MESSAGES.USER_LEFT },        // Menu Turn Left
            { "F0 04 3B 49 81 07", MESSAGES.USER_RIGHT },       // Menu Turn Right
            { "F0 04 3B 48 05 82", MESSAGES.USER_CLICK },       // Menu Turn Press
            { "F0 04 FF 48 34 77", MESSAGES.USER_RIGHT_CLICK }, // Menu Press
            { "F0 04 68 48 20 F4", MESSAGES.SELECT_BUTTON },    // Select Press
            { "F0 04 68 48 10 C4", MESSAGES.USER_BACK },        // Arrow Left Press
            { "F0 04 68 48 00 D4", MESSAGES.USER_FORWARD },     // Arrow Right Press
            { "F0 04 68 48 11 C5", MESSAGES.USER_KEY_1 },       // 1 Press
            { "F0 04 68 48 01 D5", MESSAGES.USER_KEY_2 },       // 2 Press
            { "F0 04 68 48 12 C6", MESSAGES.USER_KEY_3 },       // 3 Press
            { "F0 04 68 48 02 D6", MESSAGES.USER_KEY_4 },       // 4 Press
            { "F0 04 68 48 13 C7", MESSAGES.USER_KEY_5 },       // 5 Press
            { "F0 04 68 48 03 D7", MESSAGES.USER_KEY_6 },       // 6 Press
            { "50 04 68 3B 01 06", MESSAGES.AUDIO_NEXT_TRACK }, // Next
            { "50 04 68 3B 08 0F", MESSAGES.AUDIO_PREV_TRACK }, // Previous
            { "50 04 68 32 11 1F", MESSAGES.AUDIO_VOL_UP },     // Plus
            { "50 04 68 32 10 1E", MESSAGES.AUDIO_VOL_DOWN },   // Minus
        };

        // The component that asked for the bus traffic with a MSG_CODE of State ENABLE.
        object mEnabler = null;

        public IBus()
        {
            this.Config.Add(new MelmeZo.Config.StringConfigElement() { Key = "PORT", Name = "Serial port (empty: search)", Value = "", Editable = true });
        }

        public override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);

            string port = Convert.ToString(Config["PORT"].Value);
            ibusinterface.Init();
            ibusinterface.MessageReceived = MessageReceived;
            ibusinterface.Connected = PostLines;
            ibusinterface.DisConnected = PostLines;
            ibusinterface.AutoSearchSerialPort = port.Length == 0;
            ibusinterface.Open(port);
        }

        public override void Close()
        {
            // The bus thread is a foreground thread: the process only ends once it has stopped.
            ibusinterface.Close();
            base.Close();
        }

        /// <summary>
        /// Runs on the UI thread for each valid frame.
        /// </summary>
        private void MessageReceived()
        {
            Queue<ibusinterface.IBusMessage> queue = ibusinterface.Messages();
            while (queue.Count > 0)
            {
                ibusinterface.IBusMessage frame = queue.Dequeue();
                string code = frame.CodeString;

                if (mEnabler != null)
                    PostMessage(new MSG_CODE() { Receiver = mEnabler, CodeString = code, DataSender = frame.Sender, DataReceiver = frame.Receiver, Data = frame.Data, DTR = ibusinterface.DTREnable, RTS = ibusinterface.RTSEnable, CTS = ibusinterface.CTSEnable });

                if (Keys.ContainsKey(code))
                    PostMessage(Keys[code]);
            }
        }

        /// <summary>
        /// Tells the enabler the port's lines; they change when the port opens or closes.
        /// </summary>
        private void PostLines()
        {
            if (mEnabler != null)
                PostMessage(new MSG_CODE() { Receiver = mEnabler, DTR = ibusinterface.DTREnable, RTS = ibusinterface.RTSEnable, CTS = ibusinterface.CTSEnable });
        }

        public override bool OnMessage(MSG msg)
        {
            if (msg is MSG_CODE)
            {
                MSG_CODE code = (MSG_CODE)msg;
                if (code.State == MSG.STATE.ENABLE)
                    mEnabler = code.Sender;
                if (code.RTS != null)
                    ibusinterface.RTSEnable = code.RTS.Value;
                if (code.DTR != null)
                    ibusinterface.DTREnable = code.DTR.Value;
                if (code.CodeString != null)
                    ibusinterface.SendMessage(code.CodeString, 1);
                // The enabler learns the lines' state at once, and after each change.
                if (code.State == MSG.STATE.ENABLE || code.RTS != null || code.DTR != null)
                    PostMessage(new MSG_CODE() { Receiver = code.Sender, DTR = ibusinterface.DTREnable, RTS = ibusinterface.RTSEnable, CTS = ibusinterface.CTSEnable });
                return true;
            }
            return base.OnMessage(msg);
        }
    }
}
