/*
 * Keeps two per-user collections for the quote view: a portfolio of security symbols held in
 * application settings, and a list of marked codes, each with a mark type and display text, saved
 * as DataContract XML under the roaming application-data folder. One shared instance comes from
 * Instance(), and Init() must run before the other methods, since it ensures the settings
 * collection exists, creates the mark list and loads saved marks into it. Portfolio methods lock
 * the settings collection's SyncRoot, while mark methods take no lock and announce each change
 * through the MvvmLight Messenger. Marks reach disk only when SaveMarked is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Tornenor.Base.Common;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Runtime.Serialization;

using Tornenor.Quote.View;

namespace Tornenor.Quote.Core
{
    public class PortfolioManager
    {
        private static PortfolioManager _instance = null;
        public List<MarkedCodeInfo> MarkedCodeInfoList;

        private string _markedCodeFile = null;
        /// <summary>
        /// Folder for MarkedCode.dat, built by appending forward-slash segments to the OS
        /// application-data path; Windows file APIs accept these as separators.
        /// </summary>
        private readonly string _markedCodeFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Tornenor/AppData/";
        public PortfolioManager() { }
        private static readonly object Locked = new object();
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner one stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static PortfolioManager Instance()
        {
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new PortfolioManager();
                    }
                }
            }
            return _instance;
        }
        public void Init()
        {
            try
            {
                // Settings may hold no saved collection yet; creating one here gives the portfolio
                // methods a non-null SyncRoot to lock on.
                if (Properties.Settings.Default.SecurityPortfolio == null)
                {
                    Properties.Settings.Default.SecurityPortfolio = new System.Collections.Specialized.StringCollection();
                }
                MarkedCodeInfoList = new List<MarkedCodeInfo>();

                // The file name is set only here, so SaveMarked and InitMarkedCodeInfoList depend
                // on Init having run first.
                _markedCodeFile = _markedCodeFilePath + "MarkedCode.dat";
                // Loads saved marks over the fresh list; if the file is absent or zero-length the
                // list stays empty.
                InitMarkedCodeInfoList();
            }
            catch (System.Exception) { } 
        }
        public string[] GetPortfolioString()
        {
            string[] strings;
            // Copying under the lock hands callers a snapshot array that later AddPortfolio or
            // RemovePortfolio calls do not change.
            lock (Properties.Settings.Default.SecurityPortfolio.SyncRoot)
            {
                strings = new string[Properties.Settings.Default.SecurityPortfolio.Count];
                Properties.Settings.Default.SecurityPortfolio.CopyTo(strings, 0);
            }
            return strings;
        }
        public IEnumerable<Security> GetPortfolioSecurity()
        {
            List<Security> securities = new List<Security>();
            lock (Properties.Settings.Default.SecurityPortfolio.SyncRoot)
            {
                // Each stored symbol is resolved through the quote cache; symbols missing from its
                // AllSecurities are skipped, so the result keeps portfolio order but can be
                // shorter than the portfolio.
                securities.AddRange(from string symbol in (from string l in Properties.Settings.Default.SecurityPortfolio
                                                           select l)
                                    select QuoteCacheInstance.Instance().GetSecurity(symbol) into security
                                    where security != null
                                    select security);
            }
            return securities;
        }

        public void AddPortfolio(string symbol)
        {
            lock (Properties.Settings.Default.SecurityPortfolio.SyncRoot)
            {
                // Adding a symbol already present does nothing.
                if (!Properties.Settings.Default.SecurityPortfolio.Contains(symbol))
                {
                    Properties.Settings.Default.SecurityPortfolio.Add(symbol);
                }
            }
        }
        public void RemovePortfolio(string symbol)
        {
            lock (Properties.Settings.Default.SecurityPortfolio.SyncRoot)
            {
                // Removing a symbol that is not present does nothing.
                if (Properties.Settings.Default.SecurityPortfolio.Contains(symbol))
                {
                    Properties.Settings.Default.SecurityPortfolio.Remove(symbol);
                }
            }
        }
        public bool CheckPortfolio(string symbol)
        {
            bool bret;
            lock (Properties.Settings.Default.SecurityPortfolio.SyncRoot)
            {
                bret = Properties.Settings.Default.SecurityPortfolio.Contains(symbol);
            }
            return bret;
        }
        /// <summary>
        /// Maps a mark type to a brush colour: types 1 to 6 each have their own colour, while 0 and
        /// every value outside 1 to 6 share one brush.
        /// </summary>
        public Brush GetMarkedBrush(int markedType)
        {
            if (markedType == 0)
            {
                return DrawingColors.GetBrush("#01DBED");
            }
             else if (markedType == 1)
            {
                return DrawingColors.GetBrush("#00FFFF");
            }
            else if (markedType == 2)
            {
                return DrawingColors.GetBrush("#FF3232");
            }
            else if (markedType == 3)
            {
                return DrawingColors.GetBrush("#FF00FF");
            }
            else if (markedType == 4)
            {
                return DrawingColors.GetBrush("#0080FF");
            }
            else if (markedType == 5)
            {
                return DrawingColors.GetBrush("#808000");
            }
            else if (markedType == 6)
            {
                return DrawingColors.GetBrush("#800080");
            }
            else
            {
                return DrawingColors.GetBrush("#01DBED");
            }          
        }
       
        #region 标记功能
        /// <summary>
        /// 添加标记
        /// </summary>
        /// <param name="type">标记类型</param>
        public void AddMarked(string code, int type, string content = "")
        {
            // An existing entry for the code is updated in place instead of a second entry being
            // added.
            MarkedCodeInfo info = GetMarkedCodeInfo(code);
            if (info == null)
            {
                info = new MarkedCodeInfo();
                info.MarkedCode = code;
                info.MarkedType = type;
                // Non-text types take the circled digit from GetMarkedContent, so type 3 gives ③
                // and the content argument is ignored; only the text type keeps the caller's
                // content.
                info.MarkedContent = (type != (int)MarkedType.MarkedText ? GetMarkedContent(type) : content);
                MarkedCodeInfoList.Add(info);
            }
            else
            {
                info.MarkedType = type;
                info.MarkedContent = (type != (int)MarkedType.MarkedText ? GetMarkedContent(type) : content);
            }
            // Sent for both new and updated marks, carrying the same object that sits in the list;
            // nothing is written to disk here.
            Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.MarkedChange, info));
        }
        /// <summary>
        /// Types 1 to 6 yield the circled digits ① to ⑥; any other value yields an empty string.
        /// </summary>
        public string GetMarkedContent(int markedType)
        {
            if (markedType == 1)
            {
                return "①";
            }
            else if (markedType == 2)
            {
                return "②";
            }
            else if (markedType == 3)
            {
                return "③";
            }
            else if (markedType == 4)
            {
                return "④";
            }
            else if (markedType == 5)
            {
                return "⑤";
            }
            else if (markedType == 6)
            {
                return "⑥";
            }
            else {
                return "";
            }          
        }

        /// <summary>
        /// 移除标记
        /// </summary>
        /// <param name="code">代码</param>
        public void RemoveMarked(string code)
        {
            MarkedCodeInfo info = GetMarkedCodeInfo(code);
            if (info != null)
            {
                MarkedCodeInfoList.Remove(info);
                // Broadcast only when an entry was actually removed; a code with no mark sends no
                // message.
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.MarkedRemove, info));
            }
        }
        #endregion


        #region 标记文本窗口
        public void ShowMarkedTextWindow(Security security)
        {
            // Only one marked-text window may be open: if any exists, the call does nothing, even
            // when asked for a different security.
            int n = Application.Current.Windows.OfType<WindowMarkedText>().Count();
            if (n == 0)
            {
                var markedTextWindow = new WindowMarkedText();
                markedTextWindow.Owner = Application.Current.MainWindow;
                markedTextWindow.MarkedCode = security.Code;
                markedTextWindow.Title = string.Format("{0}({1})标记文字",security.StockName,security.Code);
                MarkedCodeInfo info = GetMarkedCodeInfo(security.Code);
                // Existing text is loaded into the window only when the current mark is of the
                // text type; for a numbered mark or no mark, SetMarkedContent is not called.
                if (info != null && info.MarkedType == (int)MarkedType.MarkedText)
                {
                    markedTextWindow.SetMarkedContent();
                }

                markedTextWindow.Show();
            }
        }
        #endregion

        #region 标记管理窗口
        public void ShowMarkedManagerWindow()
        {
            // Same single-window rule as the marked-text window: an already open manager window
            // makes this call do nothing.
            int n = Application.Current.Windows.OfType<WindowMarkedManager>().Count();
            if (n == 0)
            {
                var markedTextWindow = new WindowMarkedManager();
                markedTextWindow.Owner = Application.Current.MainWindow;
                markedTextWindow.Show();
            }
        }
        #endregion

        #region 保存标记信息
        public void SaveMarked()
        {
            try
            {
                if (!Directory.Exists(_markedCodeFilePath))
                {
                    Directory.CreateDirectory(_markedCodeFilePath);
                }
                // FileMode.Create truncates any earlier file, so the file ends up holding exactly
                // the current list.
                FileStream fs = new FileStream(_markedCodeFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                DataContractSerializer bf = new DataContractSerializer(typeof(List<MarkedCodeInfo>));
                bf.WriteObject(fs, MarkedCodeInfoList);
                fs.Close();
            }
            catch (System.Exception) { }
        }
        #endregion

        #region 初始化标记信息
        public void InitMarkedCodeInfoList()
        {
            try
            {
                if (File.Exists(_markedCodeFile))
                {
                    FileStream fs = new FileStream(_markedCodeFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (fs.Length > 0)
                    {
                        fs.Position = 0;
                        var b = new DataContractSerializer(typeof(List<MarkedCodeInfo>));
                        MarkedCodeInfoList.Clear();
                        // The deserialized list replaces the field's object, so any reference
                        // taken to the old list no longer follows MarkedCodeInfoList.
                        MarkedCodeInfoList = (List<MarkedCodeInfo>)b.ReadObject(fs);
                    }
                    fs.Close();
                }
            }
            catch (System.Exception) { }
        }
        public MarkedCodeInfo GetMarkedCodeInfo(string code)
        {
            // Matches by exact, case-sensitive string equality and returns the first hit, or null
            // when the code has no mark.
            return MarkedCodeInfoList.FirstOrDefault(info => info.MarkedCode == code);
        }
        #endregion
      
    }
}
