/// <summary>
/// Contract for objects whose text is set with SetText and read with GetText.
/// </summary>
interface IBoard
{
	void SetText(string str);

	string GetText();
}
