/*
 * Holds one row of a money-transfer record for display: each property setter stores its value and
 * raises PropertyChanged with the property's name so bound views update.
 */
using GalaSoft.MvvmLight;

namespace WelreTro.ViewModel.Model
{
   public class TransferMoneyModel:ViewModelBase
    {
       /// <summary>
       /// Index is the only numeric field; the rest are strings kept exactly as assigned, with no
       /// parsing or validation, so their format is whatever the caller supplies.
       /// </summary>
       private int _index;
       private string _date;
       private string _time;
       private string _businessName;
       private string _money;
       private string _businessState;
       private string _serialNumber;
       private string _remark;
       /// <summary>
       /// Backing value for ColorFont, stored as a plain string that the class itself does not
       /// interpret.
       /// </summary>
       private string _colorFont;

       public int Index
       {
           get { return _index; }
           // Notifications are raised on every assignment, even when the value is unchanged, and
           // this holds for every setter in the class.
           set
           {
               _index = value;
               RaisePropertyChanged("Index");
           }
       }
       public string Date
       {
           get { return _date; }
           set
           {
               _date = value;
               RaisePropertyChanged("Date");
           }
       }
       public string Time
       {
           get { return _time; }
           set
           {
               _time = value;
               RaisePropertyChanged("Time");
           }
       }
       public string BusinessName
       {
           get { return _businessName; }
           set
           {
               _businessName = value;
               RaisePropertyChanged("BusinessName");
           }
       }
       public string Money
       {
           get { return _money; }
           set
           {
               _money = value;
               RaisePropertyChanged("Money");
           }
       }
       public string BusinessState
       {
           get { return _businessState; }
           set
           {
               _businessState = value;
               RaisePropertyChanged("BusinessState");
           }
       }
       public string SerialNumber
       {
           get { return _serialNumber; }
           set
           {
               _serialNumber = value;
               RaisePropertyChanged("SerialNumber");
           }
       }
       public string Remark
       {
           get { return _remark; }
           set
           {
               _remark = value;
               RaisePropertyChanged("Remark");
           }
       }
       public string ColorFont
       {
           get { return _colorFont; }
           set
           {
               _colorFont = value;
               RaisePropertyChanged("ColorFont");
           }
       }
    }
}
