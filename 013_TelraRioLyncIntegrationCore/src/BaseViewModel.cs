using System;
using System.ComponentModel;
using System.Windows.Input;

namespace TelraRio.LyncIntegration.Core
{
    /// <summary>
    /// Base for WPF-bound view models. Subclasses call OnPropertyChanged after changing a bound
    /// value.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Command that always reports it can run. A null action makes Execute do nothing.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private Action _action;
        
        public RelayCommand(Action action)
        {
            _action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (_action != null)
            {
                _action();
            }
        }
    }
}
