/*
 * Names the dialog and message box kinds by fixed numeric codes, from ColorDialog 0 through
 * InfoMessageBox 9.
 */
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    public enum FormType
    {
        ColorDialog = 0,
        ContextMenu = 1,
        FontDialog = 2,
        KeyboardDialog = 3,
        OpenDirDialog = 4,
        OpenFileDialog = 5,
        StringDictionaryDialog = 6,
        MessageBox = 7,
        StringListDialog = 8,
        InfoMessageBox = 9,
    }
} 
