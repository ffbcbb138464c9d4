/*
 * These tests build RedisMsgSendModel and RedisMsgRecvModel directly, send each through JSON and
 * back with Saved, and hand the result to the block's nested ResourceService. The naming service
 * maps the controller's Guid to ctrl and the message's Guid to msg. Each test first checks the
 * exact Python produced for a message with two signals. It then checks that the output turns empty
 * when the topic is empty, when no variable is bound, or when the model no longer holds the
 * message.
 */
using Newtonsoft.Json;
using SelviRa.CodeGenerator.Core;
using SelviRa.MFDControllerComponents.ExportModel;
using SelviRa.MFDControllerComponents.ViewModels;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using Xunit;

namespace SelviRa.MFDControllerComponents.Tests
{
    /// <summary>
    /// The blocks' code, from their nested ResourceService classes as GetCodeResourceServices builds
    /// them. The components themselves are not touched: their static constructors load WPF.
    /// </summary>
    public class ResourceServiceTests
    {
        /// <summary>
        /// Builds a message with two signals. Their order gives member0 to speed and member1 to
        /// height in the expected code. Every Guid is new on each call, so the tests key bindings
        /// by the Guids read back from the message.
        /// </summary>
        private static RedisMsg Message(string topic)
        {
            var message = new RedisMsg { topic = topic };
            message.msg.Name = "状态";
            message.msg.SignalInMsgs.Add(new SignalInMsg { Name = "速度", EName = "speed" });
            message.msg.SignalInMsgs.Add(new SignalInMsg { Name = "高度", EName = "height" });
            return message;
        }

        /// <summary>
        /// Saved to JSON and read back, as a design file is.
        /// </summary>
        private static ElementModel Saved(ElementModel model)
        {
            // The result is a plain ElementModel. Properties that only the send or receive model
            // declares come back as extra JSON values, kept by name.
            return JsonConvert.DeserializeObject<ElementModel>(JsonConvert.SerializeObject(model));
        }

        private static CodeManagementService Names(RedisMsg message)
        {
            // Maps the Guid "controller", used below as fatherGuid, to ctrl, and the message's
            // Guid to msg. These are the names that appear in the expected Python.
            return new CodeManagementService(new[]
            {
                new VariableInfoModel { Guid = "controller", VariableName = "ctrl" },
                new VariableInfoModel { Guid = message.msg.Guid, VariableName = "msg" },
            });
        }

        [Fact]
        public void SendAssignsEverySignalAndPublishesOnTheTopic()
        {
            var message = Message("status");
            var editInfo = new MsgDataBindingEditInfo { selectMsgGuid = message.msg.Guid };
            // Bindings are keyed by signal Guid, and each expression is written into the code as
            // given.
            editInfo.signalBindingInfoDict[message.msg.SignalInMsgs[0].Guid] = new SignalBindingInfo { bindingVarExp = "a+1" };
            editInfo.signalBindingInfoDict[message.msg.SignalInMsgs[1].Guid] = new SignalBindingInfo { bindingVarExp = "b" };
            var model = new RedisMsgSendModel { Guid = "send", Name = "发送", outputMsg = message, msgDataBindingEditInfo = editInfo, fatherGuid = "controller" };

            // Traced, the snippet is: an empty dataitems list; then, for each signal in order, an
            // assignment of its expression to msg.memberN and an append of the pair (EName,
            // msg.memberN); then one publish of the list on the topic "status" through ctrl.
            Assert.Equal("\r\ndataitems=[]\r\n"
                + "msg.member0=a+1\r\n"
                + "dataitems.append((\"speed\",msg.member0))\r\n"
                + "msg.member1=b\r\n"
                + "dataitems.append((\"height\",msg.member1))\r\n"
                + "\r\nctrl.publish(\"status\",dataitems)",
                new RedisMsgSend.ResourceService(Saved(model)).GetLogicCodeSnippet(Names(message)));

            // The model holds this same message object, so the empty topic reaches the next saved
            // copy and the snippet comes out empty.
            message.topic = "";
            Assert.Equal("", new RedisMsgSend.ResourceService(Saved(model)).GetLogicCodeSnippet(Names(message)));

            // The selected message is no longer among the controller's output messages.
            model.outputMsg = null;
            Assert.Equal("", new RedisMsgSend.ResourceService(Saved(model)).GetLogicCodeSnippet(Names(message)));
        }

        [Fact]
        public void ReceiveRegistersForTheTopicAndCopiesEverySignal()
        {
            var message = Message("status");
            // VariableGuid names the variable that receives the values. Here it is the message's
            // own Guid, which the naming service calls msg.
            var model = new RedisMsgRecvModel { Guid = "recv", Name = "接收", inputMsg = message, selectMsgGuid = message.msg.Guid, VariableGuid = message.msg.Guid, fatherGuid = "controller" };

            var block = (EventBlockResourceModel)new RedisMsgRecv.ResourceService(Saved(model)).GetBlockResourceModel(Names(message));

            Assert.Equal("recv", block.Guid);
            Assert.Equal("接收", block.Name);
            // Registration calls setRecvMsg on ctrl with the topic and eventCall.
            Assert.Equal("ctrl.setRecvMsg(\"status\", eventCall)", block.EventFunctionRegistCode);
            // Each signal is read from ctrl.recvMsgs for the topic, by its EName, and stored in
            // the member with the same index. Every line ends with a line break.
            Assert.Equal("msg.member0=ctrl.recvMsgs[\"status\"].datas[\"speed\"]\r\n"
                + "msg.member1=ctrl.recvMsgs[\"status\"].datas[\"height\"]\r\n", block.LogicCode);

            // With no variable to write into, the block keeps its Guid and Name, but both code
            // strings are empty.
            model.VariableGuid = null;
            block = (EventBlockResourceModel)new RedisMsgRecv.ResourceService(Saved(model)).GetBlockResourceModel(Names(message));
            Assert.Equal("", block.EventFunctionRegistCode);
            Assert.Equal("", block.LogicCode);

            // The message stays bound but is no longer among the controller's input messages.
            model.VariableGuid = message.msg.Guid;
            model.inputMsg = null;
            block = (EventBlockResourceModel)new RedisMsgRecv.ResourceService(Saved(model)).GetBlockResourceModel(Names(message));
            Assert.Equal("", block.EventFunctionRegistCode);
            Assert.Equal("", block.LogicCode);
        }
    }
}
