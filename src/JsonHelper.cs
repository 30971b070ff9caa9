/// <summary>
/// Pretty-prints a JSON string in one scan, inserting whitespace as it goes: a space after each
/// colon, a newline plus the current tab indent after each comma and each opening bracket, and a
/// newline with one less tab before each closing bracket. A flag tracks whether the scan is inside
/// a quoted string, flipping on each quote that is not preceded by a backslash, so punctuation
/// inside strings is left unchanged. For example, {"a":1} becomes {, then a tab and "a": 1, then }
/// on its own line.
/// </summary>
public class JsonHelper
{
	protected const char PP_IDENT_CHAR = '\t';

	protected const int PP_IDENT_COUNT = 1;

	protected const char CHAR_CURLY_OPEN = '{';

	protected const char CHAR_CURLY_CLOSED = '}';

	protected const char CHAR_SQUARED_OPEN = '[';

	protected const char CHAR_SQUARED_CLOSED = ']';

	protected const char CHAR_COLON = ':';

	protected const char CHAR_COMMA = ',';

	protected const char CHAR_QUOTE = '"';

	protected const char CHAR_ESCAPE = '\\';

	protected const char CHAR_NL = '\n';

	protected const string STRING_SPACE = " ";

	public static string FormatJson(string jsonString)
	{
		string text = string.Empty;
		for (int i = 0; i < 1; i++)
		{
			text += '\t';
		}
		bool flag = false;
		string text2 = string.Empty;
		for (int j = 0; j < jsonString.Length; j++)
		{
			switch (jsonString[j])
			{
			case ':':
				if (!flag)
				{
					jsonString = jsonString.Insert(j + 1, " ");
				}
				break;
			case '"':
				if (j == 0 || jsonString[j - 1] != '\\')
				{
					flag = !flag;
				}
				break;
			case ',':
				if (!flag)
				{
					jsonString = jsonString.Insert(j + 1, "\n" + text2);
				}
				break;
			case '[':
			case '{':
				if (!flag)
				{
					text2 += text;
					jsonString = jsonString.Insert(j + 1, "\n" + text2);
				}
				break;
			case ']':
			case '}':
				if (!flag)
				{
					text2 = text2.Substring(0, text2.Length - text.Length);
					jsonString = jsonString.Insert(j, "\n" + text2);
					j += text2.Length + 1;
				}
				break;
			}
		}
		return jsonString;
	}
}
