using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a description popup while the pointer is over a word that belongs to a keyword phrase in
/// this text.
/// </summary>
public class KeywordHighlighter : MonoBehaviour, IPointerMoveHandler
{
    public TMP_Text tmpText;
    public KeywordPopup keywordPopup;

    List<string> keywords = new List<string>()
    {
        "Câm lặng",
        "Xuất huyết",
        "Choáng",
        "Khiên phép",
        "Săn lùng",
        "Khiên ảo",
        "Quăng",
        "Hiệu triệu",
        "Thanh tẩy"
    };

    /// <summary>
    /// Index-aligned with keywords: each description sits at the same position as its keyword.
    /// </summary>
    List<string> keywordsDescription = new List<string>()
    {
        "Không thể triển khai lá phép",
        "Mất máu tương đương với số cộng dồn vào đầu mỗi vòng",
        "Đơn vị này sẽ không thể tham chiến",
        "Chặn hiệu ứng của đối phương",
        "Đánh dấu 1 đơn vị",
        "Chặn sát thương từ phía người chơi",
        "Bỏ lá trên tay",
        "Gọi tướng đồng minh để tham chiến",
        "Xóa bỏ các hiệu ứng bất lợi cho các đơn vị đồng minh"
    };

    public void OnPointerMove(PointerEventData eventData)
    {
        // Get the index of the word at the mouse position.
        int wordIndex = TMP_TextUtilities.FindIntersectingWord(tmpText, eventData.position, null);

        // Only handle mouse enter if the word index is valid.
        if (wordIndex != -1 && wordIndex < tmpText.textInfo.wordCount)
        {
            // Multi-word keywords are split by TextMeshPro, so only one word of the phrase is
            // under the cursor.
            string wordUnderCursor = tmpText.textInfo.wordInfo[wordIndex].GetWord();
            string completeText = tmpText.text;

            // Check if the word under the cursor is a keyword.
            foreach (string phrase in keywords)
            {
                // Matches when the phrase appears anywhere in the text and the hovered word is
                // part of it; the first such phrase in list order wins.
                if (completeText.Contains(phrase) && phrase.Contains(wordUnderCursor))
                {
                    // Handle the hover event here.
                    // Perform additional actions based on the hover event.

                    if (keywordPopup != null)
                    {
                        // Offset 25 units upward so the popup sits above the pointer.
                        keywordPopup.transform.position = eventData.position + Vector2.up * 25;
                        keywordPopup.SetText(phrase + ": " + keywordsDescription[keywords.FindIndex(t => t == phrase)]);
                    }

                    // Returning skips the reset below, so the popup stays visible.
                    return; // Exit the loop after handling the hover event.
                }
            }

            if (keywordPopup != null)
            {
                keywordPopup.ResetText(); return;
            }
        }
        else if (keywordPopup != null)
        {
            keywordPopup.ResetText();
        }
    }
}
