/*
 * Carries a controller's exported outgoing and incoming message lists and server IP, alongside the
 * inherited element model fields.
 */
using SelviRa.Model.ExportModel;
using System.Collections.Generic;
using SelviRa.Model.InnerModel.ControllerMsgModels;

namespace SelviRa.MFDControllerComponents.ExportModel
{
    public class MfdControllerModel : ElementModel
    {
        public List<RedisMsg> outputMsgs { get; set; }
        public List<RedisMsg> inputMsgs { get; set; }
        public string ServerIP { get; set; }
    }
}
