/*
 * Marker attribute with no members, placed on the indicators' integer period properties.
 */
using System;

namespace Tornenor.Indicator.Core
{
    public class IndicatorParam : Attribute
    {
    }
}
