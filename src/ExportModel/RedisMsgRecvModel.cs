/*
 * Export data for a message-receiving element: the chosen message and variable identifiers, the
 * signal binding info, the received message, and the parent controller's guid.
 */
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.CodeGeneratorModels;

namespace SelviRa.MFDControllerComponents.ExportModel
{
    public class RedisMsgRecvModel : ElementModel
    {
        public string selectMsgGuid { get; set; }
        public string VariableGuid { get; set; }
        
        public MsgDataBindingEditInfo msgDataBindingEditInfo { get; set; }

        public RedisMsg inputMsg { get; set; }

        public string fatherGuid { get; set; }
    }
}
