/*
 * Holds a string for binding and keeps it non-null: null is stored as an empty string, and
 * PropertyChanged for "Text" fires only when the stored value actually changes.
 */
using System.ComponentModel;

namespace IxteTia.Controls
{
    public class TextModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return text; }

            set
            {
                if (value == null)
                    value = "";
                // Setting null when the text is already empty raises no event, since both resolve
                // to the same empty string.
                if (value != text)
                {
                    text = value;
                    FirePropertyChanged("Text");
                }
            }
        }


        public TextModel(string text)
        {
            if (text == null)
            {
                Text = "";
            }
            else
            {
                Text = text;
            }
        }

        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string text;
    }
}
