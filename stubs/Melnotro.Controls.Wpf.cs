// Stand-in for the maker's shared WPF controls library: the message box and the view model base.
// Headless, the message box writes caption and text to standard error.
using System;
using System.ComponentModel;

namespace Melnotro.Controls.Wpf
{
    public static class MessageBox
    {
        public static void ShowError(string text, string caption)
        {
            Console.Error.WriteLine("{0}: {1}", caption, text);
        }
    }
}

namespace Melnotro.Controls.Wpf.Dialogs
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
