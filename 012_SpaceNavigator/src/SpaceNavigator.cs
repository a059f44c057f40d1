/*
 * Turns rotation and translation readings from a sensor device into navigation and click messages
 * for the host. OnLoaded creates the device, attaches the sensor handler and connects, and Close
 * disconnects. On each sensor event the handler reads the delay, thresholds and action names from
 * Config. It derives four signed values, acts on the first one past its threshold, and hands that
 * axis's action name to processInput, which posts the matching message. The field mtsNextCommand
 * is shared across events and allows at most one command per configured delay.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo.Forms;
using MelmeZo.Controls;
using MelmeZo.Interfaces;
using MelmeZo.Config;
using MelmeZo;
using TDxInput;

namespace SpaceNavigator
{
    public class spacenavigator : MelmeZo.Forms.Component, AutoStart, NoMainRegion
    {
        private MelmeZo.Controls.ListBox listBox1;

        #region Component Designer generated code
        private Device oDevice;
        private Sensor oSensor;
        private System.ComponentModel.IContainer components = null;
        private DateTime mtsNextCommand = DateTime.Now;

        public spacenavigator()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the list box and adds thirteen editable config elements. The handler reads them
        /// by Key on every sensor event, so a changed value takes effect on the next event. Value
        /// is the default and need not be in List, as the push/pull default of 75 shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = ((MelmeZo.Controls.ListBox)(MelmeZo.Runtime.UpdateControl(new MelmeZo.Controls.ListBox())));
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Location = new System.Drawing.Point(16, 26);
            this.listBox1.Name = "listBox1";
            this.listBox1.Rows = 6;
            this.listBox1.SelectedIndex = -1;
            this.listBox1.SelectedItem = null;
            this.listBox1.Size = new System.Drawing.Size(111, 98);
            this.listBox1.TabIndex = 0;
            // 
            // _config_DELAY
            // 
            ComboBoxConfigElement _config_DELAY = new ComboBoxConfigElement();
            _config_DELAY.Editable = true;
            _config_DELAY.Key = "SPACENAVIGATOR_DELAY";
            _config_DELAY.List = new String[] { "50", "100", "150", "200", "250", "300", "350", "400", "450"};
            _config_DELAY.Name = "Input Delay";
            _config_DELAY.Value = "300";
            ComboBoxConfigElement _config_THRESHOLD_UD = new ComboBoxConfigElement();
            _config_THRESHOLD_UD.Editable = true;
            _config_THRESHOLD_UD.Key = "SPACENAVIGATOR_THRESHOLD_UP_DOWN";
            _config_THRESHOLD_UD.List = new String[] { "1", "8", "16", "24", "32", "40", "48", "56", "64", "72", "80" };
            _config_THRESHOLD_UD.Name = "Threshold U/D";
            _config_THRESHOLD_UD.Value = "16";
            ComboBoxConfigElement _config_THRESHOLD_LR = new ComboBoxConfigElement();
            _config_THRESHOLD_LR.Editable = true;
            _config_THRESHOLD_LR.Key = "SPACENAVIGATOR_THRESHOLD_LEFT_RIGHT";
            _config_THRESHOLD_LR.List = new String[] { "1", "8", "16", "24", "32", "40", "48", "56", "64", "72", "80" };
            _config_THRESHOLD_LR.Name = "Threshold L/R";
            _config_THRESHOLD_LR.Value = "32";
            ComboBoxConfigElement _config_THRESHOLD_ROT_LR = new ComboBoxConfigElement();
            _config_THRESHOLD_ROT_LR.Editable = true;
            _config_THRESHOLD_ROT_LR.Key = "SPACENAVIGATOR_THRESHOLD_ROT_LEFT_RIGHT";
            _config_THRESHOLD_ROT_LR.List = new String[] { "1", "8", "16", "24", "32", "40", "48", "56", "64", "72", "80" };
            _config_THRESHOLD_ROT_LR.Name = "Threshold Rot L/R";
            _config_THRESHOLD_ROT_LR.Value = "32";
            ComboBoxConfigElement _config_THRESHOLD_PP = new ComboBoxConfigElement();
            _config_THRESHOLD_PP.Editable = true;
            _config_THRESHOLD_PP.Key = "SPACENAVIGATOR_THRESHOLD_PUSH_PULL";
            _config_THRESHOLD_PP.List = new String[] { "1", "8", "16", "24", "32", "40", "48", "56", "64", "72", "80" };
            _config_THRESHOLD_PP.Name = "Threshold P/P";
            _config_THRESHOLD_PP.Value = "75";
            ComboBoxConfigElement _config_CTRL_DOWN = new ComboBoxConfigElement();
            _config_CTRL_DOWN.Editable = true;
            _config_CTRL_DOWN.Key = "SPACENAVIGATOR_CTRL_DOWN";
            _config_CTRL_DOWN.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_DOWN.Name = "Tilt Backward";
            _config_CTRL_DOWN.Value = "DOWN";
            ComboBoxConfigElement _config_CTRL_UP = new ComboBoxConfigElement();
            _config_CTRL_UP.Editable = true;
            _config_CTRL_UP.Key = "SPACENAVIGATOR_CTRL_UP";
            _config_CTRL_UP.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_UP.Name = "Tilt Forward";
            _config_CTRL_UP.Value = "UP";
            ComboBoxConfigElement _config_CTRL_ROT_LEFT = new ComboBoxConfigElement();
            _config_CTRL_ROT_LEFT.Editable = true;
            _config_CTRL_ROT_LEFT.Key = "SPACENAVIGATOR_CTRL_ROT_LEFT";
            _config_CTRL_ROT_LEFT.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_ROT_LEFT.Name = "Rotate Left";
            _config_CTRL_ROT_LEFT.Value = "UP";
            ComboBoxConfigElement _config_CTRL_ROT_RIGHT = new ComboBoxConfigElement();
            _config_CTRL_ROT_RIGHT.Editable = true;
            _config_CTRL_ROT_RIGHT.Key = "SPACENAVIGATOR_CTRL_ROT_RIGHT";
            _config_CTRL_ROT_RIGHT.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_ROT_RIGHT.Name = "Rotate Right";
            _config_CTRL_ROT_RIGHT.Value = "DOWN";
            ComboBoxConfigElement _config_CTRL_LEFT = new ComboBoxConfigElement();
            _config_CTRL_LEFT.Editable = true;
            _config_CTRL_LEFT.Key = "SPACENAVIGATOR_CTRL_LEFT";
            _config_CTRL_LEFT.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_LEFT.Name = "Tilt Left";
            _config_CTRL_LEFT.Value = "UP";
            ComboBoxConfigElement _config_CTRL_RIGHT = new ComboBoxConfigElement();
            _config_CTRL_RIGHT.Editable = true;
            _config_CTRL_RIGHT.Key = "SPACENAVIGATOR_CTRL_RIGHT";
            _config_CTRL_RIGHT.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_RIGHT.Name = "Tilt Right";
            _config_CTRL_RIGHT.Value = "DOWN";
            ComboBoxConfigElement _config_CTRL_PUSH = new ComboBoxConfigElement();
            _config_CTRL_PUSH.Editable = true;
            _config_CTRL_PUSH.Key = "SPACENAVIGATOR_CTRL_PUSH";
            _config_CTRL_PUSH.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_PUSH.Name = "Push";
            _config_CTRL_PUSH.Value = "ClickL";
            ComboBoxConfigElement _config_CTRL_PULL = new ComboBoxConfigElement();
            _config_CTRL_PULL.Editable = true;
            _config_CTRL_PULL.Key = "SPACENAVIGATOR_CTRL_PULL";
            _config_CTRL_PULL.List = new String[] { "DOWN", "UP", "ClickL", "ClickR", "None" };
            _config_CTRL_PULL.Name = "Pull";
            _config_CTRL_PULL.Value = "ClickR";

            // 
            // Plugin
            // 
            this.Config.AddRange(new ConfigElementBase[] { _config_DELAY, _config_THRESHOLD_UD, _config_THRESHOLD_LR, _config_THRESHOLD_ROT_LR, _config_THRESHOLD_PP, _config_CTRL_DOWN, _config_CTRL_UP, _config_CTRL_ROT_LEFT, _config_CTRL_ROT_RIGHT, _config_CTRL_LEFT, _config_CTRL_RIGHT, _config_CTRL_PUSH, _config_CTRL_PULL });
            this.Controls.Add(this.listBox1);            
            this.Name = "SpaceNavigator";            
            this.ResumeLayout(false);
        }

        #endregion

        public override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);
            // Close calls oDevice.Disconnect, so it depends on this method having set oDevice
            // first.
            oDevice = new DeviceClass();
            oSensor = oDevice.Sensor;
            // The handler is attached before Connect is called.
            oSensor.SensorInput += new _ISensorEvents_SensorInputEventHandler(oSensor_SensorInput);
            oDevice.Connect();
        }

        public override void Close()
        {
            oDevice.Disconnect();
            base.Close();
        }

        /// <summary>
        /// Simuliere Tastenkommandos
        /// </summary>
        private void processInput(string sCtrl)
        {
            
            // Only the four named actions post a message. "None" and any other string post
            // nothing.
            switch (sCtrl)
            {
                case "DOWN":
                    // The action name "DOWN" posts USER_LEFT and "UP" posts USER_RIGHT.
                    this.PostMessage(MelmeZo.Message.MESSAGES.USER_LEFT);
                    
                    break;
                case "UP":
                    this.PostMessage(MelmeZo.Message.MESSAGES.USER_RIGHT);
                    break;
                case "ClickL":
                    this.PostMessage(MelmeZo.Message.MESSAGES.USER_CLICK);
                    break;
                case "ClickR":
                    this.PostMessage(MelmeZo.Message.MESSAGES.USER_RIGHT_CLICK);
                    break;
                case "None":
                    break;
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn auswertbare Gerätebewegung vorhanden ist.
        /// </summary>
        private void oSensor_SensorInput()
        {
            // The delay is taken as milliseconds by the AddMilliseconds calls below. The
            // thresholds are compared against the truncated integer axis values.
            Double dDelay = Convert.ToDouble(Config["SPACENAVIGATOR_DELAY"].Value);
            int iThresholdUD = Convert.ToInt16(Config["SPACENAVIGATOR_THRESHOLD_UP_DOWN"].Value);
            int iThresholdRotLR = Convert.ToInt16(Config["SPACENAVIGATOR_THRESHOLD_ROT_LEFT_RIGHT"].Value);
            int iThresholdLR = Convert.ToInt16(Config["SPACENAVIGATOR_THRESHOLD_LEFT_RIGHT"].Value);
            int iThresholdPP = Convert.ToInt16(Config["SPACENAVIGATOR_THRESHOLD_PUSH_PULL"].Value);

            // The action names are read each time, like the numeric settings above, and passed
            // unchanged to processInput.
            string sCtrlDown = Convert.ToString(Config["SPACENAVIGATOR_CTRL_DOWN"]);
            string sCtrlUp = Convert.ToString(Config["SPACENAVIGATOR_CTRL_UP"]);
            string sCtrlRotLeft = Convert.ToString(Config["SPACENAVIGATOR_CTRL_ROT_LEFT"]);
            string sCtrlRotRight = Convert.ToString(Config["SPACENAVIGATOR_CTRL_ROT_RIGHT"]);
            string sCtrlLeft = Convert.ToString(Config["SPACENAVIGATOR_CTRL_LEFT"]);
            string sCtrlRight = Convert.ToString(Config["SPACENAVIGATOR_CTRL_RIGHT"]);
            string sCtrlPush = Convert.ToString(Config["SPACENAVIGATOR_CTRL_PUSH"]);
            string sCtrlPull = Convert.ToString(Config["SPACENAVIGATOR_CTRL_PULL"]);


            // A positive or negative Translation.Y selects the Pull or Push action further down.
            // For example, Y = 80.9 truncates to 80, which is over the default 75.
            int iPushPull =(int)oSensor.Translation.Y;
            // Neigung vor/zurück
            int iUpDown = (int) (oSensor.Rotation.Angle * oSensor.Rotation.X);
            // Multiplying the angle by the axis component gives a signed amount of turn about that
            // axis. The int cast truncates toward zero. For example, Angle 40 with X 0.5 gives
            // iUpDown = 20, which is over the default 16 and sends the "Tilt Backward" command.
            int iRotLeftRight = (int)(oSensor.Rotation.Angle * oSensor.Rotation.Y);
            int iLeftRight = (int)(oSensor.Rotation.Angle * oSensor.Rotation.Z);

                // mtsNextCommand holds the earliest time the next command may be sent. Every
                // branch moves it to now plus the delay, so at most one command goes out per
                // delay. For example, with a delay of 300 and a command at 12:00:00.000, input is
                // ignored until after 12:00:00.300.
                if (mtsNextCommand < DateTime.Now)
                {
                    // The branches are checked in a fixed order: tilt forward/back, then rotation,
                    // then tilt left/right, then push/pull. Only the first match sends a command.
                    // For example, iUpDown = 20 together with iPushPull = 100 sends only the "Tilt
                    // Backward" action. The comparisons are strict, so a value equal to its
                    // threshold sends nothing.
                    if (iUpDown > iThresholdUD && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        processInput(sCtrlDown);
                    }
                    else if (iUpDown < (-1 * iThresholdUD) && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        processInput(sCtrlUp);
                    }
                    else if (iRotLeftRight > iThresholdRotLR && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        // A positive iRotLeftRight uses the Rotate Right setting and a negative
                        // one uses Rotate Left.
                        processInput(sCtrlRotRight);
                    }
                    else if (iRotLeftRight < (-1 * iThresholdRotLR) && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        processInput(sCtrlRotLeft);
                    }
                    else if (iLeftRight > iThresholdLR && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        // A positive iLeftRight uses the Tilt Left setting. With the default Tilt
                        // Left action "UP", this posts USER_RIGHT.
                        processInput(sCtrlLeft);
                    }
                    else if (iLeftRight < (-1 * iThresholdLR) && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        processInput(sCtrlRight);
                    }
                    else if (iPushPull > iThresholdPP && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        // With the defaults, Pull is "ClickR" and posts USER_RIGHT_CLICK, and Push
                        // is "ClickL" and posts USER_CLICK.
                        processInput(sCtrlPull);
                    }
                    else if (iPushPull < (-1 * iThresholdPP) && mtsNextCommand < DateTime.Now)
                    {
                        mtsNextCommand = DateTime.Now.AddMilliseconds(dDelay);
                        processInput(sCtrlPush);
                    }


                }
        }



    }
}
