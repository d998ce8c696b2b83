namespace Com.Tornenor.Net.Protocol.Tornenor
{
    using System;
    using System.Collections.Generic;
    using Message;

    /// <summary>
    /// 自定义协议
    /// </summary>
    public class WfMessage : BaseMessage
    {
        public WfMessage() : base()
        {
            MessageUnits = new List<WfMessageUnit>();
        }

        /// <summary>
        /// Fixed header length of 18 bytes.
        /// </summary>
        public const int LENGTH = 18;

        public int HeaderLength
        {
            get
            {
                return LENGTH;
            }
        }

        public List<WfMessageUnit> MessageUnits
        {
            get;
            private set;
        }

        ///<summary>
        /// 名字服务系统编号
        ///</summary>
        public System.Int16 SystemNo
        {
            get;
            set;
        }

        ///<summary>
        /// 服务器分支代码 暂时保留
        ///</summary>
        public System.Byte BranchNo
        {
            get;
            set;
        }

        ///<summary>
        /// 通讯事件类型
        ///    0	数据发布
        ///   10 (70)  请求参数信息 请求交易服务 AccCfg
        ///   20 (20)  请求帐户信息 请求交易服务
        ///   30 (1e)  请求业务数据 静态数据集合（权限数据）  请求交易服务 BizData  sass.TB_SYS_PERMISSION
        ///   50 (32)  交易量计算
        ///   90 (5a)  盘后数据分析
        ///   99 (63)  通讯连结时序请求
        ///  150 (96)  错误事例
        ///</summary>
        public System.Byte EventType
        {
            get;
            set;
        }

        ///<summary>
        /// 版本
        ///</summary>
        public System.Byte Version
        {
            get;
            set;
        }

        ///<summary>
        /// 是否压缩
        ///</summary>
        public System.Byte Ziped
        {
            get;
            set;
        }

        ///<summary>
        /// 加密
        ///</summary>
        public System.Byte Encrypt
        {
            get;
            set;
        }

        ///<summary>
        /// 报文序号 如果为0(地址均 从0开始) 为自动增长 否则为保持输入的报文序号
        ///</summary>
        public System.Int16 PacketId
        {
            get;
            set;
        }

        ///<summary>
        /// 保留位
        ///</summary>
        public byte[] Reserved
        {
            get;
            set;
        }

        /// <summary>
        /// 报文数据 翻译后的数据类信息
        /// </summary>
        public byte[] Data
        {
            get;
            set;
        }

        /// <summary>
        /// 名字服务名称
        /// </summary>
        public override object ServiceName
        {
            // The service is identified by the system number.
            get
            {
                return this.SystemNo;
            }
        }
    }
}
