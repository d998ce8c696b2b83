namespace Tornenor.Quote.View.DrawingTool
{
    public enum EStateType
    {
        ENoWork,
        EDrawing,
    };

    public enum EToolState
    {
        /// <summary>
        /// Tool states run from placing an object through moving and adjusting it.
        /// </summary>
        ENormal,     //Normal:lMbuttonDown made obj finish
        EMaking,        //Making obj if lMbuttonDown again then obj finish
        EContinueMaking,     //reset the all the parameters of the object,usefulf to draw the same type obj agian
        ECanMove,    //make the object can be move
        EMoving,    //moving the obj 
        ECanTurn,   //make obj can be adjusted
        ETurning    //doing the adjustment
    };

    public enum EHostType
    {
        /// <summary>
        /// Explicit values leave a gap before 200; code may depend on these numbers, so keep them.
        /// </summary>
        EHostTypeNone = -1,

        ECandlePriceType = 0, // 烛形图-价格图

        ECandleVolumeType = 1,  // 成交量

        ECandleTechnicalIndex = 2, // 技术指标

        ETrendType = 200,
    };
}
