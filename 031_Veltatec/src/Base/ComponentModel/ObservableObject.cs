using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Veltatec.Base.ComponentModel
{
    /// <summary>
    /// Base para ViewModels com suporte a INotifyPropertyChanged.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifica que uma propriedade mudou.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional reads the handler once, so it is not null when invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Define o valor de uma propriedade e notifica se mudou.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so an equal value raises no event. Value types are boxed for the
            // comparison.
            if (Equals(field, value)) return false;
            // The field is assigned before notifying, so handlers read the new value.
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
