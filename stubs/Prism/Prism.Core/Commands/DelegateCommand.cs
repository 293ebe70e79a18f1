// Stand-in for Prism.Core (Prism.Commands), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// CanExecuteChanged is raised only by RaiseCanExecuteChanged, posted to the SynchronizationContext
    /// captured at construction when raised from another thread. Execute does not consult CanExecute.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// Null delegates are stored unchecked here and fail only when called; Prism's constructor
        /// throws ArgumentNullException for a null execute or canExecute delegate.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        /// <summary>
        /// This stub rejects neither null delegates nor a non-nullable value type for T, unlike
        /// Prism, whose constructor throws ArgumentNullException and InvalidCastException for them.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute(T parameter) => _executeMethod(parameter);

        public bool CanExecute(T parameter) => _canExecuteMethod(parameter);

        protected override void Execute(object parameter) => Execute((T)parameter);

        protected override bool CanExecute(object parameter) => CanExecute((T)parameter);
    }

    /// <summary>Executes every registered command; can execute when all registered commands can.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// This stub accepts the same command twice and accepts this composite itself; Prism throws
        /// InvalidOperationException in both cases.
        /// </summary>
        public virtual void RegisterCommand(ICommand command)
        {
            lock (_registeredCommands)
                _registeredCommands.Add(command);
            command.CanExecuteChanged += (s, e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool CanExecute(object parameter)
        {
            lock (_registeredCommands)
                return _registeredCommands.Count > 0 && _registeredCommands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            List<ICommand> commands;
            lock (_registeredCommands)
                commands = _registeredCommands.ToList();
            foreach (var command in commands)
                command.Execute(parameter);
        }
    }
}
