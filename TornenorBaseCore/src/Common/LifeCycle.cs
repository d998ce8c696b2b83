/*
 * Attribute giving a class a LifeCycleType. It is allowed only on classes and is inherited by
 * subclasses of the marked class.
 */
using System;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 标注类的生命周期.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class LifeCycle : Attribute
    {
        public LifeCycle(LifeCycleType cycleType)
        {
            CycleType = cycleType;
        }

        public LifeCycleType CycleType { get; private set; }
    }
}
