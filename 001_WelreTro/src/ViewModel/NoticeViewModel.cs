/*
 * Decides whether to show the current notice and, if so, publishes its text. ResLoad reads the
 * notice id and time, compares them with a saved flag, and returns early when the user hid this
 * notice for the day; otherwise it sends the text, with non-ASCII characters turned into HTML
 * entities, through the MvvmLight Messenger. Save writes that flag using NoticeId and CurDate as
 * the last ResLoad set them.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using Tornenor.Base.Common;
using WelreTro.ViewModel.Base;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 公告
    /// </summary>
    public class NoticeViewModel : CommonViewModel
    {
        /// <summary>
        /// 更新日期
        /// </summary>
        private string CurDate { get; set; }
        /// <summary>
        /// 公告编号
        /// </summary>
        private long NoticeId { get; set; }

        /// <summary>
        /// Treats d as milliseconds after the Unix epoch taken in local time; d = 86,400,000 gives
        /// one day later.
        /// </summary>
        public DateTime ConvertIntDateTime(long d)
        {
            var time = DateTime.MinValue;
            time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds((double)d);
            return time;
        }

        public void Save(bool? isCurdayNoShow)
        {
            // Stored as "flag,id,date"; a null argument writes an empty first field, which never
            // equals "true".
            Properties.Settings.Default.ShowNoticeFlag = string.Format("{0},{1},{2}", isCurdayNoShow.ToString().ToLower(), NoticeId, CurDate);
        }
        public override void ResLoad(WfDataSet dataset)
        {
            var text = string.Empty;
            if (dataset.Data != null)
            {
                var dtc = dataset.Data as System.Collections.Generic.Dictionary<string, object>;
                if (dtc != null)
                {
                    if (dtc.ContainsKey("Time") && dtc.ContainsKey("NoticeId"))
                    {
                        // These casts unbox, so the values must be boxed longs; a boxed int throws
                        // InvalidCastException.
                        NoticeId = (long)dtc["NoticeId"];
                        var time = ConvertIntDateTime((long)dtc["Time"]);
                        // Year/month/day without zero padding; Save stores this same string, so
                        // both must keep one format for the comparison below to match.
                        CurDate = string.Format("{0}/{1}/{2}", time.Year, time.Month, time.Day);
                        var settingText = Properties.Settings.Default.ShowNoticeFlag;
                        var settingArray = settingText.Split(',');
                        if (settingArray.Length == 3)
                        {
                            if (settingArray[0].Equals("true"))//关闭并当天不再弹出公告
                            {
                                if (settingArray[1].Equals(NoticeId.ToString(CultureInfo.InvariantCulture)) && settingArray[2].Equals(CurDate))
                                {
                                    return;
                                }
                            }
                        }
                    }
                    if (dtc.ContainsKey("Text"))
                    {
                        text = ConvertExtendedAscii((string)dtc["Text"]);
                    }
                }

            }

               // Sent with this view model as sender even when Data is null or has no Text, in
               // which case the text is empty.
               Messenger.Default.Send(new NotificationMessage(text), this);
        }
        /// <summary>
        /// Each char above 127 becomes a decimal entity, e.g. 'é' (233) becomes "&amp;#233;"; ASCII
        /// chars are copied unchanged.
        /// </summary>
        private static string ConvertExtendedAscii(string html)
        {
            var str = "";
            var chars = html.ToCharArray();
            foreach (var t in chars)
            {
                if (Convert.ToInt32(t) > 127)
                {
                    str += "&#" + Convert.ToInt32(t) + ";";
                }
                else
                {
                    str += t;
                }
            }
            return str;
        }
    }
}
