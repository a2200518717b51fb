using UnityEngine;
using UnityEngine.UI;

// Мировая позиция буквы слова в тексте (текст от верхнего левого угла, буквы одной ширины)
public class GetLetterPosition : MonoBehaviour {

	private const float LETTER_WIDTH = 0.5f;	// в долях размера шрифта
	private const float LINE_HEIGHT = 1.2f;		// в долях размера шрифта

	public Vector3 GetPosition(Text text, string word, int offset)
	{
		RectTransform rect = text.GetComponent<RectTransform>();
		float letterWidth = text.fontSize * LETTER_WIDTH;
		float lineHeight = text.fontSize * LINE_HEIGHT;
		int lettersInLine = Mathf.Max(1, (int)(rect.rect.width / letterWidth));
		int letterIndex = text.text.IndexOf(word, System.StringComparison.Ordinal) + offset;

		int line = 0;
		int column = 0;
		for (int i = 0; i < letterIndex; i++) {
			column++;
			if (text.text[i] == '\n' || column == lettersInLine) {
				line++;
				column = 0;
			}
		}

		Vector3 localPosition = new Vector3(rect.rect.xMin + (column + 0.5f) * letterWidth,
		                                    rect.rect.yMax - (line + 0.5f) * lineHeight, 0f);
		return rect.TransformPoint(localPosition);
	}
}
