/*
 * Base class that raises PropertyChanged for a named property so that bound views refresh.
 */
using System.ComponentModel;
// ReSharper disable CheckNamespace

namespace WelreTro.Core
{
    /// <summary>
    /// 实现通知UI接口
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(null == handler)
                return;
            PropertyChangedEventArgs ea = new PropertyChangedEventArgs(propertyName);
            handler.Invoke(this, ea);
        }
    }
}
