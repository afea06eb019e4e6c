// Stand-in for TextMesh Pro: text components that hold their text, with the <link=ID>...</link> tags of
// the text read as links. Layout: a text is one line, each visible character one unit wide, starting at
// the text object's x position; FindIntersectingLink answers the link under a point of that line.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        public string linkID;
        public int linkTextfirstCharacterIndex, linkTextLength;
        public string GetLinkID() => linkID;
    }

    public class TMP_TextInfo { public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0]; }

    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public TMP_TextInfo textInfo
        {
            // Rebuilt from text on every read, unlike TextMesh Pro, which fills it when the text
            // mesh is generated.
            get
            {
                var links = new List<TMP_LinkInfo>();
                int visibles = 0, desde = 0;
                string id = null;
                foreach (Match m in Regex.Matches(text ?? "", "<[^>]*>|[^<]+|<"))
                {
                    Match l = Regex.Match(m.Value, "^<link=\"?([^\">]*)\"?>$", RegexOptions.IgnoreCase);
                    if (l.Success) { id = l.Groups[1].Value; desde = visibles; }
                    else if (Regex.IsMatch(m.Value, "^</link>$", RegexOptions.IgnoreCase) && id != null)
                    {
                        links.Add(new TMP_LinkInfo { linkID = id, linkTextfirstCharacterIndex = desde, linkTextLength = visibles - desde });
                        id = null;
                    }
                    else if (!m.Value.StartsWith("<") || m.Value == "<") visibles += m.Value.Length;
                }
                return new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        string texto = "";
        public UnityEngine.Events.UnityEvent<string> onValueChanged = new UnityEngine.Events.UnityEvent<string>();
        public string text { get => texto; set => Cambiar(ref texto, value, onValueChanged); }
    }

    public class TMP_Dropdown : Desplegable { }

    public class TMP_TextUtilities
    {
        /// <summary>
        /// Ignores the camera and the point's y: unlike TextMesh Pro's geometry test, the character
        /// comes from the x offset, one unit each.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text texto, Vector3 posicion, Camera camara)
        {
            int caracter = Mathf.Max(0, (int)Mathf.Floor(posicion.x - texto.transform.position.x));
            TMP_LinkInfo[] links = texto.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (caracter >= links[i].linkTextfirstCharacterIndex && caracter < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) return i;
            return -1;
        }
    }
}
