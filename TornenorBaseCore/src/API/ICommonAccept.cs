/*
 * Receives answers from the common server; each member takes one answer WfDataSet and is named
 * after its request.
 */
using Tornenor.Base.Common;

namespace Tornenor.Base.API
{
    /// <summary>
    /// 公共服务器应答的接收者.
    /// </summary>
    public interface ICommonAccept
    {
        void ResCommonData(WfDataSet dataset);

        void ResLoad(WfDataSet dataset);

        void ResQueryShareInfo(WfDataSet dataset);

        void ResSuggest(WfDataSet dataset);

        void ResRegister(WfDataSet dataSet);

        void ResMsgPush(WfDataSet dataSet);
    }
}
