/*
 * Wraps one value for a combo box; ToString shows the value's text, or an empty string when the
 * value is null.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 下拉框项, 显示其值.
    /// </summary>
    public class ComboItem<T>
    {
        public ComboItem(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }

        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }
}
