/*
 * Pairs a display text with a value of any type; ToString returns only the text, so a list control
 * shows the text while the value travels with it.
 */
namespace  EVMETOR.UpgradeTool
{
    public class ComboBoxItem
    {
        private string _text = null;
        private object _value = null;

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
