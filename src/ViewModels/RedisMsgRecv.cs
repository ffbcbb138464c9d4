/*
 * Lets the user pick one message that a linked controller receives over Redis, keeps that choice,
 * and produces code that reads the message's signals. Msgs finds the controller whose Guid equals
 * RelevanceControllerGuid, reads its "inputMsgs" attribute and lists the messages that have
 * incoming signals. Choosing one through SelectMsg sets selectMsgGuid, msgName and the design
 * variable with the same Guid. ExportProperties does the controller lookup again and writes the
 * matching RedisMsg and the guids into a RedisMsgRecvModel. ResourceService rebuilds that model
 * from the exported ElementModel and emits code only when both VariableGuid and inputMsg are
 * present.
 */
using SelviRa.CodeGenerator.Core;
using SelviRa.Core.Helpers;
using SelviRa.Core.Interfaces;
using SelviRa.Core.ViewModels;
using SelviRa.Interfaces;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.Enums;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.Interfaces;
using SelviRa.Toolkit.ViewMdoels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.MFDControllerComponents.ViewModels
{
    public class RedisMsgRecv : InvokableBase
    {
        private const string TemplateUri = "pack://application:,,,/SelviRa.MFDControllerComponents;component/Resource/Styles/MFDControllerComponentsStyles.xaml";
        private ILogicDesignItem fatherController;

        #region 属性
        /// <summary>
        /// Static, so the resource dictionary is loaded once and shared by every instance.
        /// </summary>
        private static ResourceDictionary templateDic = new ResourceDictionary() { Source = new Uri(TemplateUri) };
        /// <summary>
        /// Kept in step by the SelectMsg setter; Msgs uses it to restore the selection after a
        /// rebuild, and it is exported and checked in CheckError.
        /// </summary>
        public string selectMsgGuid;
        private List<SelviRa.Model.InnerModel.TreeNode.ComboBoxItemTreeNode> items;

        private string _VariableGuid;
        private VariableInfoModel _VarialbeItem;

        /// <summary>
        /// Cached copy of the linked controller's "inputMsgs" attribute, reloaded by the Msgs
        /// getter and by ExportProperties.
        /// </summary>
        [JsonIgnoreAttribute]
        private List<SelviRa.Model.InnerModel.ControllerMsgModels.RedisMsg> inputMsgs { get; set; }

        //选择的消息
        public string VariableGuid
        {
            get => _VariableGuid;
            set => SetProperty(ref this._VariableGuid, value, nameof(VariableGuid));
        }

        public VariableInfoModel VarialbeItem
        {
            get => _VarialbeItem;
            set => SetProperty(ref this._VarialbeItem, value, nameof(VarialbeItem));
        }
        #endregion

        public RedisMsgRecv()
        {
            // The settings template and the complex settings template both come from the same
            // dictionary key.
            ViewTemplate = templateDic["RedisMsgRecvViewTemplate"] as ControlTemplate;
            SettingTemplate = templateDic["RedisMsgRecvComplexSettingTemplate"] as ControlTemplate;
            ComplexSettingTemplate = templateDic["RedisMsgRecvComplexSettingTemplate"] as ControlTemplate;

            TriggerType = TriggerTypeEnum.CalculateValue;
            // Fixed 55x55 size, with resizing and the border turned off.
            this.Width = 55;
            this.Height = 55;
            IsResize = false;
            IsShowBorder = false;
        }

        /// <summary>
        /// The same collection instance is emptied and refilled on each read of Msgs.
        /// </summary>
        ObservableCollection<MsgDataInfoViewModel> msgs = new ObservableCollection<MsgDataInfoViewModel>();

        [JsonIgnoreAttribute]
        public ObservableCollection<MsgDataInfoViewModel> Msgs
        {
            get
            {
                // Every get rebuilds the list from the controller's current messages. For example,
                // three input messages, one of them with no SignalInMsgs, give two entries.
                msgs.Clear();
                if (this.LogicDesign != null)
                {
                    // If there is no LogicDesign or no matching controller, an empty collection is
                    // returned.
                    fatherController = this.LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                    if (fatherController != null)
                    {
                        // The attribute value is cast directly, so it must be a List of RedisMsg.
                        inputMsgs = (List<SelviRa.Model.InnerModel.ControllerMsgModels.RedisMsg>)fatherController.GetAttribute("inputMsgs");
                        foreach (var ele in inputMsgs)
                        {
                            // Messages without incoming signals are not offered for selection.
                            if (ele.msg.SignalInMsgs.Count > 0)
                            {
                                MsgDataInfoViewModel m = new MsgDataInfoViewModel(ele.msg, this);
                                msgs.Add(m);
                                if (selectMsgGuid == ele.msg.Guid)
                                {
                                    // Each rebuild makes new wrapper objects, so this always
                                    // passes the setter's reference check and reapplies the stored
                                    // selection.
                                    SelectMsg = m;
                                }
                            }
                        }
                    }
                }
                return msgs;
            }

            set
            {
                // A reference-only check; the next get clears whatever was assigned here.
                if (value != msgs)
                {
                    msgs = value;
                    RaisePropertyChanged(nameof(Msgs));
                }
            }
        }

        string _msgName = "";
        public string msgName
        {
            get => _msgName;
            set
            {
                if (_msgName != value)
                {
                    _msgName = value;
                    RaisePropertyChanged(nameof(msgName));
                }
            }
        }

        MsgDataInfoViewModel selectMsg;
        [JsonIgnoreAttribute]
        public MsgDataInfoViewModel SelectMsg
        {
            get
            {
                return selectMsg;
            }
            set
            {
                // Null is ignored, so the selection cannot be cleared through this setter.
                if (selectMsg != value && value != null)
                {
                    selectMsg = value;
                    selectMsgGuid = selectMsg.Guid;
                    // Writes the backing field directly and raises the change notification by
                    // hand.
                    _msgName = selectMsg.Name;
                    RaisePropertyChanged(nameof(msgName));
                    // Looks for a design variable whose Guid equals the message Guid. If none
                    // matches, VarialbeItem keeps its earlier value, and if several match, the
                    // last one wins.
                    var dataVariables = this.LogicDesign.GetVariables(includeComponentVariable: true, includeOutsideClassVariable: true);
                    foreach (var t in dataVariables)
                    {
                        if (t.Guid == selectMsgGuid)
                        {
                            VarialbeItem = t;
                            RaisePropertyChanged(nameof(VarialbeItem));
                        }
                    }
                    RaisePropertyChanged(nameof(SelectMsg));
                }
            }
        }


        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            var model = new ExportModel.RedisMsgRecvModel();
            // The base class fills the shared element fields into the new model before the
            // Redis-specific fields are set.
            base.ExportProperties(model);
            if (LogicDesign != null)
            {

                // Looks up the controller again so the exported message reflects its current
                // inputs. If the lookup fails, the inputMsgs cached earlier is used.
                fatherController = this.LogicDesign.TotalInvItems.Where(x => x.Guid == RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    inputMsgs = (List<SelviRa.Model.InnerModel.ControllerMsgModels.RedisMsg>)fatherController.GetAttribute("inputMsgs");
                }
            }
            if (inputMsgs != null)
            {
                // If no message matches selectMsgGuid, inputMsg stays null and ResourceService
                // then emits no code.
                foreach (var r in inputMsgs)
                {
                    if (r.msg.Guid == selectMsgGuid)
                    {
                        model.inputMsg = r;
                    }
                }
            }

            model.selectMsgGuid = selectMsgGuid;
            if (VariableGuid != null && VarialbeItem == null)
            {
                //消息未导出（只有编辑态存在此状态）
                model.VariableGuid = VariableGuid;
            }
            else
            {
                model.VariableGuid = VarialbeItem?.Guid;
            }
            // Null when the controller was not found. GetVarName then receives null in the
            // generated code.
            model.fatherGuid = fatherController?.Guid;
            return model;
        }

        public override string CheckError(string ErrorText = null)
        {
            // Checks run in order and each one overwrites ErrorText, so only the last failing
            // check's text is passed on.
            this.ErrorText = "";
            if (string.IsNullOrEmpty(VariableGuid) && VarialbeItem == null)
            {
                this.ErrorText = "未选择消息";
            }

            // A missing selectMsgGuid is reported even when VariableGuid is set.
            if (string.IsNullOrEmpty(selectMsgGuid))
            {
                this.ErrorText = "未选择消息";
            }
            else
            {
                var variables = this.LogicDesign.GetVariables(includeComponentVariable: true, includeOutsideClassVariable: true);
                // The selected message must still exist as a design variable with the same Guid.
                if (variables.Where(x => x.Guid == selectMsgGuid).FirstOrDefault() == null)
                {
                    this.ErrorText = "选择的消息不存在或被删除，请重新选择";
                }
            }
            return base.CheckError(this.ErrorText);
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            // Each exported element gets exactly one resource service.
            List<ICodeResourceService> result = new List<ICodeResourceService>();
            var resourceService = new ResourceService(DataModel);
            result.Add(resourceService);
            return result;
        }

        public class ResourceService : IPyCodeResourceService
        {
            private ExportModel.RedisMsgRecvModel dataModel;

            /// <summary>
            /// Reads the properties by the names ExportProperties wrote, so those property names
            /// must stay the same on both sides.
            /// </summary>
            public ResourceService(ElementModel DataModel)
            {
                dataModel = new ExportModel.RedisMsgRecvModel();
                dataModel.Guid = DataModel.Guid;
                dataModel.Name = DataModel.Name;
                dataModel.msgDataBindingEditInfo = DataModel.GetProperty<MsgDataBindingEditInfo>(nameof(dataModel.msgDataBindingEditInfo));
                dataModel.inputMsg = DataModel.GetProperty<SelviRa.Model.InnerModel.ControllerMsgModels.RedisMsg>(nameof(dataModel.inputMsg));
                dataModel.fatherGuid = DataModel.GetProperty<string>(nameof(dataModel.fatherGuid));
                dataModel.selectMsgGuid = DataModel.GetProperty<string>(nameof(dataModel.selectMsgGuid));
                dataModel.VariableGuid = DataModel.GetProperty<string>(nameof(dataModel.VariableGuid));
            }
            /// <summary>
            /// Not supported here; callers must use GetEventFunctionRegistCode with a management
            /// service.
            /// </summary>
            public string EventFunctionRegistCode => throw new NotSupportedException();

            public List<LibResource> DependentLibs { get; set; }
            public List<VariableInfoModel> InternalVariables => throw new NotSupportedException();

            /// <summary>
            /// Without a management service, only the Guid and Name are wrapped and no code is
            /// built.
            /// </summary>
            public BlockResourceModel GetBlockResourceModel(ICodeManagementService varManageService)
            {
                // 编辑态
                if (varManageService == null)
                {
                    return new EventBlockResourceModel(dataModel.Guid, dataModel.Name, null);
                }
                else
                {
                    return new EventBlockResourceModel(dataModel.Guid, dataModel.Name, GetEventFunctionRegistCode(varManageService), GetLogicCodeSnippet(varManageService));
                }
            }

            public string GetEventFunctionRegistCode(ICodeManagementService varManageService)
            {
                string result = "";
                // Resolves the generated variable name of the controller through its exported
                // fatherGuid.
                string fatherVarName = varManageService.GetVarName(dataModel.fatherGuid);
                var inputmsg = dataModel.inputMsg;
                // Code is emitted only when a message variable is set and its message was exported;
                // otherwise an empty string is returned.
                if (dataModel.VariableGuid != null && inputmsg != null)
                {
                    // For a controller variable "ctl" and topic "sensor", this gives
                    // ctl.setRecvMsg("sensor", eventCall).
                    result = $"{fatherVarName}.setRecvMsg(\"{inputmsg.topic}\", eventCall)";
                }
                return result;
            }


            public string GetImportCodeSnippet(ICodeManagementService varManageService)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Produces one assignment line for each incoming signal of the selected message, in
            /// SignalInMsgs order.
            /// </summary>
            public string GetLogicCodeSnippet(ICodeManagementService varManageService)
            {
                string result = "";
                string fatherVarName = varManageService.GetVarName(dataModel.fatherGuid);
                var inputmsg = dataModel.inputMsg;
                if (dataModel.VariableGuid != null && inputmsg != null)
                {

                    var msg = inputmsg.msg;
                    var topic = inputmsg.topic;
                    // An empty topic gives no lines, although registration code may still be
                    // emitted for it.
                    if (topic != "")
                    {
                        var varMsgName = varManageService.GetVarName(dataModel.selectMsgGuid);
                        // The position of each signal, not its name, selects the member on the
                        // message variable.
                        int index = 0;
                        foreach (var t in msg.SignalInMsgs)
                        {
                            var memberExp = varMsgName + "." + index.GetObjectMemberName();
                            index++;
                            // With message variable "m", controller "ctl", topic "t1" and signal
                            // EName "speed", the first line is m + "." + the member name for 0,
                            // then =ctl.recvMsgs["t1"].datas["speed"], ending with CRLF.
                            result += memberExp + $"={fatherVarName}" + ".recvMsgs[\"" + topic + "\"].datas[\"" + t.EName + "\"]" + "\r\n";
                        }
                    }

                }
                return result;
            }
        }




    }
}
