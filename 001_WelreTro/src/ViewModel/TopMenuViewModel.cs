using GalaSoft.MvvmLight;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 顶部菜单的数据：当前行情界面所显示的证券代码
    /// </summary>
    public class TopMenuViewModel : ViewModelBase
    {
        private string _stockCode;

        public string StockCode
        {
            get
            {
                return _stockCode;
            }
            set
            {
                _stockCode = value;
                RaisePropertyChanged("StockCode");
            }
        }
    }
}
