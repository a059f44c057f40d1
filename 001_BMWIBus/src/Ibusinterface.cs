/*
 * Runs a background thread that finds and opens a serial port at 9600 baud with even parity and
 * copies raw bytes into a shared cache. On the UI thread, the cache is cut into length-prefixed
 * frames, each checked with an XOR checksum; valid frames are queued and the callbacks are raised.
 * A port stays open only while frames keep arriving before the package deadline; on timeout it is
 * closed and the search starts again. A deadline re-armed on each loop pass detects that the
 * machine slept, and outgoing frames are queued and written by a timer callback only while no
 * input is waiting. Init must run before use; Open starts the thread and Close stops it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.IO;
using System.Collections;

namespace BMWIBus
{
    public class ibusinterface
    {
        #region Callback Methods

        /// <summary>
        /// MessageReceived runs on the UI thread once per valid frame, after it is queued.
        /// Connected runs on the first valid frame and after a resume from sleep. DisConnected runs
        /// when an opened port is closed, and Polling runs on the search thread on every pass of
        /// the read loop.
        /// </summary>
        public static MethodInvoker MessageReceived = null;
        public static MethodInvoker Connected = null;
        public static MethodInvoker DisConnected = null;
        public static MethodInvoker Polling = null;

        private static void InvokePolling()
        {
            // Called on the search thread just before each read, so a handler that blocks delays
            // reading and can push a pass past the sleep deadline.
            if (ibusinterface.Polling != null) ibusinterface.Polling();
        }

        private static void InvokeConnected()
        {
            if (ibusinterface.Connected != null)
            {
                ibusinterface.Connected();
                // Once a handler has run, the package deadline widens from one to ten seconds:
                // GetTicksFromSeconds(10) = 10 * 10,000,000 = 100,000,000 ticks. With no handler
                // set, the deadline stays at its current value.
                TimeOutTicks = GetTicksFromSeconds(10);
            }
        }

        #endregion

        #region Timeout & Hybernate

        /// <summary>
        /// One second in ticks (10,000,000); this is both the default package deadline and the unit
        /// that GetTicksFromSeconds multiplies.
        /// </summary>
        public const long TIME_OUT_TICKS = TimeSpan.TicksPerSecond;
        public static long TimeOutTicks = TIME_OUT_TICKS;
        /// <summary>
        /// In seconds; a loop pass that takes longer than this between arming and checking is
        /// treated as a resume from sleep.
        /// </summary>
        public static int HybernateTimeOut = 7;
        /// <summary>
        /// Picks what CheckHybernate does after a sleep: restart detection on the same port with a
        /// short deadline, or re-announce and raise Connected.
        /// </summary>
        public static bool ForceResetSerialPortAfterHybernate = false;
        /// <summary>
        /// When true, every search pass tries each port from GetPortNames instead of only the
        /// configured one.
        /// </summary>
        public static bool AutoSearchSerialPort = true;

        private static long GetTicksFromSeconds(long seconds)
        {
            return seconds * ibusinterface.TIME_OUT_TICKS;
        }

        private static long GetTicksFromMiliSeconds(long miliSeconds)
        {
            return miliSeconds * TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// The getter turns true once the clock passes the stored deadline; assigning false arms it
        /// HybernateTimeOut seconds ahead, and assigning true does nothing.
        /// </summary>
        private static bool IsAfterHybernate
        {
            get
            {
                return mtsHybernateTimeOut.Ticks < DateTime.Now.Ticks;
            }
            set
            {
                if (!value) mtsHybernateTimeOut = DateTime.Now.AddTicks(GetTicksFromSeconds(HybernateTimeOut));
            }
        }

        /// <summary>
        /// Runs right after each read. The deadline was re-armed at the start of the same pass, so
        /// this fires only when that pass took longer than HybernateTimeOut, for example more than
        /// 7 seconds.
        /// </summary>
        private static void CheckHybernate()
        {
            if (IsAfterHybernate)
            {
                MelmeZo.Environment.Log("Hybernate detected");
                if (ForceResetSerialPortAfterHybernate)
                {
                    // Clears the first-frame flag and arms a one-second deadline. If no frame
                    // arrives in that second, the read loop ends, the port is closed and the
                    // search goes on; otherwise the next frame raises Connected again.
                    mfFirstPackageReceived = false;
                    ibusinterface.TimeOutTicks = ibusinterface.TIME_OUT_TICKS;
                    IsPackageTimeOut = false;
                    MelmeZo.Environment.Log("Force reset serial port");
                }
                else
                {
                    // Keeps the port and re-arms the deadline, writes the fixed announce frame and
                    // raises Connected without reopening anything.
                    IsPackageTimeOut = false;
                    ForceSendCISIBusMessage();
                    InvokeConnected();
                }
            }
        }

        private static DateTime mtsMessageTimeOut;
        private static DateTime mtsHybernateTimeOut;

        /// <summary>
        /// The getter logs each time it reports a timeout; assigning false arms the deadline
        /// TimeOutTicks from now, and assigning true is ignored.
        /// </summary>
        private static bool IsPackageTimeOut
        {
            get
            {
                if (mtsMessageTimeOut.Ticks < DateTime.Now.Ticks)
                {
                    MelmeZo.Environment.Log("Package TimeOut");
                    return true;
                }
                return false;
            }
            set
            {
                if (!value) mtsMessageTimeOut = DateTime.Now.AddTicks(ibusinterface.TimeOutTicks);
            }
        }

        #endregion

        #region Messages

        /// <summary>
        /// Set by the first valid frame on an opened port and cleared on close or forced reset.
        /// While it is false, the search loop keeps its remaining candidate ports.
        /// </summary>
        static bool mfFirstPackageReceived = false;

        /// <summary>
        /// Wraps one raw frame: byte 0 is the sender, byte 1 the length, byte 2 the receiver, the
        /// bytes from index 3 up to the last are data, and the last byte is the checksum.
        /// </summary>
        public class IBusMessage
        {
            public byte[] Code;

            public IBusMessage(byte[] Code)
            {
                this.Code = Code;
            }

            /// <summary>
            /// Code is null when the text fails to parse in ConvertStringToIBusMessage.
            /// </summary>
            public IBusMessage(string tCode)
            {
                this.Code = ConvertStringToIBusMessage(tCode);
            }

            /// <summary>
            /// Matches by prefix on the hex data text, so dataLike must use the same uppercase,
            /// space-separated form. For example, data bytes 01 3A give "01 3A", which "01"
            /// matches.
            /// </summary>
            public bool Like(byte sender, byte receiver, string dataLike)
            {
                if (Code[0] != sender) return false;
                if (Code[2] != receiver) return false;
                return Data.StartsWith(dataLike);
            }

            public string CodeString
            {
                get
                {
                    return ConvertIBusMessageToString(Code);
                }
            }

            public string Sender
            {
                get
                {
                    return GetSenderByIBusMessage(Code);
                }
            }

            public string Receiver
            {
                get
                {
                    return GetReceiverByIBusMessage(Code);
                }
            }

            public string Data
            {
                get
                {
                    return GetIBusMessageData(Code);
                }
            }
        }

        /// <summary>
        /// Filled only on the UI thread by Serial_DataReceived; nothing in this class dequeues, so
        /// callers drain it through Messages().
        /// </summary>
        static Queue<IBusMessage> mMessageQueue = new Queue<IBusMessage>();

        public static Queue<IBusMessage> Messages()
        {
            return mMessageQueue;
        }

        /// <summary>
        /// Each Read waits at most the 30 ms ReadTimeout set on open; a timeout throws and is
        /// swallowed, so an idle pass returns quickly. The bytes are copied out because
        /// mSrcSerialCache is reused on every read.
        /// </summary>
        private static void ReadDataFromSerial()
        {
            if (!IsConnected) return;
            try
            {
                long tRead = mSerialPort.Read(mSrcSerialCache, 0, ibusinterface.SERIAL_DATA_CACHE_SIZE);                
                if (tRead > 0)
                {
                    byte[] buffer = new byte[tRead];
                    Array.Copy(mSrcSerialCache, buffer, tRead);
                    // ByteCache is filled on the search thread and drained on the UI thread via
                    // BeginInvoke, each under its lock.
                    lock (ByteCache)
                        ByteCache.AddRange(buffer);
                    //Do not process with serial port thread.
                    if (!MelmeZo.Runtime.Form.IsDisposed) MelmeZo.Runtime.Form.BeginInvoke(new MethodInvoker(Serial_DataReceived));
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Holds bytes not yet framed; a partial frame stays here between calls until its remaining
        /// bytes arrive.
        /// </summary>
        private static List<byte> ByteCache = new List<byte>();

        /// <summary>
        /// Frames are taken from the front while at least a length byte is present; frame size is
        /// the length byte plus 2. Example: 50 04 68 32 11 1F has length 4, so it is a 6-byte
        /// frame. A length below 3 clears the cache. A bad checksum drops the whole cache, not just
        /// one byte. An incomplete frame waits for more bytes unless its size exceeds 70, in which
        /// case the cache is cleared.
        /// </summary>
        private static void Serial_DataReceived()
        {
            lock (ByteCache)
            try
            {
                while (ByteCache.Count > 1)
                {
                    if (ByteCache[1] < 3)
                    {
                        ByteCache.Clear();
                        return;
                    }

                    int frameSize = ByteCache[1] + 2;

                    if (ByteCache.Count >= frameSize)
                    {
                        byte[] buffer = ByteCache.GetRange(0, frameSize).ToArray();
                        ByteCache.RemoveRange(0, frameSize);
                        if (CheckMsgCode(buffer))
                        {
                            IBusMessage tMessage = new IBusMessage(buffer);                            
                            mMessageQueue.Enqueue(tMessage);


                            // Connected is raised on the first valid frame only, so a port that
                            // opens but never yields a valid frame is never reported as connected.
                            if (!mfFirstPackageReceived)
                            {
                                MelmeZo.Environment.Log("FirstPackageReceived");
                                mfFirstPackageReceived = true;
                                InvokeConnected();
                            }

                            if (ibusinterface.MessageReceived != null) ibusinterface.MessageReceived();
                            // Every valid frame pushes the package deadline forward; this write
                            // happens on the UI thread while the search thread reads the same
                            // field.
                            IsPackageTimeOut = false;
                            
                        }
                        else
                        {
                            ByteCache.Clear();
                        }                        
                    }
                    else
                    {
                        if (frameSize > 70)
                            ByteCache.Clear();

                        return;
                    }
                }
            }
            catch (Exception e)
            {
                ByteCache.Clear();
            }
        }

        #endregion        

        #region Serial

        /// <summary>
        /// 32 KiB: the most one read can take in.
        /// </summary>
        const int SERIAL_DATA_CACHE_SIZE = 32768;
        static byte[] mSrcSerialCache = new byte[SERIAL_DATA_CACHE_SIZE];
        static SerialPort mSerialPort = null;
        static string mtSerialPort = "";
        static Thread mThread;
        static SerialDataReceivedEventHandler mSerialDataReceivedEventHandler;
        static Stream mSerialBaseStream;

        /// <summary>
        /// Candidate ports for the current search pass; rebuilt or appended to at the start of each
        /// pass, then dequeued one by one.
        /// </summary>
        static Queue<string> mlstSerialPorts = new Queue<string>();        
        static bool mfClosing = false;
        static bool IsSerialPortInitialized = false;
        /// <summary>
        /// Ports whose opening threw an IOException. On Unix these are left out of the fixed ttyS
        /// candidates only; ttyUSB entries are not filtered.
        /// </summary>
        static List<string> mIgnorePorts = new List<string>();
        static bool mfForceRTSEnable = false;
        static bool mfRTSEnable = false;
        // GetPortNames needs to say what ports are on the computer
        public static Queue<string> GetPortNames()
        {
            // On Unix, lists /dev/ttyUSB* first, then whichever of ttyS0 to ttyS2 exist and have
            // not failed; elsewhere, the system port list. The queue order is the order ports are
            // tried.
            Queue<string> colecao = new Queue<string>();

            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                foreach (string s in System.IO.Directory.GetFiles("/dev", "ttyUSB*"))
                {
                    colecao.Enqueue(s);
                }
                foreach (string s in new string[] {"/dev/ttyS0","/dev/ttyS1","/dev/ttyS2"})
                {
                    if (File.Exists(s) && !mIgnorePorts.Contains(s))
                        colecao.Enqueue(s);
                }
            }
            else
            {
                foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
                {
                    colecao.Enqueue(s);
                }
            }            

            return colecao;
        }

        // Open starts a background thread that searches for and opens the serial port.
        public static void Open(string SerialPort)
        {
            // With autosearch off, this is the only port tried.
            mtSerialPort = SerialPort;

            if (mThread != null)
            {
                if (mThread.IsAlive)
                {
                    // Close sets mfClosing and joins the old thread, which is why the flag is
                    // reset before the new thread starts.
                    Close();
                }                
            }

            mfClosing = false;
            // Bound to the private parameterless Open overload, which is the search loop.
            ThreadStart tThreadStart = new ThreadStart(ibusinterface.Open);
            mThread = new Thread(tThreadStart);
            mThread.Start();
        }

        /// <summary>
        /// Any open port is closed first, so only one port is held at a time. A failed open
        /// disposes the partial port through CloseSerialPort and returns false; the method also
        /// returns false if Open returns but IsOpen is false.
        /// </summary>
        private static bool OpenSerialPort(string tSerialPort)
        {
            if (mSerialPort != null)
                if( mSerialPort.IsOpen) CloseSerialPort();

            try
            {
                mSerialPort = new SerialPort(tSerialPort, 9600, Parity.Even, 8, StopBits.One);
                mSerialPort.Open();
                if (mSerialPort.IsOpen)
                {
                    MelmeZo.Environment.Log("Opened serial port: " + tSerialPort);
                    mSerialPort.ReadTimeout = 30;
                    IsSerialPortInitialized = true;

                    mSerialBaseStream = mSerialPort.BaseStream;

                    // Records the port that opened, so SerialPort reports it and later passes can
                    // prefer it.
                    mtSerialPort = tSerialPort;
                    return true;
                }
            }
            catch (Exception e)
            {                
                if (e is IOException && !mIgnorePorts.Contains(tSerialPort)) mIgnorePorts.Add(tSerialPort);
     
                MelmeZo.Environment.Log("Could not open serial port: " + tSerialPort);
                MelmeZo.Environment.Log("Exception: " + e.Message);
                CloseSerialPort();
            }
            return false;
        }

        /// <summary>
        /// Returns true when there is no port. DisConnected is raised only for a port that had
        /// opened. The finally block always drops the port reference and the initialized flag, even
        /// when closing throws, so IsConnected is false afterwards.
        /// </summary>
        private static bool CloseSerialPort()
        {
            if (mSerialPort == null) return true;

            try
            {
                if (IsSerialPortInitialized)
                {
                    mSerialPort.DataReceived -= mSerialDataReceivedEventHandler;
                    mSerialPort.Close();
                }

                try
                {
                    // Errors from disposing the base stream are ignored so the port itself is
                    // still disposed.
                    mSerialBaseStream.Dispose();
                }
                catch
                {
                }

                mSerialPort.Dispose();

                if (IsSerialPortInitialized)
                    if (ibusinterface.DisConnected != null) ibusinterface.DisConnected();

                // Resets the flag and deadline so the next port gets a one-second deadline and its
                // first frame raises Connected.
                mfFirstPackageReceived = false;
                ibusinterface.TimeOutTicks = ibusinterface.TIME_OUT_TICKS;

                return true;
            }
            catch (Exception e)
            {
                MelmeZo.Environment.Log("Close Port: " + e.Message);
                return false;
            }
            finally
            {
                IsSerialPortInitialized = false;
                mSerialPort = null;
            }
        }

        /// <summary>
        /// Each pass builds the candidate list and tries the ports in order. An opened port is read
        /// until it closes, the package deadline passes, or Close is requested. Once a frame has
        /// arrived, the remaining candidates are dropped, so when that port later fails the pass
        /// ends and a fresh search begins. An empty list waits two seconds.
        /// </summary>
        private static void Open()
        {
            MelmeZo.Environment.Log("Start Thread: Start searching serial ports");
            while (!mfClosing)
            {
                // Armed on each pass, so only a pass that a sleep stretched past the deadline
                // skips the pause below.
                IsAfterHybernate = false;
                if (AutoSearchSerialPort || mtSerialPort.Length == 0)
                {
                    MelmeZo.Environment.Log("Autosearch: On");
                    if (mtSerialPort.Length > 0)
                    {
                        mlstSerialPorts.Enqueue(mtSerialPort);
                        mlstSerialPorts.Enqueue(mtSerialPort);
                        mlstSerialPorts.Enqueue(mtSerialPort);
                    }
                    mlstSerialPorts = GetPortNames();
                }
                else
                {
                    MelmeZo.Environment.Log("Autosearch: Off");
                    mlstSerialPorts.Enqueue(mtSerialPort);
                }

                if (mlstSerialPorts.Count == 0)
                {
                    Thread.Sleep(2000);
                }
                else
                {
                    while (mlstSerialPorts.Count > 0)
                    {
                        string tSerialPort = mlstSerialPorts.Dequeue();
                        MelmeZo.Environment.Log("Try open port: " + tSerialPort);
                        if (OpenSerialPort(tSerialPort))
                        {
                            // Gives a newly opened port one TimeOutTicks, normally one second, to
                            // deliver a frame before it is closed.
                            IsPackageTimeOut = false;
                            while (mSerialPort != null && mSerialPort.IsOpen && !IsPackageTimeOut && !mfClosing)
                            {
                                MelmeZo.Environment.Log("Check for data");
                                // Re-armed on every inner pass so CheckHybernate measures only
                                // this pass's polling and read.
                                IsAfterHybernate = false;                                
                                
                                if(mfFirstPackageReceived)
                                    mlstSerialPorts.Clear();

                                InvokePolling();                                
                                ReadDataFromSerial();
                                CheckHybernate();
                            }
                            MelmeZo.Environment.Log("Close COM");
                            CloseSerialPort();
                        }
                    }
                }

                if (!mfClosing && !IsAfterHybernate)                
                    Thread.Sleep(1000);
            }
            MelmeZo.Environment.Log("Stop Thread: Start searching serial ports");
        }
    
        /// <summary>
        /// Resets every static field and clears all callbacks, then creates a new timer and send
        /// queue and refills the device table. The table is cleared first, so a repeated Init does
        /// not hit duplicate keys in Dictionary.Add.
        /// </summary>
        public static void Init()
        {
            //*IMPORTANT BUG FIX:
            //STATIC CONSTRUCTORS DON NOT WORK AT ALL WITH IKVM.NET COMPILATION.*
            //The constructors are simply never called with this compilation, so I've made this Init method just for this.
            //It should be called by base class first.

            IBusDevices.Clear();
            mfFirstPackageReceived = false;
            mMessageQueue.Clear();
            ByteCache.Clear();
            ibusinterface.MessageReceived = null;
            ibusinterface.Connected = null;
            ibusinterface.DisConnected = null;
            ibusinterface.Polling = null;
            mtsMessageTimeOut = new DateTime();
            mtsHybernateTimeOut = new DateTime();
            ibusinterface.TimeOutTicks = ibusinterface.TIME_OUT_TICKS;
            ibusinterface.ForceResetSerialPortAfterHybernate = false;
            ibusinterface.AutoSearchSerialPort = true;
            ibusinterface.QuietBus = false;
            mSerialPort = null;
            mtSerialPort = "";
            mThread = null;
            mlstSerialPorts = new Queue<string>();
            mfClosing = false;
            IsSerialPortInitialized = false;

            mfForceRTSEnable = false;
            mfRTSEnable = false;

            mSendMessageTimer = new System.Threading.Timer(new System.Threading.TimerCallback(SendMessageCallBack_Tick));
            mSendMessages = new Queue<SND_MSG>();
            fInCallBack = false;

            IBusDevices.Add(0, "Broadcast");
            IBusDevices.Add(24, "CD-Changer");
            IBusDevices.Add(48, "Speech input");
            IBusDevices.Add(59, "Navigation Unit");
            IBusDevices.Add(63, "Window");
            IBusDevices.Add(67, "Menu-Screen");
            IBusDevices.Add(80, "MFL - Steering wheel");
            IBusDevices.Add(96, "Park Distance Control");
            IBusDevices.Add(104, "Radio");
            IBusDevices.Add(106, "Digital Sound Processor");
            IBusDevices.Add(114, "Electrical seats");
            IBusDevices.Add(120, "CD-Changer");
            IBusDevices.Add(127, "GPS module");
            IBusDevices.Add(128, "IKE");
            IBusDevices.Add(187, "TV-Module");
            IBusDevices.Add(191, "Light Control Module");
            IBusDevices.Add(192, "MID");
            IBusDevices.Add(200, "Telephone");
            IBusDevices.Add(208, "Navigation Location");
            IBusDevices.Add(231, "OBC Check Control");
            IBusDevices.Add(237, "Lights - Wipers - Seat");
            IBusDevices.Add(240, "Boardmonitor button");
            IBusDevices.Add(255, "Broadcast High");                        
            IBusDevices.Add(172, "CISIBus");
            IBusDevices.Add(204, "MelmeZo");

        }
        #endregion

        #region Properties

        public static string SerialPort
        {
            get
            {
                return mtSerialPort;
            }
        }

        /// <summary>
        /// True only when a port object exists, is open and its stream can be read. If the check
        /// throws, the port is closed, which can raise DisConnected, and false is returned.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                try
                {
                    if (mSerialPort != null)
                    {
                        if (mSerialPort.IsOpen && mSerialBaseStream.CanRead) return true;
                    }
                    return false;
                }
                catch
                {
                    CloseSerialPort();
                    return false;
                }
            }
        }

        #endregion

        #region SerialPort Methods
        /// <summary>
        /// Sets the flag and waits for the thread, which notices it on its next loop check and
        /// closes the port itself.
        /// </summary>
        public static void Close()
        {
            MelmeZo.Environment.Log("Closing");
            mfClosing = true;
            // Blocks the caller until the search thread exits; a thread in one of its pauses can
            // take up to two seconds to notice the flag.
            if (mThread != null) mThread.Join();
        }


        /// <summary>
        /// A one-shot timer created with no due time, so it fires only after Change(10,
        /// Timeout.Infinite), ten milliseconds later and once.
        /// </summary>
        static System.Threading.Timer mSendMessageTimer = new System.Threading.Timer(new System.Threading.TimerCallback(SendMessageCallBack_Tick));
        static Queue<SND_MSG> mSendMessages = new Queue<SND_MSG>();
        static bool fInCallBack = false;
        public static bool ForceRTSEnable
        {
            get
            {
                return mfForceRTSEnable;
            }
            set
            {
                mfForceRTSEnable = value;
                RTSEnable = value;
            }
        }
        
        /// <summary>
        /// The stored flag is forced to false while disconnected, and the pin is driven by the OR
        /// of both flags. Example: with ForceRTSEnable true, setting RTSEnable to false leaves the
        /// pin high.
        /// </summary>
        public static bool RTSEnable
        {
            get
            {
                return mfRTSEnable || mfForceRTSEnable;
            }
            set
            {
                //RTS is mfRTSEnable|mfForceRTSEnable
                mfRTSEnable = !IsConnected ? false : value;
                if (IsConnected) mSerialPort.RtsEnable = mfRTSEnable|mfForceRTSEnable;
            }
        }
   

        public static bool CTSEnable
        {
            get
            {
                // False while disconnected, so callers cannot tell a low CTS line from no port.
                return IsConnected && mSerialPort.CtsHolding;
            }
        }

        public static bool DTREnable
        {
            get
            {
                return IsConnected && mSerialPort.DtrEnable;
            }
            set
            {
                if (IsConnected) mSerialPort.DtrEnable = value;
            }
        }

        /// <summary>
        /// When true, SendMessage drops messages without queuing them; ForceSendCISIBusMessage
        /// ignores this flag.
        /// </summary>
        public static bool QuietBus = false;

        public static void ForceSendCISIBusMessage()
        {
            try
            {
                if (IsConnected)
                {
                    // Writes a fixed six-byte frame straight to the port, bypassing the send queue
                    // and QuietBus; write errors are ignored.
                    mSerialPort.Write(new byte[] { 0xCC, 0x04, 0xAC, 0x00, 0x01, 0x65, }, 0, 6);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes queued messages from the head, each Repeat times, only while no input bytes are
        /// waiting. This yields the line to incoming traffic. A message is dequeued only after its
        /// writes, so one whose write throws stays at the head. Any leftover messages get a tick
        /// ten milliseconds later. A Repeat of 0 dequeues without writing.
        /// </summary>
        private static void SendMessageCallBack_Tick(object state)
        {
            lock (mSendMessages)
            {
                try
                {
                    // The queue's lock and fInCallBack stop a timer tick and a direct call from
                    // SendMessage writing at once.
                    if (fInCallBack || mSendMessages.Count == 0) return;

                    fInCallBack = true;
                    SND_MSG msg = mSendMessages.Peek();                                    
                    while (IsConnected && mSerialPort.BytesToRead == 0)
                    {
                        for (int i = 0; i < msg.Repeat; i++)
                            mSerialPort.Write(msg.bBuffer, msg.offset, msg.count);
                        mSendMessages.Dequeue();
                        if (mSendMessages.Count == 0)
                        {
                            break;
                        }
                        else
                        {
                            //Read next message
                            msg = mSendMessages.Peek();
                        }
                    }
                }
                catch (Exception e)
                {
                }

                if (mSendMessages.Count > 0)
                    mSendMessageTimer.Change(10, Timeout.Infinite);

                fInCallBack = false;
            }
        }

        /// <summary>
        /// Stores the caller's array reference with its offset and count; the bytes are read only
        /// when the callback writes them.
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

        public static void SendMessage(string msg, int Repeat)
        {
            SendMessage(ConvertStringToIBusMessage(msg), Repeat);
        }

        public static void SendMessage(byte[] buffer, int Repeat)
        {
            SendMessage(buffer, 0, buffer.Length, Repeat);
        }

        /// <summary>
        /// Dropped unless connected and not quiet. After queuing, a send is attempted at once on
        /// the calling thread; if input is pending, the timer retries.
        /// </summary>
        public static void SendMessage(byte[] buffer, int offset, int count, int Repeat)
        {            
            if (!QuietBus && IsConnected)
            {
                SND_MSG msg = new SND_MSG(buffer, offset, count, Repeat);                          
                lock (mSendMessages)
                    mSendMessages.Enqueue(msg);            
                SendMessageCallBack_Tick(null);
            }            
        }

        #endregion



        #region Util Methods

        /// <summary>
        /// Uppercase two-digit hex joined by single spaces with no trailing space, for example 50
        /// 04 68.
        /// </summary>
        public static string ConvertIBusMessageToString(byte[] msgcode)
        {
            StringBuilder str = new StringBuilder();
            foreach (byte b in msgcode)
            {
                str.AppendFormat("{0:X2} ", b);
            }

            return str.ToString().Trim(char.Parse(" "));
        }

        /// <summary>
        /// Reads bytes from start to end inclusive as characters, stopping at the first zero byte
        /// or the array end, then trims spaces. Example: 41 42 00 43 from 0 to 3 gives "AB".
        /// </summary>
        public static string ConvertToString(byte[] msgcode, int start, int end)
        {
            StringBuilder str = new StringBuilder();

            for (int i = start; i <= end && i < msgcode.Length; i++)
            {
                if (msgcode[i] == 0) break;
                str.Append((char)msgcode[i]);
            }

            return str.ToString().Trim(' ');
        }

        /// <summary>
        /// Splits on single spaces and parses each token as hex, so a double space yields an empty
        /// token that fails. Any parse error, or a length byte that is not the byte count minus 2,
        /// makes it return null. Example: "50 04 68 32 11 1F" gives 6 bytes, with 4 + 2 = 6.
        /// </summary>
        public static byte[] ConvertStringToIBusMessage(string msg)
        {
            string[] codes = msg.Split(char.Parse(" "));

            string err = "";
            List<byte> lst = new List<byte>();

            foreach (string s in codes)
            {
                try
                {
                    byte b = Convert.ToByte(int.Parse(s, System.Globalization.NumberStyles.HexNumber));
                    lst.Add(b);
                }
                catch (Exception e)
                {
                    err = err + s + ":" + e.Message + "\n";
                }
            }

            if (lst[1] + 2 != lst.Count)
            {
                err = err + "Message size '" + lst[1] + "' incorrect";
            }

            if (err.Length > 0)
            {
                return null;
            }
            else
            {
                return lst.ToArray();
            }
        }

        /// <summary>
        /// XORs every byte except the last and compares the result with the last. Example:
        /// 50^04=54, ^68=3C, ^32=0E, ^11=1F, so 50 04 68 32 11 1F passes. A one-byte array always
        /// passes.
        /// </summary>
        public static bool CheckMsgCode(byte[] msgcode)
        {
            byte checksum = msgcode[0];

            for (int i = 1; i <= msgcode.Length - 2; i++)
            {
                byte b = msgcode[i];
                checksum ^= b;
            }

            if (msgcode[msgcode.Length - 1] == checksum)
            {
                return true;
            }

            return false;
        }

        // CreateCheckSum returns the XOR checksum byte of an IBus message
        public static byte CreateCheckSum(byte[] msgcode)
        {
            byte checksum = msgcode[0];

            for (int i = 1; i <= msgcode.Length - 1; i++)
            {
                checksum ^= msgcode[i];
            }
            return checksum;
        }

        /// <summary>
        /// Device code to display name, filled by Init; lookups use byte 0 for the sender and byte
        /// 2 for the receiver.
        /// </summary>
        static Dictionary<int, string> IBusDevices = new Dictionary<int, string>();

        public static string GetSenderByIBusMessage(byte[] msgcode)
        {
            if (IBusDevices.ContainsKey(msgcode[0]))
            {
                return IBusDevices[msgcode[0]];
            }

            return "Unknown";
        }

        public static string GetReceiverByIBusMessage(byte[] msgcode)
        {
            // The length check guards index 2; unknown or missing codes give "Unknown".
            if (msgcode.Length > 2 && IBusDevices.ContainsKey(msgcode[2]))
            {
                return IBusDevices[msgcode[2]];
            }

            return "Unknown";
        }

        /// <summary>
        /// Covers index 3 up to but not including the last byte, so a frame shorter than five bytes
        /// gives an empty string.
        /// </summary>
        public static string GetIBusMessageData(byte[] msgcode)
        {
            StringBuilder str = new StringBuilder();
            for (int i=3;i<msgcode.Length-1;i++)
            {
                str.AppendFormat("{0:X2} ", msgcode[i]);
            }

            return str.ToString().Trim(char.Parse(" "));
        }

        #endregion
    }
    
}
