/*
 * Holds one name/value pair of strings. Both properties are plain get/set with no change
 * notification, validation or other logic.
 */
namespace WelreTro.ViewModel.Model
{
    public class EntrustProp
    {
        private string _name;
        private string _value;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
