/*
 * Bindable holder of a class name, fund amount and percent string. Each setter stores its value
 * and then raises PropertyChanged with the property's name, even when the value is unchanged.
 */
using System.ComponentModel;

namespace WPFPieChart
{
    public class AssetClass : INotifyPropertyChanged
    {
        string myClass;
        double fund;
        string percent;

        public string Class
        {
            get { return myClass; }
            set { myClass = value;
            RaisePropertyChangeEvent("Class");
            }
        }

        public double Fund
        {
            get { return fund; }
            set { fund = value;
            RaisePropertyChangeEvent("Fund");
            }
        }

        public string Percent
        {
            get { return percent; }
            set { percent = value;
            RaisePropertyChangeEvent("Percent");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed. The name passed must match the property name
        /// for bindings to refresh.
        /// </summary>
        private void RaisePropertyChangeEvent(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
