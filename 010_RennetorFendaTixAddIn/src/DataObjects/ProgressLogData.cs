/*
 * Holds the progress-log text and a scroll-lock flag for a bound view, raising PropertyChanged on
 * every set so that the display refreshes.
 */
using System;
using System.ComponentModel;

namespace Rennetor.FendaTix.AddIn.DataObjects
{
    public class ProgressLogData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private String text = null;

        public String Text
        {
            get
            {
                return text;
            }
            set
            {
                // Raises the change even when the new text equals the old, so every assignment
                // refreshes bindings.
                text = value;

                OnPropertyChanged("Text");
            }
        }

        private Boolean scrollLock = false;

        public Boolean IsScrollLocked
        {
            get
            {
                return scrollLock;
            }
            set
            {
                scrollLock = value;

                OnPropertyChanged("IsScrollLocked");
            }
        }

        protected void OnPropertyChanged(String text)
        {
            // Checks for subscribers first; with none attached, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(text));
            }
        }
    }
}
