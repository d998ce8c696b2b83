namespace WelreTro.ViewModel.Base
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// Use the <strong>mvvmlocatorproperty</strong> snippet to add ViewModels
    /// to this locator.
    /// </para>
    /// <para>
    /// You can also use Blend to do all this with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class TradeViewModelLocator
    {
        /// <summary>
        /// These view models are shared by every locator instance, so all views bound through any
        /// locator see the same objects.
        /// </summary>
        static OrderViewModel _orderViewModel;
        static TradeViewModel _tradeViewModel = null;
        static PositionViewModel _positionViewModel;
        static AssetViewModel _assetViewModel;

        /// <summary>
        /// Initializes a new instance of the TradeViewModelLocator class.
        /// </summary>
        public TradeViewModelLocator()
        {
            // Each Create call only builds a missing view model, so constructing another locator
            // keeps existing instances.
            CreateOrder();
            CreateTrade();
            CreatePosition();
            CreateAsset();
        }

        /// <summary>
        /// Reset is called on each shared view model in place; the instances are kept, unlike the
        /// Clear methods, which drop them.
        /// </summary>
        public static void Reset()
        {
            // Reading the static property creates the view model first if it was cleared, so Reset
            // never hits a null.
            OrderStatic.Reset();
            TradeStatic.Reset();
            PositionStatic.Reset();
            AssetStatic.Reset();
        }
        
        #region 委托下单模块
        /// <summary>
        /// Gets the Order static.
        /// </summary>
        /// <value>The Order static.</value>
        public static OrderViewModel OrderStatic
        {
            get
            {
                // Lazy creation lets a cleared view model come back on the next read; bindings
                // holding the old instance keep it until they rebind.
                if (_orderViewModel == null)
                {
                    CreateOrder();
                }
                return _orderViewModel;
            }
        }

        /// <summary>
        /// Gets the Order.
        /// </summary>
        /// <value>The Order.</value>
        public OrderViewModel Order
        {
            // The instance property exists so XAML can bind through a locator resource; it always
            // returns the shared static.
            get
            {
                return OrderStatic;
            }
        }

        /// <summary>
        /// Clears the Order.
        /// </summary>
        public static void ClearOrder()
        {
            // Dropping the reference forces a fresh OrderViewModel on the next access.
            _orderViewModel = null;
        }

        /// <summary>
        /// Creates the Order.
        /// </summary>
        private static void CreateOrder()
        {
            if (_orderViewModel == null)
            {
                _orderViewModel = new OrderViewModel();
            }
        }
        #endregion

        #region 实时委托
        /// <summary>
        /// Gets the Trade static.
        /// </summary>
        /// <value>The Trade static.</value>
        public static TradeViewModel TradeStatic
        {
            get
            {
                // Same lazy rule as the order view model; not guarded against concurrent first
                // access.
                if (_tradeViewModel == null)
                    CreateTrade();

                return _tradeViewModel;
            }
        }

        /// <summary>
        /// Gets the Trade.
        /// </summary>
        /// <value>The Trade.</value>
        public TradeViewModel Trade
        {
            get
            {
                return TradeStatic;
            }
        }

        /// <summary>
        /// Clears the Trade.
        /// </summary>
        public static void ClearTrade()
        {
            // After clearing, the next TradeStatic read builds a new instance.
            _tradeViewModel = null;
        }

        /// <summary>
        /// Creates the Trade.
        /// </summary>
        private static void CreateTrade()
        {
            if (_tradeViewModel == null)
            {
                _tradeViewModel = new TradeViewModel();
            }
        }
        #endregion

        #region 持仓
        /// <summary>
        /// Gets the Position static.
        /// </summary>
        /// <value>The Position static.</value>
        public static PositionViewModel PositionStatic
        {
            get
            {
                // Recreated on demand after ClearPosition.
                if (_positionViewModel == null)
                    CreatePosition();

                return _positionViewModel;
            }
        }

        /// <summary>
        /// Gets the Position.
        /// </summary>
        /// <value>The Position.</value>
        public PositionViewModel Position
        {
            get
            {
                return PositionStatic;
            }
        }

        /// <summary>
        /// Clears the Position.
        /// </summary>
        public static void ClearPosition()
        {
            // After clearing, the next PositionStatic read builds a new instance.
            _positionViewModel = null;
        }

        /// <summary>
        /// Creates the Position.
        /// </summary>
        private static void CreatePosition()
        {
            if (_positionViewModel == null)
            {
                _positionViewModel = new PositionViewModel();
            }
        }
        #endregion

        #region 实时资金
        /// <summary>
        /// Gets the Asset static.
        /// </summary>
        /// <value>The Asset static.</value>
        public static AssetViewModel AssetStatic
        {
            get
            {
                // Recreated on demand after ClearAsset.
                if (_assetViewModel == null)
                    CreateAsset();

                return _assetViewModel;
            }
        }

        /// <summary>
        /// Gets the Asset.
        /// </summary>
        /// <value>The Asset.</value>
        public AssetViewModel Asset
        {
            get
            {
                return AssetStatic;
            }
        }

        /// <summary>
        /// Clears the Asset.
        /// </summary>
        public static void ClearAsset()
        {
            // After clearing, the next AssetStatic read builds a new instance.
            _assetViewModel = null;
        }

        /// <summary>
        /// Creates the Asset.
        /// </summary>
        private static void CreateAsset()
        {
            if (_assetViewModel == null)
            {
                _assetViewModel = new AssetViewModel();
            }
        }

        #endregion    
    }
}
