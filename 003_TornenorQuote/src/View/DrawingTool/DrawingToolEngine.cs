/*
 * Manages the chart drawing tools (lines, arcs, shapes, text, Fibonacci, regression and similar)
 * shown over candle canvases. Mouse events come in through MouseDown, MouseMove and MouseUp, which
 * move StateType and the current tool's ToolState between idle, making, moving and turning. Tool
 * anchors are kept as time and value pairs and are converted to pixels through the
 * CandleCanvasBase found in HostObjectList for the tool's host type. DrawCanvas paints, for one
 * canvas, the tools that match CurCode and that host. Tools and the default pen are written to
 * application Settings on save and rebuilt by LoadConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;

using Tornenor.Quote.Properties;
using Tornenor.Quote.View.Candle;
using Tornenor.Quote.View.DrawingTool.Tools;

namespace Tornenor.Quote.View.DrawingTool
{
    public class DrawingToolEngine
    {
        /// <summary>
        /// Created on the first GetInstance call and reused after that. The constructor is public,
        /// so other instances can still be built next to this one.
        /// </summary>
        private static DrawingToolEngine _instance;

        /// <summary>
        /// ENoWork means presses hit-test and select existing tools. EDrawing means a press creates
        /// a tool, or that a selected tool is being moved or reshaped.
        /// </summary>
        public EStateType StateType { get; set; }
        public EDrawingToolType ToolType { get; set; }
        /// <summary>
        /// Host type given to newly created tools, and the only host in which MouseDown hit-tests
        /// existing tools.
        /// </summary>
        public EHostType CurHostType { get; set; }
        /// <summary>
        /// Tools are tagged with this code when created. Hit-testing and drawing skip every tool
        /// whose Code differs.
        /// </summary>
        public string CurCode { get; set; }
        /// <summary>
        /// Maps each host type to its canvas. Most lookups here use the indexer with no ContainsKey
        /// check, so a tool's host must be registered before that tool is drawn, moved or
        /// converted.
        /// </summary>
        public Dictionary<EHostType, FrameworkElement> HostObjectList { get; set; }
        public FrameworkElement CursorObject { get; set; }
        public BaseTool CurTool { get; set; }
        public List<BaseTool> DrawingToolList { get; set; }
        /// <summary>
        /// Set by MouseDown when a press lands on an existing tool. Cleared at the start of every
        /// press and after each context menu action.
        /// </summary>
        public bool IsHitTool { get; set; }
        /// <summary>
        /// The pixel press point and the tool's anchors as they were at that press. DealMoveTool
        /// offsets these saved anchors, not the live ones, so a drag does not drift as it builds
        /// up.
        /// </summary>
        public Point MoveStartPoint { get; set; }
        public Int64 MoveStartTime { get; set; }
        public double MoveStartNumValue { get; set; }
        public Int64 MoveEndTime { get; set; }
        public double MoveEndNumValue { get; set; }

        /// <summary>
        /// Pen defaults loaded from and saved to Settings.CurSetPen as "color-thickness-dash".
        /// </summary>
        public String PenColor { get; set; }
        public double PenThickness { get; set; }
        public String PenDashArray { get; set; }

        /// <summary>
        /// Replaced on every DrawCanvas call, so it holds the clip rectangle of the canvas painted
        /// most recently. It stays null until the first paint.
        /// </summary>
        public RectangleGeometry RectClipCanvas;

        public static DrawingToolEngine GetInstance()
        {
            return _instance ?? (_instance = new DrawingToolEngine());
        }

        /// <summary>
        /// Starts idle with no tool selected, on the candle price host, with empty tool and host
        /// collections.
        /// </summary>
        public DrawingToolEngine()
        {
            CurHostType = EHostType.ECandlePriceType;
            StateType = EStateType.ENoWork;
            ToolType = EDrawingToolType.ENone;

            DrawingToolList = new List<BaseTool>();
            HostObjectList = new Dictionary<EHostType, FrameworkElement>();
        }

        /// <summary>
        /// With no saved pen, falls back to red, thickness 1 and no dash pattern. Otherwise the
        /// saved value is split on '-'. For example "#ff0000-2-" gives color "#ff0000", thickness 2
        /// and an empty dash array.
        /// </summary>
        public void LoadConfig()
        {
            if (string.IsNullOrEmpty(Settings.Default.CurSetPen))
            {
                PenColor = "#ff0000";
                PenThickness = 1;
                PenDashArray = "";
            }
            else
            {
                var config = Settings.Default.CurSetPen;
                var arry = config.Split('-');
                PenColor = arry[0];
                PenThickness = double.Parse(arry[1]);
                PenDashArray = arry[2];
            }
            // Saved tools are one comma-separated string with one entry per tool. The tool class
            // is chosen by a substring of the entry, and the whole entry is passed to DeSave to
            // restore it.
            var temp = Settings.Default.DrawingTool;
            var temps = temp.Split(',');
            foreach (var tt in temps)
            {
                BaseTool t = null;
                // The order of these tests matters. "ELinearA", "ELinearB" and "ELinearC" all
                // contain "ELine", so the plain line test has to run last, or regression entries
                // would be rebuilt as LineTool.
                if (tt.Contains("EStraightLine"))
                {
                    t = new StraightLineTool();
                }
                else if (tt.Contains("EArc"))
                {
                    t = new ArcTool();
                }
                else if (tt.Contains("EArrowUp") || tt.Contains("EArrowDown"))
                {
                    t = new ImageTool();
                }
                else if (tt.Contains("EText"))
                {
                    t = new TextTool();
                }
                else if (tt.Contains("ERectangle"))
                {
                    t = new RectangleTool();
                }
                else if (tt.Contains("ECircle"))
                {
                    t = new EllipseTool();
                }
                else if (tt.Contains("EParallelLine"))
                {
                    t = new ParallelLineTool();
                }
                else if (tt.Contains("EStopSpeed"))
                {
                    t = new StopSpeedLineTool();
                }
                else if (tt.Contains("EGann"))
                {
                    t = new GannTool();
                }
                else if (tt.Contains("EGoldCut"))
                {
                    t = new GoldCutLineTool();
                }
                else if (tt.Contains("EWave"))
                {
                    t = new WaveLineTool();
                }
                else if (tt.Contains("EPercent"))
                {
                    t = new PercentLineTool();
                }
                else if (tt.Contains("ELinearA") || tt.Contains("ELinearB") || tt.Contains("ELinearC"))
                {
                    t = new LinearRegressionTool();
                }
                else if (tt.Contains("ECycle"))
                {
                    t = new CycleLineTool();
                }
                else if (tt.Contains("EFibonacci"))
                {
                    t = new FibonacciLineTool();
                }
                else if (tt.Contains("ELine"))
                {
                    t = new LineTool();
                }
                // Entries that match no known marker (an empty string, for example) are silently
                // dropped.
                if (t != null)
                {
                    t.DeSave(tt);
                    DrawingToolList.Add(t);
                }
            }
        }

        /// <summary>
        /// Accepts either an enum name or its integer text. "ETrendType" maps by name, and "2" is
        /// cast to (EHostType)2 with no range check. Text that is neither falls back to the price
        /// host.
        /// </summary>
        public EHostType GetHostType(string type)
        {
            if (type == "ECandlePriceType") return EHostType.ECandlePriceType;
            if (type == "ECandleVolumeType") return EHostType.ECandleVolumeType;
            if (type == "ECandleTechnicalIndex") return EHostType.ECandleTechnicalIndex;
            if (type == "ETrendType") return EHostType.ETrendType;

            int t = 0;
            if (int.TryParse(type, out t))
            {
                return (EHostType)t;
            }
            else
            {
                return EHostType.ECandlePriceType;
            }
        }

        /// <summary>
        /// Reads the clip rectangle stored by the last DrawCanvas, so it can only be called after
        /// at least one paint.
        /// </summary>
        public Rect GetDrawClipRect()
        {
            return RectClipCanvas.Rect;
        }

        /// <summary>
        /// With no tool selected or the tool idle, the cursor reflects the engine state: pen while
        /// drawing, arrow otherwise. Otherwise it follows ToolState: pen while making, hand over or
        /// during a move, I-beam over or during a control-point drag. CursorObject must be assigned
        /// before any mouse handler runs.
        /// </summary>
        public void SetCursor()
        {
            if (CurTool == null || CurTool.ToolState == EToolState.ENormal)
            {
                if (StateType == EStateType.EDrawing)
                {
                    CursorObject.Cursor = Cursors.Pen;
                }
                else
                {
                    CursorObject.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                if (CurTool.ToolState == EToolState.EMaking)
                {
                    CursorObject.Cursor = Cursors.Pen;
                }
                else if (CurTool.ToolState == EToolState.EMoving ||
                    CurTool.ToolState == EToolState.ECanMove)
                {
                    CursorObject.Cursor = Cursors.Hand;
                }
                else if (CurTool.ToolState == EToolState.ETurning ||
                    CurTool.ToolState == EToolState.ECanTurn)
                {
                    CursorObject.Cursor = Cursors.IBeam;
                }
            }
        }

        public void ShowToolAssistant()
        {
            // Keeps at most one assistant window open. A second call while one is open does
            // nothing.
            int selCnt = System.Windows.Application.Current.Windows.OfType<DrawingToolAssistant>().Count();
            if (selCnt == 0)
            {
                DrawingToolAssistant win = new DrawingToolAssistant();
                win.Owner = System.Windows.Application.Current.MainWindow;
                var pos = System.Windows.Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                // The window is placed 85 by 75 pixels from the main window's top-left corner in
                // screen coordinates. Its tool selection is routed to SetDrawingToolType.
                win.Left = pos.X + 85;
                win.Top = pos.Y + 75;
                win.Show();
                win.SelectToolEvent += SetDrawingToolType;
            }
        }

        /// <summary>
        /// 设置工具栏按钮是否可用
        /// </summary>
        /// <param name="flag"></param>
        public void SetToolAssistantEnable(bool flag)
        {
            // Any exception while enabling or disabling the assistant windows is swallowed.
            try
            {
                foreach (var w in Application.Current.Windows.OfType<DrawingToolAssistant>())
                {
                    if (w != null)
                    {
                        w.SetEnable(flag);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the pen editor modally, filled with the selected tool's pen and name. CurTool must
        /// be non-null.
        /// </summary>
        public void ShowToolSet()
        {
            int selCnt = System.Windows.Application.Current.Windows.OfType<DrawingToolSet>().Count();
            if (selCnt == 0)
            {
                DrawingToolSet win = new DrawingToolSet();
                win.Owner = System.Windows.Application.Current.MainWindow;

                win.SetPenInfo(CurTool.PenColor, CurTool.PenThickness, CurTool.PenDashArray, CurTool.ToolName);
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Converts a time and value anchor to pixels on the host's canvas. The host must be
        /// registered and must be a CandleCanvasBase.
        /// </summary>
        public Point GetPointFromValue(EHostType hostType, Int64 time, double numValue)
        { 
            CandleCanvasBase myEle = HostObjectList[hostType] as CandleCanvasBase;
            Point ret = new Point(myEle.GetPosXFromDate(time), myEle.GetPosYFromPrice(numValue));
            return ret;
        }

        /// <summary>
        /// Handles toolbar commands. Clear-all, undo, and save act at once. Any other value picks
        /// the tool type for the next press.
        /// </summary>
        public void SetDrawingToolType(EDrawingToolType type)
        {
            if (type == EDrawingToolType.EDeleteAll)//全部清除
            {
                // Each tool's Clear runs before the list is emptied, and every host repaints,
                // since tools may sit on any canvas.
                foreach (var t in DrawingToolList)
                {
                    t.Clear();
                }
                DrawingToolList.Clear();

                foreach (var t in HostObjectList.Values)
                {
                    t.InvalidateVisual();
                }
                StateType = EStateType.ENoWork;
                ToolType = EDrawingToolType.ENone;
            }
            else if (type == EDrawingToolType.EBackStep)//后退一步
            {
                // Undo removes the most recently added tool. MouseDown appends each new tool, so
                // this is the last one created, whatever its code or host. An empty list is a
                // no-op.
                if (DrawingToolList.Count > 0)
                {
                    var tool = DrawingToolList[DrawingToolList.Count - 1];
                    tool.Clear();
                    DrawingToolList.Remove(tool);
                    if (HostObjectList.ContainsKey(tool.HostType))
                    {
                        HostObjectList[tool.HostType].InvalidateVisual();
                    }
                    StateType = EStateType.ENoWork;
                    ToolType = EDrawingToolType.ENone;
                }
            }
            else if (type == EDrawingToolType.ESave)//保存
            {
                // Each tool's Save output is joined with commas into the format LoadConfig splits.
                // The pen is written as "color-thickness-dash" to match its parsing.
                var all = "";
                for (var i = 0; i < DrawingToolList.Count; i++)
                {
                    var one = DrawingToolList[i].Save();
                    if (one != null)
                    {
                        all += one;
                        if (i != (DrawingToolList.Count - 1))
                        {
                            all += ",";
                        }
                    }
                }
                Settings.Default.DrawingTool = all;
                Settings.Default.CurSetPen = string.Format("{0}-{1}-{2}", PenColor, PenThickness, PenDashArray);
            }
            else
            {
                ToolType = type;
                // The hand tool and Reset (ENone) return to idle, where presses select and move
                // existing tools.
                if (type == EDrawingToolType.EHand || type == EDrawingToolType.ENone)
                {
                    StateType = EStateType.ENoWork;
                }
                else
                {
                    // Choosing a drawing tool unfocuses the selected tool, so the next press
                    // starts a new shape instead of editing the old one.
                    StateType = EStateType.EDrawing;

                    if (CurTool != null && CurTool.IsFocused && HostObjectList.ContainsKey(CurTool.HostType))
                    {
                        CurTool.DeFocus();
                        HostObjectList[CurTool.HostType].InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// In idle state the press selects an existing tool. In drawing state it starts a new tool
        /// at the press's time and value. The cursor is updated at the end in both cases.
        /// </summary>
        public void MouseDown(Point pos, Int64 time, double numValue)
        {
            IsHitTool = false;
            if (StateType == EStateType.ENoWork)
            {
                var has = false;
                bool needUpdate = false;
                foreach (var t in DrawingToolList)
                {
                    // Every focused tool of the current code is unfocused first, on any host. Then
                    // only tools on the current host are hit-tested. A hit tool is unfocused and
                    // focused again within the same pass.
                    if (CurCode == t.Code)
                    {
                        if (t.IsFocused)
                        {
                            t.DeFocus();
                            needUpdate = true;
                        }
                        if (CurHostType == t.HostType)
                        {
                            // The has flag lets only the first hit in list order be selected, so
                            // an older tool wins over a newer one where they overlap. Control
                            // points are tested before the body, so a press on a handle starts a
                            // reshape, not a move.
                            if (!has && t.IsInToolControlPoint(pos))
                            {
                                t.SetFocus();
                                CurTool = t;
                                // Switching to EDrawing here sends the following MouseMove and
                                // MouseUp events into the turning or moving branches, not into
                                // creating a tool.
                                CurTool.ToolState = EToolState.ETurning;
                                StateType = EStateType.EDrawing;
                                CurTool.IsFinishDraw = false;
                                CurTool.CheckControlPointIndex(pos);
                                has = true;
                                needUpdate = true;
                                IsHitTool = true;
                            }
                            else if (!has && t.IsInTool(pos))
                            {
                                t.SetFocus();
                                CurTool = t;
                                CurTool.ToolState = EToolState.EMoving;
                                StateType = EStateType.EDrawing;
                                CurTool.IsFinishDraw = false;
                                // The press point and both anchors are saved so DealMoveTool can
                                // apply the total pixel offset to the original positions.
                                MoveStartPoint = pos;
                                MoveStartTime = CurTool.StartPointTime;
                                MoveStartNumValue = CurTool.StartPointNumValue;
                                MoveEndTime = CurTool.EndPointTime;
                                MoveEndNumValue = CurTool.EndPointNumValue;
                                has = true;
                                needUpdate = true;
                                IsHitTool = true;
                            }
                        }
                    }
                }
                // All hosts are repainted because unfocused tools may sit on hosts other than the
                // current one.
                if (needUpdate)
                {
                    foreach (var t in HostObjectList.Values)
                    {
                        t.InvalidateVisual();
                    }
                }
            }
            else if (StateType == EStateType.EDrawing)
            {
                if (ToolType == EDrawingToolType.ELine)
                {
                    CurTool = new LineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EArc)
                {
                    CurTool = new ArcTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EStraightLine)
                {
                    CurTool = new StraightLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EText)
                {
                    CurTool = new TextTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EArrowUp)
                {
                    CurTool = new ImageTool { StartPointTime = time, StartPointNumValue = numValue };
                    ((ImageTool)CurTool).SetImageType(ToolType);
                }
                else if (ToolType == EDrawingToolType.EArrowDown)
                {
                    CurTool = new ImageTool { StartPointTime = time, StartPointNumValue = numValue };
                    ((ImageTool)CurTool).SetImageType(ToolType);
                }
                else if (ToolType == EDrawingToolType.ERectangle)
                {
                    CurTool = new RectangleTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.ECircle)
                {
                    CurTool = new EllipseTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EParallelLine)
                {
                    // A parallel line needs a second press for its third point. While the current
                    // tool is in EContinueMaking, no new tool is built, and this press only
                    // continues the existing one.
                    if (CurTool == null || CurTool.ToolState == EToolState.ENormal)
                    {
                        CurTool = new ParallelLineTool { StartPointTime = time, StartPointNumValue = numValue };
                    }
                }
                else if (ToolType == EDrawingToolType.EStopSpeed)
                {
                    CurTool = new StopSpeedLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EGann)
                {
                    CurTool = new GannTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.ELinearA || ToolType == EDrawingToolType.ELinearB
                    || ToolType == EDrawingToolType.ELinearC)
                {
                    // Regression tools are created only on the price host. On any other host
                    // CurTool becomes null and the press adds nothing.
                    CurTool = CurHostType == EHostType.ECandlePriceType
                              ? new LinearRegressionTool { StartPointTime = time, StartPointNumValue = numValue }
                              : null;
                    var tool = CurTool as LinearRegressionTool;
                    if (tool != null)
                    {
                        tool.SetToolType(ToolType);
                    }
                }
                else if (ToolType == EDrawingToolType.EGoldCut)
                {
                    CurTool = new GoldCutLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EPercent)
                {
                    CurTool = new PercentLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EWave)
                {
                    CurTool = new WaveLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.ECycle)
                {
                    CurTool = new CycleLineTool { StartPointTime = time, StartPointNumValue = numValue };
                }
                else if (ToolType == EDrawingToolType.EFibonacci)
                {
                    CurTool = new FibonacciLineTool { StartPointTime = time, StartPointNumValue = numValue };
                    ((FibonacciLineTool)CurTool).StartIndex = GetIndexFromTime(CurTool.HostType, CurTool.StartPointTime);
                }

                // New tools are tagged with the current host and code, marked as being made, and
                // appended to the list, which undo depends on. A parallel line in EContinueMaking
                // fails the ENormal test, so its continuing press adds no duplicate.
                if (CurTool != null && CurTool.ToolState == EToolState.ENormal)
                {
                    CurTool.SetFocus();
                    CurTool.HostType = CurHostType;
                    CurTool.Code = CurCode;
                    CurTool.ToolState = EToolState.EMaking;
                    CurTool.ToolType = ToolType;
                    DrawingToolList.Add(CurTool);
                    CurTool.IsFinishDraw = false;
                }
            }
            SetCursor();
        }

        /// <summary>
        /// In idle state the pointer only updates the hover state of the selected tool, which sets
        /// the cursor. While drawing it moves whichever anchor the tool's state selects.
        /// </summary>
        public void MouseMove(Point pos, Int64 time, double numValue)
        {
            if (StateType == EStateType.ENoWork)
            {
                if (null != CurTool)
                {
                    if (CurTool.IsInToolControlPoint(pos))
                    {
                        CurTool.ToolState = EToolState.ECanTurn;
                    }
                    else if (CurTool.IsInTool(pos))
                    {
                        CurTool.ToolState = EToolState.ECanMove;
                    }
                    else
                    {
                        CurTool.ToolState = EToolState.ENormal;
                    }
                }
            }
            else if (StateType == EStateType.EDrawing && CurTool != null && !CurTool.IsFinishDraw)
            {
                if (CurTool.ToolState == EToolState.EMaking)
                {
                    CurTool.EndPointTime = time;
                    CurTool.EndPointNumValue = numValue;
                }
                else if (CurTool.ToolState == EToolState.ETurning)
                {
                    // Control point 1 is the start anchor and 2 is the end anchor. Point 3 exists
                    // only for the parallel line, whose offset line is moved by DealContinueMove.
                    if (CurTool.ControlPointIndex == 1)
                    {
                        CurTool.StartPointTime = time;
                        CurTool.StartPointNumValue = numValue;
                    }
                    else if (CurTool.ControlPointIndex == 2)
                    {
                        CurTool.EndPointTime = time;
                        CurTool.EndPointNumValue = numValue;
                    }
                    else if (CurTool.ControlPointIndex == 3 && CurTool.ToolType == EDrawingToolType.EParallelLine)
                    {
                        ((ParallelLineTool)CurTool).DealContinueMove(time, numValue);
                    }
                }
                else if (CurTool.ToolState == EToolState.EMoving)
                {
                    DealMoveTool(pos);
                }
                else if (CurTool.ToolState == EToolState.EContinueMaking)
                {
                    if (CurTool.ToolType == EDrawingToolType.EParallelLine)
                    {
                        ((ParallelLineTool)CurTool).DealContinueMove(time, numValue);
                    }
                    // During the parallel line's second phase the host is repainted here, since no
                    // other branch invalidates it.
                    HostObjectList[CurTool.HostType].InvalidateVisual();
                }
                // Regression tools rebuild after each move, with the highest and lowest points of
                // the candles between start and end. If the host is not a candle canvas, zeros are
                // passed.
                if (CurTool.ToolType == EDrawingToolType.ELinearA || CurTool.ToolType == EDrawingToolType.ELinearB
                    || CurTool.ToolType == EDrawingToolType.ELinearC)
                {
                    ((LinearRegressionTool)CurTool).Init();
                    //获取最高值和最低值
                    var candle = HostObjectList[CurTool.HostType] as CandleCanvasBase;
                    Int64 highpos1 = 0;
                    Int64 lowpos1 = 0;
                    double highnumber1 = 0;
                    double lownumber1 = 0;
                    if (null != candle)
                    {
                        candle.GetHighLowromRange(CurTool.StartPointTime, CurTool.EndPointTime, ref highpos1, ref highnumber1,
                                                  ref lowpos1, ref lownumber1);
                    }
                    ((LinearRegressionTool)CurTool).SetHighLow(highpos1, highnumber1, lowpos1, lownumber1);
                }
                else if (CurTool.ToolType == EDrawingToolType.EFibonacci)
                {
                    // Fibonacci tools copy the end anchor onto the start each time, so the start
                    // follows the pointer and StartIndex is the bar index of that time.
                    CurTool.StartPointTime = CurTool.EndPointTime;
                    CurTool.StartPointNumValue = CurTool.EndPointNumValue;
                    ((FibonacciLineTool)CurTool).StartIndex = GetIndexFromTime(CurTool.HostType, CurTool.StartPointTime);
                }
            }
            SetCursor();
        }

        /// <summary>
        /// The first release of a new parallel line only enters EContinueMaking. Drawing stays
        /// active until a second press and release set the third point.
        /// </summary>
        public void MouseUp(Point pos, Int64 time, double numValue)
        {
            if (CurTool != null && CurTool.ToolState == EToolState.EMaking && CurTool.ToolType == EDrawingToolType.EParallelLine)
            {
                CurTool.ToolState = EToolState.EContinueMaking;
            }
            else
            {
                if (CurTool != null)
                {
                    // Every other release commits the final pointer position the same way
                    // MouseMove does, then returns the tool to ENormal.
                    CurTool.IsFinishDraw = true;
                    if (CurTool.ToolState == EToolState.EMaking)
                    {
                        CurTool.EndPointTime = time;
                        CurTool.EndPointNumValue = numValue;
                    }
                    else if (CurTool.ToolState == EToolState.ETurning)
                    {
                        if (CurTool.ControlPointIndex == 1)
                        {
                            CurTool.StartPointTime = time;
                            CurTool.StartPointNumValue = numValue;
                        }
                        else if (CurTool.ControlPointIndex == 2)
                        {
                            CurTool.EndPointTime = time;
                            CurTool.EndPointNumValue = numValue;
                        }
                        else if (CurTool.ControlPointIndex == 3 && CurTool.ToolType == EDrawingToolType.EParallelLine)
                        {
                            ((ParallelLineTool)CurTool).DealContinueMove(time, numValue);
                        }
                    }
                    else if (CurTool.ToolState == EToolState.EMoving)
                    {
                        DealMoveTool(pos);
                    }
                    else if (CurTool.ToolState == EToolState.EContinueMaking
                             && CurTool.ToolType == EDrawingToolType.EParallelLine)
                    {
                        ((ParallelLineTool)CurTool).DealContinueMove(time, numValue);
                    }
                    if (CurTool.ToolType == EDrawingToolType.ELinearA || CurTool.ToolType == EDrawingToolType.ELinearB
                        || CurTool.ToolType == EDrawingToolType.ELinearC)
                    {
                        ((LinearRegressionTool)CurTool).Init();
                        //获取最高值和最低值
                        var candle = HostObjectList[CurTool.HostType] as CandleCanvasBase;
                        Int64 highpos1 = 0;
                        Int64 lowpos1 = 0;
                        double highnumber1 = 0;
                        double lownumber1 = 0;
                        if (null != candle)
                        {
                            candle.GetHighLowromRange(CurTool.StartPointTime, CurTool.EndPointTime, ref highpos1,
                                                      ref highnumber1,
                                                      ref lowpos1, ref lownumber1);
                        }
                        ((LinearRegressionTool)CurTool).SetHighLow(highpos1, highnumber1, lowpos1, lownumber1);
                    }
                    else if (CurTool.ToolType == EDrawingToolType.EFibonacci)
                    {
                        CurTool.StartPointTime = CurTool.EndPointTime;
                        CurTool.StartPointNumValue = CurTool.EndPointNumValue;
                        ((FibonacciLineTool)CurTool).StartIndex = GetIndexFromTime(CurTool.HostType, CurTool.StartPointTime);
                    }
                    CurTool.ToolState = EToolState.ENormal;
                }
                // The engine goes back to idle with no tool type after any finished action, so
                // each tool choice draws a single shape.
                StateType = EStateType.ENoWork;
                ToolType = EDrawingToolType.ENone;
            }
            SetCursor();
        }

        /// <summary>
        /// Offsets both saved anchors by the pixel distance from the press point and converts them
        /// back to time and value. For example, a start anchor at (100,50), a press at (200,80) and
        /// a pointer at (230,70) give an offset of (30,-10) and a new anchor at (130,40).
        /// </summary>
        public void DealMoveTool(Point pos)
        {
            var sp = GetPointFromValue(CurTool.HostType, MoveStartTime, MoveStartNumValue);
            var cp = new Point(sp.X + (pos.X - MoveStartPoint.X), sp.Y + (pos.Y - MoveStartPoint.Y));
            var sp1 = GetPointFromValue(CurTool.HostType, MoveEndTime, MoveEndNumValue);
            var cp1 = new Point(sp1.X + (pos.X - MoveStartPoint.X), sp1.Y + (pos.Y - MoveStartPoint.Y));
            // The shift is applied only if both moved anchors keep X ≥ 0, which stops a drag past
            // the canvas's left edge. Vertical position is not limited.
            if (cp.X >= 0 && cp1.X >= 0)
            {
                CurTool.StartPointTime = GetTimeFromPoint(CurTool.HostType, cp);
                CurTool.StartPointNumValue = GetNumValueFromPoint(CurTool.HostType, cp);
                CurTool.EndPointTime = GetTimeFromPoint(CurTool.HostType, cp1);
                CurTool.EndPointNumValue = GetNumValueFromPoint(CurTool.HostType, cp1);
            }
            //平行线的另外两个点也需要移动
            if (CurTool.ToolType == EDrawingToolType.EParallelLine)
            {
                ((ParallelLineTool)CurTool).DealMoveTool(CurTool.IsFinishDraw, pos.X - MoveStartPoint.X, pos.Y - MoveStartPoint.Y);
            }
        }

        /// <summary>
        /// Both converters delegate to the host canvas, which must be registered and must be a
        /// CandleCanvasBase.
        /// </summary>
        public Int64 GetTimeFromPoint(EHostType hostType, Point pos)
        {
            CandleCanvasBase myEle = HostObjectList[hostType] as CandleCanvasBase;
            Int64 pos1 = myEle.GetDateFromPos(pos.X);
            return pos1;
        }

        public double GetNumValueFromPoint(EHostType hostType, Point pos)
        {
            CandleCanvasBase myEle = HostObjectList[hostType] as CandleCanvasBase;
            double num1 = (double)myEle.GetPosYFromNum(pos);
            return num1;
        }

        /// <summary>
        /// Returns null when the index is at or past the canvas's item count. If the host is not a
        /// CandleCanvasBase, it returns the origin (0,0), not null.
        /// </summary>
        public Point? GetPosFromIndex(EHostType hostType, Int32 index)
        {
            CandleCanvasBase myEle = HostObjectList[hostType] as CandleCanvasBase;
            var pos = new Point();
            if (myEle != null)
            {
                if (index < myEle.TotalItemCount)
                {
                    pos = myEle.GetPositonFromIndex(index);
                }
                else
                {
                    return null;
                }
            }
            return pos;
        }

        /// <summary>
        /// Falls back to index 0 when the host is not a candle canvas.
        /// </summary>
        public Int32 GetIndexFromTime(EHostType hostType, Int64 time)
        {
            var myEle = HostObjectList[hostType] as CandleCanvasBase;
            if (myEle != null)
            {
                return myEle.GetIndexFromTime(time);
            }
            return 0;
        }

        /// <summary>
        /// The canvas is asked for points between the tool's own start and end times. Null is
        /// returned when the host is not a candle canvas.
        /// </summary>
        public List<Point> GetPointArryFromRange(BaseTool tool,Int64 startTime, Int64 endTime)
        {
            var myEle = HostObjectList[tool.HostType] as CandleCanvasBase;
            if (myEle != null)
            {
                return myEle.GetPointArryFromRange(tool.StartPointTime,tool.EndPointTime);
            }
            return null;
        }

        /// <summary>
        /// A new clip geometry is built from each paint's rectangle and frozen before use. Each
        /// matching tool is drawn inside its own push and pop, so the clip does not outlast that
        /// tool. Only tools with the current code and this canvas's host type are drawn.
        /// </summary>
        public void DrawCanvas(DrawingContext dc, CandleCanvasBase canvas, Rect rect)
        {
            RectClipCanvas = new RectangleGeometry(rect);

            for (var i = 0; i < DrawingToolList.Count; i++)
            {
                if (CurCode == DrawingToolList[i].Code && DrawingToolList[i].HostType == canvas.DrawingToolHostType)
                {
                    RectClipCanvas.Freeze();
                    dc.PushClip(RectClipCanvas);
                    DrawingToolList[i].OnDraw(dc, canvas);
                    dc.Pop();
                }
            }
        }

        /// <summary>
        /// Sets the default pen saved by ESave. If a tool is selected, that tool also gets the pen
        /// and its host repaints.
        /// </summary>
        public void SetPen(string penColor, double penThicness, string penDashArray)
        {
            PenColor = penColor;
            PenThickness = penThicness;
            PenDashArray = penDashArray;

            if (CurTool != null)
            {
                CurTool.SetPen(PenColor, PenThickness, PenDashArray);
                HostObjectList[CurTool.HostType].InvalidateVisual();
            }
        }

        public void DealContextMenu(string itemName)
        {
            // "DeleteToolItem" removes the selected tool and needs CurTool to be set.
            // "DeleteAllToolItem" clears every tool in the same way as EDeleteAll. Unknown item
            // names only reset IsHitTool.
            if (itemName == "EditToolItem")
            {
                ShowToolSet();
            }
            else if (itemName == "DeleteToolItem")
            {
                CurTool.Clear();
                DrawingToolList.Remove(CurTool);
                HostObjectList[CurTool.HostType].InvalidateVisual();
                StateType = EStateType.ENoWork;
                ToolType = EDrawingToolType.ENone;
            }
            else if (itemName == "DeleteAllToolItem")
            {
                foreach (var t in DrawingToolList)
                {
                    t.Clear();
                }
                DrawingToolList.Clear();

                foreach (var t in HostObjectList.Values)
                {
                    t.InvalidateVisual();
                }

                StateType = EStateType.ENoWork;
                ToolType = EDrawingToolType.ENone;
            }
            IsHitTool = false;
        }

    }
}
