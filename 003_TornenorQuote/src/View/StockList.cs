/*
 * Lets the owner set a sort callback that only this class can read.
 */
namespace Tornenor.Quote.View
{
    using System;

    public sealed partial class StockList
    {
        public System.Action SortAction { private get; set; }
    }
}
