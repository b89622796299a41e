/*
 * Command that runs the given action; it can always execute.
 */
using System;
using System.Windows.Input;

namespace SelviRex.Commands
{
    /// <summary>
    /// Wraps a parameterless action as an ICommand. CanExecute is always true and the command
    /// parameter is ignored. CanExecuteChanged discards its handlers, because the state never
    /// changes.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute();
        }
    }
}
