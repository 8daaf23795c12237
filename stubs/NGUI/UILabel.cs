// Stand-in for NGUI's UILabel: a widget showing a text exactly as it was set (colour markup included).
public class UILabel : UIWidget
{
    public string text = "";
}
