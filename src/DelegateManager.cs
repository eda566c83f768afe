/*
 * An ICommand that forwards Execute and CanExecute to delegates given at construction, so view
 * models can expose lambdas as bindable commands.
 */
using System;
using System.Windows.Input;

namespace PropertyCardV2
{
    internal class DelegateManager : ICommand
    {
        private Action<object> _executeAction;       //执行函数
        private Func<object, bool> _canExecuteFunc;  //判断函数（用于判断执行函数能否执行）

        public event EventHandler CanExecuteChanged;

        public DelegateManager(Action<object> execute)
            : this(execute, null) { }

        //带参数的构造函数
        public DelegateManager(Action<object> execute, Func<object, bool> canExecute) //带参构造函数
        {
            // A null execute leaves both delegates unset, so the command then does nothing and is
            // always enabled.
            if (execute == null) return;
            _executeAction = execute;
            _canExecuteFunc = canExecute;
        }

        //判断能否执行
        public bool CanExecute(object parameter)
        {
            // With no predicate the command counts as always executable.
            if (_canExecuteFunc == null) return true;
            return _canExecuteFunc(parameter);
        }

        //执行函数
        public void Execute(object parameter)
        {
            if (_executeAction == null) return;
            _executeAction(parameter);
        }
    }


}
