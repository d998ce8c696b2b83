/*
 * Marks a class as an indicator with a display name and a primary flag; BBI passes true, BIAS and
 * CCI false.
 */
using System;

namespace Tornenor.Indicator.Core
{
    public class IndicatorAttribute : Attribute
    {
        public string Name { get; private set; }

        public bool IsPrimary { get; private set; }

        public IndicatorAttribute(string name, bool isPrimary = false)
        {
            Name = name;
            IsPrimary = isPrimary;
        }
    }
}
