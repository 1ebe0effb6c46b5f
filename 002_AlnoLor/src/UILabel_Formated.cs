/// <summary>
/// A label that shows the text it is given through TextFormat ("{0}" shows it as it is). The text
/// is formatted once per change, before the frame is drawn.
/// </summary>
public class UILabel_Formated : UILabel
{
    public string TextFormat = "{0}";

    private string shownText;

    void LateUpdate()
    {
        if (text != shownText)
        {
            shownText = string.Format(TextFormat, text);
            text = shownText;
        }
    }
}
