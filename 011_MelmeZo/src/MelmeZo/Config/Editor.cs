/*
 * Routes a string setting to the dialog that matches its editor type and returns that dialog's
 * result. NONE returns the input unchanged, and only FILE uses the search pattern. The
 * two-argument form passes "*.*" as the pattern.
 */
namespace MelmeZo.Config
{ 
    public class Editor
    { 
        public enum TYP
        { 
            NONE, 
            KEYBOARD, 
            DIR,    
            FILE    
        } 
        
        public static string Show(string value, TYP Editor, string SearchPattern)
        {
            switch (Editor)
            {
                case TYP.DIR:
                    return Forms.OpenDirDialog.Show(value);    
                case TYP.FILE:
                    return Forms.OpenFileDialog.Show(SearchPattern, value);    
                case TYP.KEYBOARD:
                    return Forms.KeyboardDialog.Show(value);    
            }
            return value; 
        } 
        public static string Show(string value, TYP Editor)
        { 
            return Show(value, Editor, "*.*"); 
        } 
    } 
} 
