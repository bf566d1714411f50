// Stand-in for TextMeshPro: text components with a plain fixed-size character layout.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TMP_Text : Graphic
{
    /// <summary>
    /// Layout here uses fixed 18 x 36 cells, unlike TextMeshPro, which measures each character from
    /// its font.
    /// </summary>
    internal const float CharWidth = 18, LineHeight = 36;   // every character takes one cell
    [field: SerializeField] public string text { get; set; } = "";
    readonly TMP_TextInfo info = new();

    // Laid out afresh from the text and the rect's width whenever asked.
    public TMP_TextInfo textInfo => info.Layout(text ?? "", System.Math.Max(1, (int)(((RectTransform)transform).sizeDelta.x / CharWidth)));
    public void ForceMeshUpdate() => _ = textInfo;
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_InputField : Behaviour
{
    [field: SerializeField] public string text { get; set; } = "";
}

public struct TMP_WordInfo
{
    internal string word;
    public string GetWord() => word;
}

public class TMP_TextInfo
{
    public int lineCount;
    public int wordCount;
    public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
    internal readonly Dictionary<(int line, int col), int> wordAt = new();

    static bool InWord(char c) => char.IsLetterOrDigit(c) || c == '-' || c == '\''
        || char.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;

    // Wraps at spaces to the given columns; words are runs of letters and digits.
    internal TMP_TextInfo Layout(string text, int cols)
    {
        var words = new List<string>();
        wordAt.Clear();
        int line = 0, col = 0, word = -1;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\n')
            {
                line++;
                col = 0;
                word = -1;
                continue;
            }
            if (!char.IsWhiteSpace(c) && (i == 0 || char.IsWhiteSpace(text[i - 1])))
            {
                int len = text.IndexOfAny(new[] { ' ', '\t', '\n' }, i);
                len = (len < 0 ? text.Length : len) - i;
                if (col > 0 && col + len > cols)
                {
                    line++;   // the whole space-separated run moves to the next line
                    col = 0;
                }
            }
            if (col >= cols)
            {
                line++;
                col = 0;
            }
            if (InWord(c))
            {
                if (word < 0)
                {
                    word = words.Count;
                    words.Add("");
                }
                words[word] += c;
                wordAt[(line, col)] = word;
            }
            else
            {
                word = -1;
            }
            col++;
        }
        lineCount = text.Length == 0 ? 0 : line + 1;
        wordCount = words.Count;
        wordInfo = words.Select(w => new TMP_WordInfo { word = w }).ToArray();
        return this;
    }
}

public static class TMP_TextUtilities
{
    // The index of the word whose character cell holds the point, or -1.
    public static int FindIntersectingWord(TMP_Text text, Vector3 position, Camera camera)
    {
        // The camera argument is unused in this stub, and the point is read in world units.
        // TextMeshPro uses the camera to map a screen point onto the text's plane.
        TMP_TextInfo info = text.textInfo;
        var rt = (RectTransform)text.transform;
        Vector3 scale = rt.lossyScale, p = rt.position;
        float left = p.x - rt.pivot.x * rt.sizeDelta.x * scale.x;
        float top = p.y + (1 - rt.pivot.y) * rt.sizeDelta.y * scale.y;
        float x = (position.x - left) / (TMP_Text.CharWidth * scale.x), y = (top - position.y) / (TMP_Text.LineHeight * scale.y);
        if (x < 0 || y < 0 || float.IsNaN(x) || float.IsNaN(y))
        {
            return -1;
        }
        return info.wordAt.TryGetValue(((int)y, (int)x), out int word) ? word : -1;
    }
}
