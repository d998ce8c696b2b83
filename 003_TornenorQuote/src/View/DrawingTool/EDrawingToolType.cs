namespace Tornenor.Quote.View.DrawingTool
{
    public enum EDrawingToolType
    {
        /// <summary>
        /// Entries before ELine are commands, not shapes; inserting members shifts every later
        /// value.
        /// </summary>
        ENone,			//None
        EBackStep,		//Only can back one step
        EDeleteAll,	//Delete all obj
        ESave,			//Save the changgings


        ELine,				//Line
        EStraightLine,		//straight line
        EArc,				//arc
        EArrowUp,			//arrowup
        EArrowDown,		//arrowdown
        EText,				//Text
        ERectangle,			//Rectangle
        ECircle,			//Circle
        EParallelLine,		//parallelline
        EStopSpeed,		//stop and go
        EGann,				//gann
        EGoldCut,			// gold cut
        EWave,				//wave
        EPercent,			//Percent
        ELinearA,			//A
        ELinearB,			//B
        ELinearC,			//C
        ECycle,			//cycle
        EFibonacci,		//fibonacci
        EHand			//hand
    };
}
