// Replacement for the SimpleFileBrowser plug-in: the dialog prints its title and initial path
// and reads the chosen folder as one line from standard input.
using System.Collections;
using System.IO;
using UnityEngine;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode
        {
            Folders
        }

        public static bool IsOpen { get; private set; }
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }

        public static IEnumerator WaitForSaveDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string saveButtonText)
        {
            return Wait(initialPath, title);
        }

        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection, string initialPath, string initialFilename, string title, string loadButtonText)
        {
            return Wait(initialPath, title);
        }

        /// <summary>
        /// Everything runs in the first step, so the caller resumes in the same frame, unlike the
        /// plug-in, which waits until its dialog closes.
        /// </summary>
        static IEnumerator Wait(string initialPath, string title)
        {
            IsOpen = true;
            Debug.Log(title + " " + initialPath);
            string folder = Engine.input.ReadLine()?.Trim();
            IsOpen = false;
            Success = folder != null && Directory.Exists(folder);
            Result = new[] { folder };
            yield break;
        }
    }
}
