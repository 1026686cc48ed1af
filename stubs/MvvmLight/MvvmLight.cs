// Stand-in for the MvvmLight library (GalaSoft.MvvmLight.dll): only the members LogTool calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Threading;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }

    public abstract class ViewModelBase : ObservableObject
    {
    }
}

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : RelayCommand<object>
    {
        /// <summary>
        /// A null canExecute is wrapped and then throws in CanExecute, whereas MvvmLight's
        /// RelayCommand treats it as always executable.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), parameter => canExecute())
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute((T)parameter);
        }
    }
}

namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void CheckBeginInvokeOnUI(Action action)
        {
            // Before Initialize the action runs on the calling thread, whereas MvvmLight throws
            // InvalidOperationException when the helper is not initialized.
            if (UIDispatcher == null || UIDispatcher.CheckAccess()) action();
            else UIDispatcher.BeginInvoke(action);
        }
    }
}

namespace GalaSoft.MvvmLight.Ioc
{
    /// <summary>
    /// A container of single instances, created on first request.
    /// </summary>
    public class SimpleIoc : ServiceLocatorImplBase
    {
        private static readonly SimpleIoc _default = new SimpleIoc();
        private readonly Dictionary<Type, Lazy<object>> _instances = new Dictionary<Type, Lazy<object>>();

        public static SimpleIoc Default
        {
            get { return _default; }
        }

        public void Register<TClass>() where TClass : class
        {
            lock (_instances)
            {
                // Activator.CreateInstance needs a parameterless constructor, whereas MvvmLight's
                // SimpleIoc fills constructor parameters from the container.
                if (!_instances.ContainsKey(typeof(TClass)))
                    _instances[typeof(TClass)] = new Lazy<object>(() => Activator.CreateInstance(typeof(TClass)));
            }
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            lock (_instances)
            {
                return _instances[serviceType].Value;
            }
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            Lazy<object> instance;
            lock (_instances)
            {
                if (!_instances.TryGetValue(serviceType, out instance)) yield break;
            }
            yield return instance.Value;
        }
    }
}
