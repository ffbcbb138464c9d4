// Stand-in for the host designer's controller message models: a Redis message (topic, direction and
// structure), its signals, and the Python class that holds one message's values.
using System.Collections.Generic;
using System.Linq;
using SelviRa.CodeGenerator.Core;
using SelviRa.Core.Helpers;
using SelviRa.Model.InnerModel.VariableModel;

namespace SelviRa.Model.InnerModel.ControllerMsgModels
{
    public class RedisMsg
    {
        public string topic = "";
        public bool isRecv = true;
        public MsgDataInfo msg = new MsgDataInfo();
    }

    public class MsgDataInfo
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString();
        public string Name { get; set; }
        public List<SignalInMsg> SignalInMsgs { get; set; } = new List<SignalInMsg>();

        /// <summary>
        /// The Python class of this message: one member per signal, in signal order.
        /// </summary>
        public string GenMsgDataInfoDefineCode()
        {
            string code = "class " + Guid.GetClassName() + ":\r\n"
                + CodeSnippetSpaceStringHelper.tabSig + "def __init__(self):\r\n";
            for (int i = 0; i < SignalInMsgs.Count; i++)
            {
                code += CodeSnippetSpaceStringHelper.tabSig + CodeSnippetSpaceStringHelper.tabSig
                    + "self." + i.GetObjectMemberName() + " = None\r\n";
            }
            return code;
        }

        /// <summary>
        /// The message as one structured signal whose members are its signals.
        /// </summary>
        public SignalInMsg MsgDataInfoConvertToSignalInMsg()
        {
            return new SignalInMsg { Guid = Guid, Name = Name, EName = Name, SignalInMsgs = SignalInMsgs };
        }
    }

    public class SignalInMsg
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString();
        public string Name { get; set; }
        public string EName { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public List<SignalInMsg> SignalInMsgs { get; set; } = new List<SignalInMsg>();

        /// <summary>
        /// One structure entry per member signal, each under this structure's Guid.
        /// </summary>
        public List<StructureInfoModel> GenStructureInfoModels()
        {
            return SignalInMsgs.Select(x => new StructureInfoModel { Guid = Guid }).ToList();
        }
    }

    public static class MsgGuidExtensions
    {
        /// <summary>
        /// A Python class name made from a message Guid.
        /// </summary>
        public static string GetClassName(this string guid)
        {
            return "Msg_" + guid.Replace("-", "_");
        }

        /// <summary>
        /// The Guid of a message's instance, derived from the message Guid.
        /// </summary>
        public static string GenIcdGuid(this string guid)
        {
            return guid + "_icd";
        }
    }
}
