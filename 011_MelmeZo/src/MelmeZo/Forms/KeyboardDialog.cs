/*
 * Edits a string through keystrokes caught at form level. It shows the string with a trailing
 * underscore and, when possibilities are given, narrows that list to the entries containing the
 * string. Show sets up a dialog from Create, sizes it 20 pixels inside the main form on each side,
 * runs it modally and returns the edited text only on OK. Every change of the text goes through
 * SetText: typing, Backspace, a list click and the reset on cancel. That keeps the label, the
 * filtered list and the callback in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user edit a text; Show returns it, or the original text on cancel.
    /// </summary>
    public class KeyboardDialog : Dialog
    {
        /// <summary>
        /// Receives the filtered list each time SetText runs, including the reset to the original
        /// text on cancel.
        /// </summary>
        public delegate void TextChangedHandler(object sender, List<object> actualPossibilities);

        private Controls.Label lblText;
        private Controls.ListBox lstPossibilities;
        private Controls.Button btnOk;
        private Controls.Button btnCancel;

        /// <summary>
        /// Show maps a null text to "", so the Substring and concatenation below never see null.
        /// </summary>
        private string mtText = "";
        /// <summary>
        /// Null means no filtering: SetText stops after updating the label, and Show hides the
        /// list.
        /// </summary>
        private List<object> mPossibilities = null;
        private TextChangedHandler mTextChanged = null;
        private bool mfCaseSensitive = false;

        public KeyboardDialog()
        {
            // Each control goes through Runtime.UpdateControl and is cast back; the cast throws if
            // another type comes back.
            lblText = (Controls.Label)Runtime.UpdateControl(new Controls.Label());
            lstPossibilities = (Controls.ListBox)Runtime.UpdateControl(new Controls.ListBox());
            btnOk = (Controls.Button)Runtime.UpdateControl(new Controls.Button());
            btnCancel = (Controls.Button)Runtime.UpdateControl(new Controls.Button());

            SuspendLayout();
            lblText.Name = "lblText";
            lblText.TabStop = false;
            lblText.Bounds = new Rectangle(3, 3, 388, 60);
            lblText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lstPossibilities.Name = "lstPossibilities";
            lstPossibilities.Rows = 4;
            lstPossibilities.Bounds = new Rectangle(3, 66, 388, 154);
            lstPossibilities.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstPossibilities.TabIndex = 0;
            btnOk.Name = "btnOk";
            btnOk.Text = "Ok";
            btnOk.Bounds = new Rectangle(1, 223, 194, 50);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnOk.TabIndex = 1;
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Bounds = new Rectangle(198, 223, 195, 50);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.TabIndex = 2;
            Controls.Add(lblText);
            Controls.Add(lstPossibilities);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            // Lets this form's OnKeyPress and OnKeyUp see keys before the focused control does, so
            // typing works while the list or a button has focus.
            KeyPreview = true;
            Name = "KeyboardDialog";
            ResumeLayout(false);

            // Each button sets DialogResult before closing, because Show decides what to return
            // from ShowDialog's result.
            btnOk.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            btnCancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
            lstPossibilities.Click += lstPossibilities_Click;
        }

        public static string Show(string text)
        {
            return Show(text, null, null, false);
        }

        /// <summary>
        /// With possibilities, every change of the text hands the possibilities that contain it to
        /// textChanged; cancel hands over those that contain the original text again.
        /// </summary>
        public static string Show(string text, List<object> possibilities, TextChangedHandler textChanged, bool caseSensitive)
        {
            // The fields are set before SetText, which reads mPossibilities, mTextChanged and
            // mfCaseSensitive.
            using (KeyboardDialog dlg = (KeyboardDialog)Create(FormType.KeyboardDialog, typeof(KeyboardDialog)))
            {
                dlg.mPossibilities = possibilities;
                dlg.mTextChanged = textChanged;
                dlg.mfCaseSensitive = caseSensitive;
                dlg.lstPossibilities.Visible = possibilities != null;
                dlg.SetText(text == null ? "" : text);

                // Example: a main form at (0, 0, 480, 272) gives the dialog (20, 20, 440, 232).
                Rectangle r = Runtime.Form.Bounds;
                r.Inflate(-20, -20);
                dlg.Bounds = r;
                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.mtText;
                // SetText runs again only if the text was changed, so the callback sees the
                // original filter once more. The return is the original argument, which may be
                // null.
                if (dlg.mtText != (text == null ? "" : text))
                    dlg.SetText(text == null ? "" : text);
                return text;
            }
        }

        /// <summary>
        /// Shows the text and filters the possibilities by it.
        /// </summary>
        private void SetText(string text)
        {
            mtText = text;
            lblText.Text = text + "_";
            if (mPossibilities == null)
                return;

            // Example: "ab" matches "CAB" only when the comparison ignores case.
            StringComparison cmp = mfCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            List<object> actual = new List<object>();
            // Null entries are skipped. An empty text matches every other entry, since IndexOf of
            // "" is 0.
            foreach (object o in mPossibilities)
                if (o != null && o.ToString().IndexOf(text, cmp) >= 0)
                    actual.Add(o);

            lstPossibilities.Items.Clear();
            lstPossibilities.Items.AddRange(actual);
            lstPossibilities.Refresh();
            // The callback runs after the list is refilled, and it gets the same filtered entries
            // the list shows.
            if (mTextChanged != null)
                mTextChanged(this, actual);
        }

        /// <summary>
        /// A chosen possibility becomes the text and confirms it.
        /// </summary>
        private void lstPossibilities_Click(object sender, EventArgs e)
        {
            // A click that selects no row is ignored.
            if (lstPossibilities.SelectedItem == null)
                return;
            // The text is set before closing, because Show returns mtText on OK.
            SetText(lstPossibilities.SelectedItem.ToString());
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Return confirms when it is let go, and only when it was also pressed here: the key-up
        /// of a Return that opened this dialog is swallowed, so it cannot press a button.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Return)
            {
                // Return's key-up is always marked handled here, so it never reaches a focused
                // button.
                e.Handled = true;
                if (mfReturnDown)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// Typed characters are added, Backspace removes the last one and Escape cancels.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Escape arrives in KeyPress as character 27.
            if (e.KeyChar == (char)Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            else if (e.KeyChar == '\b')
            {
                // Backspace on an empty text changes nothing.
                if (mtText.Length > 0)
                    SetText(mtText.Substring(0, mtText.Length - 1));
            }
            else if (!char.IsControl(e.KeyChar))
            {
                // Other control characters, Return among them, fall through unchanged; Return
                // confirms in OnKeyUp.
                SetText(mtText + e.KeyChar);
            }
            // Every key is marked handled, so the focused control does not act on it as well.
            e.Handled = true;
        }
    }
}
