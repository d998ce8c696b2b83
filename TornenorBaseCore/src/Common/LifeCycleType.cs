/*
 * The three lifetimes a LifeCycle attribute can give a class.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 对象的生命周期.
    /// </summary>
    public enum LifeCycleType
    {
        Singleton,
        SingleGlobal,
        ApplicationScope
    }
}
