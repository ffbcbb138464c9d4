/*
 * Export data for a message-sending element, filled by RedisMsgSend.ExportProperties: the signal
 * binding info, the matched outgoing message, and the parent controller's guid.
 */
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.CodeGeneratorModels;

namespace SelviRa.MFDControllerComponents.ExportModel
{
    public class RedisMsgSendModel : ElementModel
    {
        public MsgDataBindingEditInfo msgDataBindingEditInfo { get; set; }

        public RedisMsg outputMsg { get; set; }

        public string fatherGuid { get; set; }
    }
}
