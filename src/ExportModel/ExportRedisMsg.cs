using System.Collections.Generic;
using SelviRa.Model.InnerModel.ControllerMsgModels;

namespace SelviRa.MFDControllerComponents.ExportModel
{
    /// <summary>
    /// The content of a .mfd file: the send and receive messages in one list.
    /// </summary>
    public class ExportRedisMsg
    {
        public List<RedisMsg> RedisMsgs { get; set; } = new List<RedisMsg>();
    }
}
