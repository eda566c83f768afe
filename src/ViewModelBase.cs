/*
 * Lets bound views learn that a view model property changed: a subclass calls RaisePropertyChanged
 * with the property's exact name after setting its value.
 */
using System.ComponentModel;

namespace PropertyCardV2
{
    /// <summary>
    /// 视图模型基类，通知界面属性已变更
    /// </summary>
    class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性变更
        /// </summary>
        /// <param name="propertyName">属性名</param>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
