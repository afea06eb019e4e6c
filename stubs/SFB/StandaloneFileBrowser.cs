// Stand-in for StandaloneFileBrowser's OS folder dialog: answers with the folder the host's user gave
// (Respuestas), or with none.
using System.Collections.Generic;

namespace SFB
{
    public class StandaloneFileBrowser
    {
        public static readonly Queue<string> Respuestas = new Queue<string>();
        public static string[] OpenFolderPanel(string titulo, string carpeta, bool varias) =>
            Respuestas.Count > 0 ? new[] { Respuestas.Dequeue() } : new string[0];
    }
}
