/*
 * Connects a program to a BMW I-Bus through a serial port at 9600 baud, 8 data bits, even parity
 * and one stop bit, and turns the incoming byte stream into checked messages. A worker thread
 * started by Open tries ports and keeps one open until it is closed, stops reading, or no valid
 * message has arrived for TimeOut seconds. Received bytes gather in ByteCache and are framed on
 * the UI thread through BeginInvoke; each frame whose checksum matches goes into the message queue
 * and raises MessageReceived. Outgoing messages are queued and written by a timer callback only
 * while no input is waiting. Init must run first, because it creates the send timer and the device
 * name table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Threading;

namespace BMWIBus
{
    public class IBusInterface
    {

        #region Event

        /// <summary>
        /// Handlers the caller assigns. MessageReceived runs on the UI thread after each valid
        /// message. Connected can run on the UI thread or on the worker thread. DisConnected runs
        /// when an initialized port is closed. Polling runs on the worker thread about once a
        /// second while a port is held in auto-search mode.
        /// </summary>
        public static MethodInvoker MessageReceived = null;
        public static MethodInvoker Connected = null;
        public static MethodInvoker DisConnected = null;
        public static MethodInvoker Polling = null;

        #endregion

        #region Property

        /// <summary>
        /// Seconds without a valid message before the auto-search loop gives up the current port.
        /// </summary>
        public static int TimeOut = 2;
        /// <summary>
        /// While true, IsPackageTimeOut always reports false, so the current port is kept. It is
        /// set on the first valid message when a Connected handler exists.
        /// </summary>
        public static bool ForceNoPackageTimeout = false;
        public static bool ForceResetSerialPortAfterHybernate = false;
        public static bool AutoSearchSerialPort = true;
        public static bool QuietBus = true;

        #endregion

        #region Variable

        /// <summary>
        /// Set by the first valid message and cleared only by Init. Once set, the auto-search loop
        /// stops trying other ports.
        /// </summary>
        private static bool mfFirstPackageReceived = false;
        private static Queue<IBusMessage> mMessageQueue = new Queue<IBusMessage>();
        /// <summary>
        /// Raw bytes not yet framed. It is filled by the reading threads and emptied on the UI
        /// thread, so every access locks the list.
        /// </summary>
        private static List<byte> ByteCache = new List<byte>();
        private static DateTime mtsMessageTimeOut;
        private static DateTime mtsHybernateTimeOut;
        private static SerialPort mSerialPort = null;
        private static string mtSerialPort = "";
        private static Thread mThread;
        private static Queue<string> mlstSerialPorts = new Queue<string>();
        private static bool mfClosing = false;
        private static SerialDataReceivedEventHandler mSerialDataReceivedEventHandler;
        private static Stream mSerialBaseStream;
        private static bool IsSerialPortInitialized = false;
        private static bool mfForceRTSEnable = false;
        private static bool mfRTSEnable = false;
        private static System.Threading.Timer mSendMessageTimer;
        private static Queue<SND_MSG> mSendMessages = new Queue<SND_MSG>();
        /// <summary>
        /// Set while the send callback drains the queue. The callback holds the queue's lock
        /// meanwhile, so a timer tick and a direct call do not write at the same time.
        /// </summary>
        private static bool fInCallBack = false;
        private static Dictionary<int, string> IBusDevices = new Dictionary<int, string>();

        #endregion

        #region Structure

        /// <summary>
        /// One queued write: a slice of bBuffer starting at offset, count bytes long, written
        /// Repeat times in a row.
        /// </summary>
        private struct SND_MSG
        {
            public byte[] bBuffer;
            public int offset;
            public int count;
            public int Repeat;

            public SND_MSG(byte[] buffer, int offset, int count, int Repeat)
            {
                this.bBuffer = buffer;
                this.offset = offset;
                this.count = count;
                this.Repeat = Repeat;
            }
        }

        #endregion

        #region Logic Function

        public class IBusMessage
        {
            public byte[] Code;

            public IBusMessage(byte[] Code)
            {
                this.Code = Code;
            }
            public IBusMessage(string tCode)
            {
                Code = IBusInterface.ConvertStringToIBusMessage(tCode);
            }
            /// <summary>
            /// Matches on the sender byte, the receiver byte and a text prefix of the hex data
            /// string. For example, dataLike "00" matches data "00 01".
            /// </summary>
            public bool Like(byte sender, byte receiver, string dataLike)
            {
                if (Code[0] != sender)
                    return false;
                if (Code[2] != receiver)
                    return false;
                return Data.StartsWith(dataLike);
            }
            public string CodeString {
                get { return IBusInterface.ConvertIBusMessageToString(Code); }
            }
            public string Sender {
                get { return IBusInterface.GetSenderByIBusMessage(Code); }
            }
            public string Receiver {
                get { return IBusInterface.GetReceiverByIBusMessage(Code); }
            }
            public string Data {
                get { return IBusInterface.GetIBusMessageData(Code); }
            }
        }
        /// <summary>
        /// Converts seconds to DateTime ticks, for example 2 seconds to 20,000,000 ticks.
        /// </summary>
        private static long GetTicksFromSeconds(long seconds)
        {
            return (seconds *= TimeSpan.TicksPerSecond);
        }
        /// <summary>
        /// Reads true once the deadline set by assigning false has passed. The worker assigns false
        /// every second, pushing the deadline 7 seconds ahead, so it only reads true when the
        /// worker has not refreshed it for more than 7 seconds.
        /// </summary>
        private static bool IsAfterHybernate
        {
            get { return (mtsHybernateTimeOut.Ticks < DateTime.Now.Ticks); }
            set { if (!value) mtsHybernateTimeOut = DateTime.Now.AddTicks(GetTicksFromSeconds(7)); }
        }
        /// <summary>
        /// Reading this can have side effects. If the 7-second deadline has passed, it may clear
        /// ForceNoPackageTimeout, restarts the TimeOut window and raises Connected. It then reports
        /// whether TimeOut seconds have passed since the last reset.
        /// </summary>
        private static bool IsPackageTimeOut
        {
            get {
                if (IsAfterHybernate)
                {
                    if (ForceResetSerialPortAfterHybernate)
                        ForceNoPackageTimeout = false;
                    IsPackageTimeOut = false;
                    if (Connected != null)
                        Connected();
                }
                if (ForceNoPackageTimeout)
                    return false;
                return (mtsMessageTimeOut.Ticks < DateTime.Now.Ticks); // true if TimeOut
            }
            set
            {
                if (!value)
                {
                    // Assigning false starts a fresh window. Assigning true does nothing.
                    mtsMessageTimeOut = DateTime.Now.AddTicks(GetTicksFromSeconds(TimeOut));
                }
            }
        }
        /// <summary>
        /// Returns the live queue rather than a copy. Callers dequeue messages from it directly.
        /// </summary>
        public static Queue<IBusMessage> Messages()
        {
            return mMessageQueue;
        }
        /// <summary>
        /// Reads all bytes pending at the time of the call. It can be called from the DataReceived
        /// event or from the Unix polling thread. Framing is then handed to the UI thread, and any
        /// read error is dropped silently.
        /// </summary>
        private static void ReadDataFromSerial()
        {
            if (!IsConnected)
                return;
            try
            {
                int CurrentBufferSize = mSerialPort.BytesToRead;
                if (CurrentBufferSize == 0)
                    return;
                byte[] buffer = new byte[CurrentBufferSize];

                int offset = 0, read;
                // On Unix the loop stops once the snapshot size is reached. Elsewhere it runs
                // until Read returns 0, which happens when the remaining count passed to Read is
                // zero, that is, when the buffer is full.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    // read untill timeout
                    while (offset < CurrentBufferSize && (read = mSerialPort.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;
                else
                    while ((read = mSerialPort.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;

                // If bytes are still arriving, only the offset bytes actually read are copied.
                // Otherwise the whole buffer is copied.
                lock (ByteCache)
                    if (mSerialPort.BytesToRead == 0)
                        ByteCache.AddRange(buffer);
                    else
                    {
                        for (int CountTemp = 0; CountTemp < offset; CountTemp++)
                            ByteCache.Add(buffer[CountTemp]);
                    }

                // Framing runs on the form's thread, so MessageReceived and the message queue are
                // only touched there.
                if (!MelmeZo.Runtime.Form.IsDisposed)
                    MelmeZo.Runtime.Form.BeginInvoke(new MethodInvoker(Serial_DataReceived));
            }
            catch { }
        }
        /// <summary>
        /// Splits ByteCache into frames. Byte 1 is the length of everything after it, so a frame is
        /// byte[1] + 2 bytes long. For example, CC 04 AC 00 01 65 is 4 + 2 = 6 bytes. Frames are
        /// taken one by one until fewer than two bytes remain or a frame is incomplete.
        /// </summary>
        private static void Serial_DataReceived()
        {
            lock (ByteCache)
            try
            {
                while (ByteCache.Count > 1)
                {
                    // Byte count for the whole message
                    int count = ByteCache[1] + 2;
                    if (ByteCache.Count < count)
                    {
                        // we don't have a full message
                        if (count > 70)
                            ByteCache.Clear();
                        return;
                    }
                    byte[] newMessage = ByteCache.GetRange(0, count).ToArray();
                    ByteCache.RemoveRange(0, count);
                    if (CheckMsgCode(newMessage))
                    {
                        IBusMessage message = new IBusMessage(newMessage);
                        mMessageQueue.Enqueue(message); // enqueue fifo
                        if (!mfFirstPackageReceived)
                        {
                            mfFirstPackageReceived = true;
                            if (Connected != null)
                            {
                                // Pins the connection so that the TimeOut check no longer releases
                                // this port.
                                ForceNoPackageTimeout = true;
                                Connected();
                            }
                        }
                        if (MessageReceived != null)
                            MessageReceived();
                        // Each valid frame restarts the TimeOut window.
                        IsPackageTimeOut = false;
                    }
                    else
                    {
                        // wrong checksum ... delete recieved
                        ByteCache.Clear();
                    }
                }
            }
            catch (Exception)
            {
                ByteCache.Clear();
            }
        }
        private static void mSerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            ReadDataFromSerial();
        }
        /// <summary>
        /// Ends any running worker first. Close only raises a flag that the worker checks about
        /// once a second, so Join can wait about that long. Then a new worker is started for the
        /// given port name.
        /// </summary>
        public static void Open(String SerialPort)
        {
            mtSerialPort = SerialPort;
            if (mThread != null)
                if (mThread.IsAlive)
                {
                    Close();
                    mThread.Join();
                }
            // The flag is cleared once the old worker has ended, so the new worker does not exit
            // immediately.
            mfClosing = false;
            mThread = new Thread(new ThreadStart(Open))
                                {
                                };
            mThread.Start();
        }
        /// <summary>
        /// Unix polling loop: checks for input every 100 ms and ends as soon as IsConnected turns
        /// false.
        /// </summary>
        private static void SerialDataReceivedHandler()
        {
            while (IsConnected)
            {
                if (mSerialPort.BytesToRead > 0)
                    ReadDataFromSerial();
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Replaces any open port with a new one on tSerialPort. It hooks DataReceived and keeps
        /// BaseStream for the IsConnected check. It returns false, with everything released, if
        /// opening throws.
        /// </summary>
        private static bool OpenSerialPort(string tSerialPort)
        {
            if (mSerialPort != null)
                if (mSerialPort.IsOpen) // Old connection forgor to close
                    CloseSerialPort();

            try
            {
                mSerialPort = new SerialPort(tSerialPort, 9600, Parity.Even, 8, StopBits.One);

                mSerialPort.Open();
                if (mSerialPort.IsOpen)
                {
                    IsSerialPortInitialized = true;
                    mSerialDataReceivedEventHandler = new SerialDataReceivedEventHandler(mSerialPort_DataReceived);
                    mSerialPort.DataReceived += mSerialDataReceivedEventHandler;

                    mSerialBaseStream = mSerialPort.BaseStream;

                    mtSerialPort = SerialPort;
                    // On Unix a polling thread also reads the port, alongside the DataReceived
                    // event.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        Thread SerialDataReceivedHandler = new Thread(IBusInterface.SerialDataReceivedHandler);
                        SerialDataReceivedHandler.Start();
                    }
                    // return
                    return true;
                }
            }
            catch { CloseSerialPort(); }
            // return
            return false;
        }
        /// <summary>
        /// Unhooks and closes the port, disposes the stream and the port, and raises DisConnected
        /// only if the port had been fully opened. The finally block clears the port reference even
        /// when closing throws, and in that case the method returns false.
        /// </summary>
        private static bool CloseSerialPort()
        {
            if (mSerialPort == null)
                return true;
            try
            {
                if (IsSerialPortInitialized)
                {
                    mSerialPort.DataReceived -= mSerialDataReceivedEventHandler;
                    mSerialPort.Close();
                }
                try
                {
                    mSerialBaseStream.Dispose();
                }
                catch { }
                mSerialPort.Dispose();

                if (IsSerialPortInitialized)
                    if (DisConnected != null)
                        DisConnected(); // send disconnect event
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                IsSerialPortInitialized = false;
                mSerialPort = null;
            }
        }
        /// <summary>
        /// Worker thread body. With AutoSearchSerialPort off, it keeps reopening the one named port
        /// every second until Close. With it on, each round queues the chosen port three times
        /// followed by every system port, and tries them in that order. Any unhandled exception is
        /// passed to the exception handler.
        /// </summary>
        private static void Open()
        {
            try
            {
                if (!AutoSearchSerialPort)
                {
                    while (!mfClosing)
                    {
                        try
                        {
                            if (OpenSerialPort(mtSerialPort))
                            {
                                while (!mfClosing) Thread.Sleep(1000);
                                CloseSerialPort();
                            }
                        }
                        catch { }
                        // we only want to do this if we are not closing ;)
                        if (!mfClosing)
                            Thread.Sleep(1000);
                    }
                }
                else
                {
                    while (!mfClosing)
                    {
                        // Some stupid usb com port adapters need several requests to connect :(
                        if (mtSerialPort.Length > 0) {
                            mlstSerialPorts.Enqueue(mtSerialPort);
                            mlstSerialPorts.Enqueue(mtSerialPort);
                            mlstSerialPorts.Enqueue(mtSerialPort);
                        }
                        foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
                        {
                            mlstSerialPorts.Enqueue(s);
                        }
                        // With no port name given and no system ports found, the worker ends and
                        // does not retry.
                        if (mlstSerialPorts.Count == 0)
                            return;
                        while (mlstSerialPorts.Count > 0)
                        {
                            try
                            {
                                string tSerialPort = mlstSerialPorts.Dequeue();
                                if (OpenSerialPort(tSerialPort))
                                {
                                    // Both deadlines are started fresh before the loop below reads
                                    // IsPackageTimeOut.
                                    IsPackageTimeOut = false;
                                    IsAfterHybernate = false;
                                    // The length byte 04 gives 6 bytes, and CC^04^AC^00^01 = 65
                                    // matches the last byte. SendMessage drops the message while
                                    // QuietBus is true, which is its value after Init.
                                    SendMessage("CC 04 AC 00 01 65", 1);

                                    // The port is kept while it stays open, valid messages keep
                                    // the TimeOut window alive or ForceNoPackageTimeout pins it,
                                    // and Close has not been called.
                                    while (mSerialPort != null && mSerialPort.IsOpen && !IsPackageTimeOut && !mfClosing)
                                    {
                                        if (mfFirstPackageReceived)
                                            mlstSerialPorts.Clear(); // only stop serching if a packaged in this port come in ...
                                        // Refreshing the 7-second deadline every second keeps
                                        // IsAfterHybernate false during normal operation.
                                        IsAfterHybernate = false;
                                        Thread.Sleep(1000);
                                        if (Polling != null)
                                            Polling();
                                    }
                                    CloseSerialPort();
                                }
                            }
                            catch { }
                        }
                        // we only want to do this if we are not closing ;)
                        if (!mfClosing)
                            Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception e)
            {
                MelmeZo.ExceptionHandler.ThrowException(null,e);
            }
        }
        public static string SerialPort
        { get { return mtSerialPort; } }
        /// <summary>
        /// True only for an open port whose base stream can still be read. If the check throws, the
        /// port is closed and false is returned.
        /// </summary>
        public static bool IsConnected
        {
            get {
                try { return (mSerialPort != null && mSerialPort.IsOpen && mSerialBaseStream.CanRead); }
                catch
                {
                    CloseSerialPort();
                    return false;
                }
            }
        }
        /// <summary>
        /// Only raises the flag. The worker notices it within about a second and then closes the
        /// port itself.
        /// </summary>
        public static void Close()
        {
            mfClosing = true;
        }
        public static bool ForceRTSEnable
        {
            get { return mfForceRTSEnable; }
            set
            {
                mfForceRTSEnable = value;
                RTSEnable = value;
            }
        }
        /// <summary>
        /// The stored value is forced to false while disconnected. The line is driven by the stored
        /// value OR ForceRTSEnable.
        /// </summary>
        public static bool RTSEnable
        {
            get { return mfRTSEnable || mfForceRTSEnable; }
            set
            {
                mfRTSEnable = !IsConnected ? false : value;
                if (IsConnected)
                    mSerialPort.RtsEnable = mfRTSEnable || mfForceRTSEnable;
            }
        }
        /// <summary>
        /// Read-only Info 
        /// </summary>
        public static bool CTSEnable
        { get { return (IsConnected && mSerialPort.CtsHolding); } }
        public static bool DTREnable
        {
            get { return (IsConnected && mSerialPort.DtrEnable); }
            set { if (IsConnected) mSerialPort.DtrEnable = value; }
        }
        /// <summary>
        /// Runs from the timer and from SendMessage. It holds the queue's lock while writing.
        /// Messages are written in FIFO order, each Repeat times, but only while no input is
        /// pending. If messages are left over, the timer is rearmed to try again in 10 ms. It uses
        /// the timer created by Init.
        /// </summary>
        private static void SendMessageCallBack_Tick(object state)
        {
            lock (mSendMessages)
            {
                try
                {
                    if (fInCallBack || mSendMessages.Count == 0)
                        return;
                    fInCallBack = true;
                    SND_MSG act_msg = mSendMessages.Peek();
                    // Stops as soon as input appears or the connection is lost. The current
                    // message stays at the head of the queue for the next attempt.
                    while (IsConnected && mSerialPort.BytesToRead == 0)
                    {
                        for (int i = 0; i < act_msg.Repeat; i++)
                            mSerialPort.Write(act_msg.bBuffer, act_msg.offset, act_msg.count);
                        mSendMessages.Dequeue(); // Remove old
                        if (mSendMessages.Count == 0)
                            break; ;
                        act_msg = mSendMessages.Peek();
                    }
                }
                catch (Exception)
                { }
                if (mSendMessages.Count > 0)
                    mSendMessageTimer.Change(10, Timeout.Infinite);
                fInCallBack = false;
            }
        }
        /// <summary>
        /// Parses the hex text with ConvertStringToIBusMessage before queuing it.
        /// </summary>
        public static void SendMessage(String msg, int Repeat)
        {
            SendMessage(ConvertStringToIBusMessage(msg), Repeat);
        }
        /// <summary>
        /// Delay has been added to secure bytes form beeing overwritten
        /// </summary>
        /// <param name="buffer"></param>
        public static void SendMessage(byte[] buffer, int Repeat)
        {
            SendMessage(buffer, 0, buffer.Length, Repeat);
        }
        /// <summary>
        /// Delay has been added to secure bytes form beeing overwritten
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public static void SendMessage(byte[] buffer, int offset, int count, int Repeat)
        {
            // Nothing is queued while QuietBus is true or no port is open. Otherwise the message
            // is queued and a write is attempted immediately.
            if (!QuietBus && IsConnected) // Datenverlust beim Senden
            {
                SND_MSG msg = new SND_MSG(buffer, offset, count, Repeat);
                lock (mSendMessages)
                    mSendMessages.Enqueue(msg);
                SendMessageCallBack_Tick(null);
            }
        }

        #endregion

        #region bmw specific methods

        /// <summary>
        /// Restores every setting to its default, clears handlers, queues and caches, creates the
        /// send timer with no due time, and rebuilds the device name table used by
        /// GetSenderByIBusMessage and GetReceiverByIBusMessage.
        /// </summary>
        public static void Init() {
            mfFirstPackageReceived = false;
            mMessageQueue.Clear();
            ByteCache.Clear();
            MessageReceived = null;
            Connected = null;
            DisConnected = null;
            Polling = null;
            mtsMessageTimeOut = new DateTime();
            mtsHybernateTimeOut = new DateTime();
            TimeOut = 2;
            ForceNoPackageTimeout = false;
            ForceResetSerialPortAfterHybernate = false;
            AutoSearchSerialPort = true;
            QuietBus = true;
            mSerialPort = null;
            mtSerialPort = "";
            mThread = null;
            mlstSerialPorts = new Queue<string>();
            mfClosing = false;
            IsSerialPortInitialized = false;
            mfForceRTSEnable = false;
            mfRTSEnable = false;
            mSendMessageTimer = new System.Threading.Timer(SendMessageCallBack_Tick);
            mSendMessages = new Queue<SND_MSG>();
            fInCallBack = false;

            IBusDevices.Clear();
            IBusDevices.Add(0x00, "Broadcast");
            IBusDevices.Add(0x18, "CD-Changer");
            IBusDevices.Add(0x3B, "Navigation Unit");
            IBusDevices.Add(0x3F, "Window");
            IBusDevices.Add(0x43, "Menu-Screen");
            IBusDevices.Add(0x50, "MFL - Steering wheel");
            IBusDevices.Add(0x60, "Park Distance Control");
            IBusDevices.Add(0x68, "Radio");
            IBusDevices.Add(0x6A, "Digital Sound Processor");
            IBusDevices.Add(0x78, "CD-Changer");
            IBusDevices.Add(0x80, "IKE");
            IBusDevices.Add(0xBB, "TV-Module");
            IBusDevices.Add(0xBF, "Light Control Module");
            IBusDevices.Add(0xC0, "MID");
            IBusDevices.Add(0xC8, "Telephone");
            IBusDevices.Add(0xD0, "Navigation Location");
            IBusDevices.Add(0xE7, "OBC Check Control");
            IBusDevices.Add(0xED, "Lights - Wipers - Seat");
            IBusDevices.Add(0xF0, "Boardmonitor button");
            IBusDevices.Add(0xFF, "Broadcast High");
            IBusDevices.Add(0xAC, "CISIBus");
            IBusDevices.Add(0xCC, "MelmeZo"); 
        }
        /// <summary>
        /// converts an iBus-byte array into string
        /// </summary>
        /// <param name="msgcode">Array to convert</param>
        /// <returns>String representation</returns>
        public static string ConvertIBusMessageToString(byte[] msgcode)
        {
            StringBuilder retval = new StringBuilder();
            foreach (byte b in msgcode)
            {
                retval.AppendFormat("{0:X2} ", b);
            }
            return retval.ToString().Trim(char.Parse(" "));
        }
        /// <summary>
        /// Treats bytes from start to end inclusive as characters. It stops early at a zero byte or
        /// at the end of the array and trims surrounding spaces. For example, {0x41, 0x42, 0x00,
        /// 0x43} with start 0 and end 3 gives "AB".
        /// </summary>
        public static string ConvertToString(byte[] msgcode, int start, int end)
        {
            StringBuilder retval = new StringBuilder();
            for (int i = start; i <= end && i < msgcode.Length;i++ )
            {
                if (msgcode[i] == 0x00)
                    break;
                retval.Append((char)msgcode[i]); // cast to char!
            }
            return retval.ToString().Trim(' ');
        }
        /// <summary>
        /// converts a string representation of an iBus-byte array into byte array
        /// </summary>
        /// <param name="msg">String representation</param>
        /// <returns>the array</returns>
        public static byte[] ConvertStringToIBusMessage(string msg)
        {
            string[] Codes = msg.Split(char.Parse(" "));
            string ErrorMsg = "";
            List<byte> retval = new List<byte>();
            foreach (string s in Codes)
            {
                try
                {
                    byte b = System.Convert.ToByte(int.Parse(s, System.Globalization.NumberStyles.HexNumber));
                    retval.Add(b);
                }
                catch (Exception ex)
                {
                    ErrorMsg += s + ":" + ex.Message + "\n";
                }
            }

            // check message length
            if (retval[1] + 2 != retval.Count)
                ErrorMsg += "Message size '" + retval[1] + "' incorrect";
            if (ErrorMsg.Length > 0)
            {
                return null;
            }
            return retval.ToArray();
        }
        /// <summary>
        /// Checks checkSumme
        /// </summary>
        /// <param name="msgcode">IBusMessage</param>
        /// <returns>true if checksum is correct</returns>
        public static bool CheckMsgCode(byte[] msgcode)
        {
            byte Checksum = msgcode[0];
            for (int i = 1; i <= msgcode.Length - 2; i++) // all bits of the message, but the last one
            {
                byte b = msgcode[i];
                Checksum = (byte)(Checksum ^ b);
            }
            return msgcode[msgcode.Length - 1] == Checksum; // Checksum at the end ... compare to creatd sd
        }
        /// <summary>
        /// Creates a valid iBus Checksum from the received bytes
        /// </summary>
        public static byte CreateCheckSum(byte[] msgcode)
        {
            byte Checksum = msgcode[0];
            for (int i = 1; i <= msgcode.Length - 1; i++)
            {
                Checksum = (byte)(Checksum ^ msgcode[i]);
            }
            return Checksum;
        }
        /// <summary>
        /// Returns the sender of the interface
        /// </summary>
        public static string GetSenderByIBusMessage(byte[] msgcode)
        {
            if (IBusDevices.ContainsKey(msgcode[0]))
                return IBusDevices[msgcode[0]];
            return "Unknown";
        }
        /// <summary>
        /// returns the receiver of the interface
        /// </summary>
        public static string GetReceiverByIBusMessage(byte[] msgcode)
        {
            if (msgcode.Length > 2 && IBusDevices.ContainsKey(msgcode[2]))
                return IBusDevices[msgcode[2]];
            return "Unknown";
        }
        /// <summary>
        /// Shows the bytes with is included in the real message
        /// </summary>
        public static string GetIBusMessageData(byte[] msgcode)
        {
            StringBuilder retval = new StringBuilder();
            for (int i = 3; i <= msgcode.Length - 2; i++)
            {
                retval.AppendFormat("{0:X2} ", msgcode[i]);
            }
            return retval.ToString().Trim(char.Parse(" "));
        }
        #endregion
    }
}
