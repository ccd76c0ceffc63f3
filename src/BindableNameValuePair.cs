/*
 * Holds an attribute/value string pair for binding through INotifyPropertyChanged, and each setter
 * raises PropertyChanged even when the new value equals the old one.
 */
using System.ComponentModel;

namespace Renlerio.Core.Utility {
    public class BindableNameValuePair : INotifyPropertyChanged {
        private string? _attribute;
        private string? _value;

        public string? Attribute { get => _attribute; set { _attribute = value; OnPropertyChanged(nameof(Attribute)); } }

        public string? Value { get => _value; set { _value = value; OnPropertyChanged(nameof(Value)); } }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
