/*
 * Names the kinds of UI controls by fixed numeric codes, Button 0 through PictureBox 7.
 */
using MelmeZo.Interfaces;
using System.Windows.Forms;

namespace MelmeZo.Controls
{
    public enum ControlType
    {
        Button = 0,
        DirListBox = 1,
        Label = 2,
        ListBox = 3,
        Menu = 4,
        Panel = 5,
        ProgressBar = 6,
        PictureBox = 7,
    }
} 
