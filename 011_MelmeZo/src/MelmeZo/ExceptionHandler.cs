/*
 * Records an unhandled exception to a timestamped XML log, then shows a borderless countdown
 * dialog that ends the process. ThrowException is the entry point: it builds the dialog and calls
 * WriteLog, which captures the main form's screen area through Screenshot and passes it to
 * WriteException. WriteException assembles the XML, with OutputException walking the exception and
 * its inner exceptions through AddXMLInformation. Unless the static booting flag is set, the
 * dialog is then shown modally. OnShown starts the timer, and each tick lowers miRestart and
 * repaints the animated image; once the count is spent, the tick closes the forms and exits.
 */
#region

using System;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Reflection;

#endregion

namespace MelmeZo
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ExceptionHandler : System.Windows.Forms.Form
    {
        /// <summary>
        /// Remaining timer ticks before the process exits; OnPaint also uses it to pick the frame
        /// it draws.
        /// </summary>
        private int miRestart;
        /// <summary>
        /// Static flags shared with the rest of the program: while IsMelmeZoBooting is true,
        /// ThrowException only logs and sets ErrorWhileBooting instead of showing the dialog.
        /// </summary>
        public static bool IsMelmeZoBooting = false, ErrorWhileBooting = false;

        public ExceptionHandler()
        {
            InitializeComponent();

            //Reduce flicker
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

            // Converts one second into a tick count. The designer never sets Interval, so the
            // Windows Forms default of 100 ms applies and miRestart starts at 10. With the
            // post-decrement test in tmrRestart_Tick, the exit comes on the eleventh tick, about
            // 1.1 seconds after the dialog is shown.
            miRestart = (1000 / tmrRestart.Interval);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The frame follows the countdown. The first paint at 10 draws the plain image; the
            // ticks then leave 9, 8 and 7, which draw sorry2, sorry3 and sorry2 in turn. Every
            // other value, including the -1 left after the last tick (-1 % 15 is -1), falls to the
            // plain image.
            switch (miRestart % 15)
            {
                case 7: e.Graphics.DrawImage(Properties.Resources.sorry2, 6, 6); break;
                case 8: e.Graphics.DrawImage(Properties.Resources.sorry3, 6, 6); break;
                case 9: e.Graphics.DrawImage(Properties.Resources.sorry2, 6, 6); break;
                default:
                    e.Graphics.DrawImage(Properties.Resources.sorry, 6, 6); break;
            }

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            e.Graphics.DrawString("Sorry! MelmeZo must be restart...", new Font("Arial", 15, FontStyle.Bold), Brushes.Black, 80, 38);

            base.OnPaint(e);
        }

        public Bitmap Screenshot()
        {
            Rectangle screenRect;
            try
            {
                // Captures only the main form's rectangle, not the whole screen. The bitmap is one
                // pixel larger each way than the copied area, so its last row and column stay
                // unfilled. Any failure, including a null Runtime.Form, is caught and yields null,
                // which WriteException treats as having no screenshot.
                screenRect = Runtime.Form.Bounds;
                Bitmap bitmapImage = new Bitmap((screenRect.Width + 1), (screenRect.Height + 1));
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmapImage))
                {
                    graphics.CopyFromScreen(screenRect.Left, screenRect.Top, 0, 0, screenRect.Size);
                }

                return bitmapImage;
            }
            catch
            {
                return null;
            }
        }

        internal void WriteLog(Exception e)
        {
            // Names the file after the current local time to the second, with an .Err extension.
            // Two failures in the same second therefore map to the same path, and the later save
            // replaces the earlier file.
            String sPath = Runtime.GetPersonalFile("log", DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".Err");
            if (!Directory.Exists(Path.GetDirectoryName(sPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            WriteException(e, sPath, Screenshot());
        }

        internal void WriteException(Exception e, string FileName, Bitmap ScreenShot)
        {
            byte[] bArray = null;
            // The screenshot is stored as JPEG bytes and later Base64-encoded into the ScreenShot
            // element; with a null bitmap that element is left out.
            if (ScreenShot != null)
            {
                MemoryStream ms = new MemoryStream();
                ScreenShot.Save(ms, ImageFormat.Jpeg);
                System.Windows.Forms.Clipboard.Clear();
                bArray = ms.ToArray();
            }

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlErrorRoot = xmlDoc.CreateElement("Error");
            xmlDoc.AppendChild(xmlErrorRoot);

            AddXMLInformation(xmlDoc, xmlErrorRoot, "Date", DateTime.Now.ToString());
            AddXMLInformation(xmlDoc, xmlErrorRoot, "Header", "ApplicationError");

            // The Exception element is created empty and returned, so OutputException can fill it
            // with the exception's details.
            OutputException(xmlDoc, AddXMLInformation(xmlDoc, xmlErrorRoot, "Exception", ""), e);

            XmlNode xmlApplicationNode = AddXMLInformation(xmlDoc, xmlErrorRoot, "Application", "");
            AddXMLInformation(xmlDoc, xmlApplicationNode, "DirectoryPath", Application.StartupPath);

            AddXMLInformation(xmlDoc, xmlErrorRoot, "OSFullName", System.Environment.OSVersion.ToString());
            AddXMLInformation(xmlDoc, xmlErrorRoot, "WindowsUser", System.Environment.UserName);


            if (bArray != null)
            {
                AddXMLInformation(xmlDoc, xmlErrorRoot, "ScreenShot", Convert.ToBase64String(bArray));
            }

            // Save replaces any file already at FileName. The directory must already exist:
            // WriteLog creates it, but the two-argument overload does not.
            xmlDoc.Save(FileName);
        }

        internal void WriteException(Exception e, string FileName) { WriteException(e, FileName, null); }

        /// <summary>
        /// Adds only the properties that are not null. TargetSite details are nested under their
        /// own element, and each Data entry becomes a child named after its key's string. An inner
        /// exception recurses into a nested InnerException element, so a chain of three exceptions
        /// yields Exception/InnerException/InnerException.
        /// </summary>
        private static void OutputException(XmlDocument File, XmlNode Element, Exception Ex)
        {
            if (Ex.Message != null)
                AddXMLInformation(File, Element, "Message", Ex.Message);
            if (Ex.Source != null)
                AddXMLInformation(File, Element, "Source", Ex.Source);
            if (Ex.StackTrace != null)
                AddXMLInformation(File, Element, "StackTrace", Ex.StackTrace);
            if (Ex.TargetSite != null)
            {
                XmlNode xmlTargetSite = AddXMLInformation(File, Element, "TargetSite", "");
                MethodBase CallingMethod = Ex.TargetSite;
                AddXMLInformation(File, xmlTargetSite, "Name", CallingMethod.Name);
                AddXMLInformation(File, xmlTargetSite, "CallingConvention", CallingMethod.CallingConvention.ToString());
                AddXMLInformation(File, xmlTargetSite, "DeclaringType", CallingMethod.DeclaringType.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsAbstract", CallingMethod.IsAbstract.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsAssembly", CallingMethod.IsAssembly.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsConstructor", CallingMethod.IsConstructor.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsFamily", CallingMethod.IsFamily.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsFamilyAndAssembly", CallingMethod.IsFamilyAndAssembly.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsFamilyOrAssembly", CallingMethod.IsFamilyOrAssembly.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsFinal", CallingMethod.IsFinal.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsGenericMethod", CallingMethod.IsGenericMethod.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsGenericMethodDefinition", CallingMethod.IsGenericMethodDefinition.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsPrivate", CallingMethod.IsPrivate.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsPublic", CallingMethod.IsPublic.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsSpecialName", CallingMethod.IsSpecialName.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsStatic", CallingMethod.IsStatic.ToString());
                AddXMLInformation(File, xmlTargetSite, "IsVirtual", CallingMethod.IsVirtual.ToString());
                AddXMLInformation(File, xmlTargetSite, "MemberType", CallingMethod.MemberType.ToString());
                AddXMLInformation(File, xmlTargetSite, "Module", CallingMethod.Module.Assembly.ToString());
                AddXMLInformation(File, xmlTargetSite, "ModuleFQN", CallingMethod.Module.FullyQualifiedName);
            }
            if ((Ex.Data != null) && (Ex.Data.Count > 0))
            {
                XmlNode xmlData = AddXMLInformation(File, Element, "Data", "");
                foreach (object DataKey in Ex.Data.Keys)
                {
                    AddXMLInformation(File, xmlData, DataKey.ToString(), Ex.Data[DataKey].ToString());
                }
            }
            if (Ex.InnerException != null)
            {
                OutputException(File, AddXMLInformation(File, Element, "InnerException", ""), Ex.InnerException);
            }
        }

        /// <summary>
        /// Creates the child element and appends it under Element; a null or empty Value leaves it
        /// without text. Returning the new node lets callers use it as the parent for further
        /// entries.
        /// </summary>
        private static XmlNode AddXMLInformation(XmlDocument Document, XmlNode Element, String Name, String Value)
        {
            XmlElement xmlInformationNode = Document.CreateElement(Name);
            Element.AppendChild(xmlInformationNode);
            if ((Value != null) && (Value.Length > 0))
            {
                xmlInformationNode.InnerText = Value;
            }
            return xmlInformationNode;
        }

        /// <summary>
        /// Starting the timer only once the dialog is shown keeps the countdown from running during
        /// logging or before the dialog is displayed.
        /// </summary>
        protected override void OnShown(EventArgs e) { base.OnShown(e); tmrRestart.Start(); }

        private void tmrRestart_Tick(object sender, EventArgs e)
        {
            // Post-decrement: the exit branch runs when the count was already 0, after which it is
            // -1.
            if (miRestart-- == 0)
            {
                tmrRestart.Stop();
                System.Environment.ExitCode = 0;
                // The dialog closes first: on Mono the main form does not close while it is open.
                Close();
                if (Runtime.Form != null) Runtime.Form.Close();
                GC.Collect();
                Application.Exit();
                // On Mono this Exit, inside the dialog's own loop, does not end the outer loop.
                System.Environment.Exit(System.Environment.ExitCode);
            }
            // Repaints on every tick so OnPaint draws the frame for the new count.
            Invalidate();
        }

        public static void ThrowException(object Sender, Exception e)
        {

            using (ExceptionHandler msgbox = new ExceptionHandler())
            {
                // Logging happens before the boot check, so a log file is written whether or not
                // the dialog appears.
                msgbox.WriteLog(e);

                if (!IsMelmeZoBooting)
                {
                    // When the main form is visible, the dialog is owned by it and centred over
                    // it; otherwise it has no owner and is centred on the screen.
                    if (Runtime.Form != null && Runtime.Form.Visible)
                    {
                        msgbox.StartPosition = FormStartPosition.CenterParent;
                        msgbox.ShowDialog(Runtime.Form);
                    }
                    else
                    {
                        msgbox.StartPosition = FormStartPosition.CenterScreen;
                        msgbox.ShowDialog();
                    }
                }
                else ErrorWhileBooting = true;
            }
        }
    }
}
