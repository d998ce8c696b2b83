/*
 * 【逐笔分析】
 * 成交价位细节控件
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Tornenor.Base.Common;
using System.Globalization;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using Math=System.Math;

namespace Tornenor.Quote.View.PriceDistribute
{
    /// <summary>
    /// DetailPriceControl.xaml 的交互逻辑
    /// </summary>
    public partial class DetailPriceControl
    {
        /// <summary>
        /// Passed to CommonUtil.FormatPrice in Init, so set it before calling Init.
        /// </summary>
        public Security CurrSecurity { get; set; }
        /// <summary>
        /// Width reserved for the percentage text beside the volume bar: it is left out of the
        /// space the bar scales over, then added back.
        /// </summary>
        private const double textVolumeRatioWidth = 55;//标题成交量占比列宽度 '0.00%'

        #region 委托和事件
        public delegate void MouseSingleDelegete(Object self);//鼠标事件
        /// <summary>
        /// Raised on a left click with this control as the argument, so a listener can tell which
        /// price row was picked.
        /// </summary>
        public event MouseSingleDelegete MouseSingleEvent;//鼠标事件
        #endregion

        public DetailPriceControl()
        {
            InitializeComponent();
            VolumeText.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueYellow);
            PenNumText.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueYellow);
          
        }
        
        #region 逐笔分析-整理数据,并配置
        /**
         * 初始化
         * 
         */
        public void Init(double price, double prePrice, double inside, double outside, double inPenNumber, double outPenNumber, double maxVolume, double maxPenNum, double totalVolume)
        {
            // The price shows red above prePrice, green below it, and neutral when equal.
            TextPrice.Text = CommonUtil.FormatPrice(price, CurrSecurity);
            if (price > prePrice)
            {
                TextPrice.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueRed);
            }
            else if (price < prePrice)
            {
                TextPrice.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValueGreen);
            }
            else
            {
                TextPrice.Foreground = DrawingColors.GetBrush(DrawingColors.QuoteValue);
            }

            // Each ratio is zero when its divisor is not positive. With inside 300, outside 200
            // and maxVolume 1000, ratio is 0.5 and bidRatio is 0.6.
            double ratio = maxVolume <= 0 ? 0 : ((inside + outside) / maxVolume); //成交量占比
            
            double bidRatio = inside + outside <= 0 ? 0 : ((inside * 1.0f) / (inside + outside)); //成交量买卖比

            double penNumRatio = maxPenNum <= 0 ? 0 : ((inPenNumber + outPenNumber) / maxPenNum); //成交笔数占比

            double penNumBidRatio = inPenNumber + outPenNumber <= 0 ? 0 : ((inPenNumber * 1.0f) / (inPenNumber + outPenNumber)); //成交笔数买卖比

            VolumeText.Text = (inside + outside).ToString(CultureInfo.InvariantCulture); //成交量显示

            //成交笔数显示
            PenNumText.Text = Math.Abs(inPenNumber + outPenNumber - 0) < 1e-7 ? "" : (inPenNumber + outPenNumber).ToString(CultureInfo.InvariantCulture);


            // Shows 100 minus the inside share, i.e. the outside share: 40.00 for the example
            // above.
            TextBidRate.Text = Math.Round((1 - bidRatio) * 100,2).ToString("0.00"); //买卖分析方式
            // With totalVolume 2000, the 500 traded at this price shows as 25.00%.
            TextVolumeRatio.Text = ((inside + outside) * 100 / totalVolume).ToString("0.00") + "%"; //总成交量百分比

            if (inside + outside > 0)
            {
                // The space left after the fixed columns and the text reserve is scaled by ratio,
                // kept at least 1, and the reserve is added back: with 200 left and ratio 0.5 the
                // panel is 155 wide.
                VolumeBarStackPanel.Width = Math.Max(((Width - PriceBorder.Width - BidRateBorder.Width - PenNumGrid.Width - VolumeBorder.Width - textVolumeRatioWidth) * ratio), 1) + textVolumeRatioWidth; //成交量条形图总宽度（ 不包括逐笔笔数）
                // Green takes the inside share of the bar without the text, 60 of 100 here, and
                // red gets the rest.
                RectVolumeGreen.Width = (VolumeBarStackPanel.Width - textVolumeRatioWidth) * bidRatio;
                RectVolumeRed.Width = (VolumeBarStackPanel.Width - textVolumeRatioWidth) - RectVolumeGreen.Width;
            }
            else
            {
                // With no volume, the bar and both of its parts collapse to zero.
                VolumeBarStackPanel.Width = 0;
                RectVolumeGreen.Width = 0;
                RectVolumeRed.Width = 0;
            }

            if (inPenNumber + outPenNumber > 0)
            {
                // The pen-count bar scales the grid width minus its border by penNumRatio, kept at
                // least 1, with no text reserve; green again takes the inside share.
                PenNumBarStackPanel.Width = Math.Max((PenNumGrid.Width - PenNumBorder.Width) * penNumRatio, 1);//逐笔笔数条形图总宽度
                RectPenNumGreen.Width = PenNumBarStackPanel.Width * penNumBidRatio;
                RectPenNumRed.Width = PenNumBarStackPanel.Width - RectPenNumGreen.Width;
            }
            else
            {
                PenNumBarStackPanel.Width = 0;
                RectPenNumGreen.Width = 0;
                RectPenNumRed.Width = 0;
            }

        }
        #endregion


        #region 动画
        /**
         * 动态画成交量和笔数条形图
         * 
         */
        public void StartAnimation()
        {
            //成交量条形动画
            var open = new DoubleAnimation
                       {
                           From = 0,
                           To = VolumeBarStackPanel.Width,
                           Duration = new Duration(TimeSpan.FromSeconds(1)),
                       };
            // Both bars grow from 0 to the widths Init set, so call StartAnimation after Init; the
            // animations target the panels by name.
            Storyboard.SetTargetName(open, VolumeBarStackPanel.Name);
            Storyboard.SetTargetProperty(open, new PropertyPath(FrameworkElement.WidthProperty));

            //逐笔笔数条形图动画
            var open1 = new DoubleAnimation
                        {
                            From = 0,
                            To = PenNumBarStackPanel.Width,
                            Duration = new Duration(TimeSpan.FromSeconds(1)),
                        };
            Storyboard.SetTargetName(open1, PenNumBarStackPanel.Name);
            Storyboard.SetTargetProperty(open1, new PropertyPath(FrameworkElement.WidthProperty));

            var board = new Storyboard
                        {
                            Children = {open, open1}
                        };
            // Begin(this) resolves the target names within this control and runs both animations
            // together for one second.
            board.Begin(this);
        }
        #endregion


        #region 事件响应
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)//当前选中行
        {
            // Nothing is raised when no handler is attached.
            if (MouseSingleEvent != null)
            {
                MouseSingleEvent(this);
            }
        }
        #endregion
    }
}
