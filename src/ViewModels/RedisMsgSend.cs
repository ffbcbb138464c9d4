/*
 * Provides a design element that lets the user pick one of its parent controller's outgoing
 * messages, bind that message's signals to expressions, and emit Python code that publishes the
 * message. The parent is found in the logic design by RelevanceControllerGuid, and its
 * "outputMsgs" attribute supplies the messages, both when the editor is built and when exporting.
 * OkCommand copies the editor's bindings into msgDataBindingEditInfo, which CheckError,
 * GetVariableChangeList and ExportProperties all read. ExportProperties produces a
 * RedisMsgSendModel, and the nested ResourceService rebuilds that model and turns it into the
 * publish snippet.
 */
using SelviRa.Core.Helpers;
using SelviRa.Core.Interfaces;
using SelviRa.Core.ViewModels;
using SelviRa.Interfaces;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model.Attributes;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Toolkit.Interfaces;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.MFDControllerComponents.ExportModel;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelviRa.MFDControllerComponents.ViewModels
{
    public class RedisMsgSend : InvokableBase
    {
        /// <summary>
        /// Re-resolved on every call to loadIcdMsgs or ExportProperties; ExportProperties writes
        /// its Guid into fatherGuid.
        /// </summary>
        private ILogicDesignItem fatherController;
        /// <summary>
        /// Shared by all instances and loaded once by the static constructor, so every instance
        /// reads its templates from the same dictionary.
        /// </summary>
        private static ResourceDictionary templateDic;
        string selectMsgName;
        /// <summary>
        /// Rebuilt on every read of DataMsgEditorViewModel, so a value assigned through the setter
        /// lasts only until the next read.
        /// </summary>
        MsgDataBindingEditorViewModel dataMsgEditorViewModel = null;
        private DelegateCommand<Window> _OkCommand;
        private DelegateCommand<Window> _CancelCommand;

        const string TemplateUri = @"pack://application:,,,/SelviRa.MFDControllerComponents;component/Resource/Styles/MFDControllerComponentsStyles.xaml";

        /// <summary>
        /// Holds the list from the most recent successful parent lookup. If the parent is not found
        /// later, ExportProperties matches against this earlier list, or finds nothing when it is
        /// still null.
        /// </summary>
        [JsonIgnore]
        List<RedisMsg> outputMsgs { get; set; }

        static RedisMsgSend()
        {
            templateDic = new ResourceDictionary { Source = new Uri(TemplateUri) };
        }

        /// <summary>
        /// Persistent binding state: the selected message guid and the signal bindings keyed by
        /// guid and by name. The same instance is handed to the editor and exported as is.
        /// </summary>
        public MsgDataBindingEditInfo msgDataBindingEditInfo = new MsgDataBindingEditInfo();

        public RedisMsgSend() : base()
        {
            this.ViewTemplate = templateDic["RedisMsgSendViewTemplate"] as ControlTemplate;
            // The setting and complex-setting templates both use the same resource key.
            this.SettingTemplate = templateDic["RedisMsgSendComplexSettingTemplate"] as ControlTemplate;
            this.ComplexSettingTemplate = templateDic["RedisMsgSendComplexSettingTemplate"] as ControlTemplate;

            this.ComponentStyle = Core.Helpers.ComponentViewStyle.CustomStyle;
            this.IsResize = false;
        }

        public string SelectMsgName
        {
            get
            {
                return selectMsgName;
            }
            set
            {
                this.SetProperty(ref this.selectMsgName, value);
            }
        }

        [CloneParameter(CloneMode.AllowClone, 0)]
        [JsonIgnore]
        public MsgDataBindingEditorViewModel DataMsgEditorViewModel
        {
            // Each read calls loadIcdMsgs, so the editor always reflects the parent's current
            // message list.
            get
            {
                loadIcdMsgs();
                return dataMsgEditorViewModel;
            }
            set
            {
                dataMsgEditorViewModel = value;

                this.RaisePropertyChanged("DataMsgEditorViewModel");

            }
        }

        /// <summary>
        /// Builds the editor from the parent's outgoing messages. With no design or no matching
        /// parent, the editor gets an empty list. Afterwards, SelectMsgName is synced from the
        /// editor's current selection.
        /// </summary>
        private void loadIcdMsgs()
        {
            ObservableCollection<MsgDataInfoViewModel> slaveMsgs = new ObservableCollection<MsgDataInfoViewModel>();

            if (this.LogicDesign != null)
            {
                //找到父级控制器
                this.fatherController = this.LogicDesign.TotalInvItems.Where(x => x.Guid == this.RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    // The attribute must hold a List<RedisMsg>, and the loop below needs it to be
                    // non-null.
                    outputMsgs = (List<RedisMsg>)fatherController.GetAttribute("outputMsgs");
                    foreach (var item in outputMsgs)
                    {
                        // Messages with no signals are left out because there is nothing to bind.
                        if (item.msg.SignalInMsgs.Count > 0)
                            slaveMsgs.Add(new MsgDataInfoViewModel(item.msg, this));
                    }
                }
            }

            // The editor receives the same msgDataBindingEditInfo instance, so a previously saved
            // selection and previously saved bindings carry into it.
            this.dataMsgEditorViewModel = new MsgDataBindingEditorViewModel(msgDataBindingEditInfo, slaveMsgs, this);

            SelectMsgName = dataMsgEditorViewModel.SelectMsg?.Name;
        }

        #region Command
        [CloneParameter(CloneMode.AllowClone, 0)]
        [JsonIgnore]
        public DelegateCommand<Window> OkCommand
        {
            get
            {
                return _OkCommand ?? (
                    _OkCommand = new DelegateCommand<Window>((Window wins) =>
                    {
                        // Both dictionaries are cleared and refilled, so signals no longer in the
                        // editor do not linger. For a signal with guid G and name N, dict[G] and
                        // dictName[N] point to the same binding object. If two signals share a
                        // name, the later one wins in dictName.
                        var dict = msgDataBindingEditInfo.signalBindingInfoDict;    //以guid为键
                        var dictName = msgDataBindingEditInfo.signalBindingInfoDictName;    //以信号名为键
                        dict.Clear();
                        dictName.Clear();
                        foreach (var item in dataMsgEditorViewModel.SignalInMsgBindingViewModels)
                        {
                            dict[item.SignalInMsgViewModel.Guid] = item.SignalBindingInfoViewModel.signalBindingInfo;
                            dictName[item.SignalBindingInfoViewModel.Name] = item.SignalBindingInfoViewModel.signalBindingInfo;
                        }
                        SelectMsgName = dataMsgEditorViewModel.SelectMsg?.Name;
                        // Only a SettingView window is closed; any other window stays open after
                        // the bindings are saved.
                        if (wins != null && wins is Toolkit.Windows.SettingView)
                        {
                            wins.Close();
                        }
                    }));
            }
        }

        [CloneParameter(CloneMode.AllowClone, 0)]
        [JsonIgnore]
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                return _CancelCommand ??
                    (_CancelCommand = new DelegateCommand<Window>((Window wins) =>
                    {
                        // The binding dictionaries are left untouched, because only OkCommand
                        // copies the editor's bindings into them.
                        if (wins != null)
                            wins.Close();
                    }));
            }
        }
        #endregion

        /// <summary>
        /// The dataModel argument is not used; a fresh RedisMsgSendModel is always filled. The
        /// parent is looked up again, and the first outgoing message whose guid equals
        /// selectMsgGuid becomes outputMsg. If nothing matches, outputMsg stays null.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            RedisMsgSendModel exStruct = new RedisMsgSendModel();
            base.ExportProperties(exStruct);

            if (this.LogicDesign != null)
            {
                //找到父级控制器
                this.fatherController = this.LogicDesign.TotalInvItems.Where(x => x.Guid == this.RelevanceControllerGuid).FirstOrDefault();
                if (fatherController != null)
                {
                    outputMsgs = (List<RedisMsg>)fatherController.GetAttribute("outputMsgs");
                }
            }
            if (outputMsgs != null)
            {
                foreach (var item in outputMsgs)
                {
                    // Example: with messages A and B, and selectMsgGuid equal to B's msg.Guid,
                    // outputMsg is B's RedisMsg.
                    if (item.msg.Guid == msgDataBindingEditInfo.selectMsgGuid)
                    {
                        exStruct.outputMsg = item;
                        break;
                    }
                }
            }

            // The same instance is exported, so later edits to it also show in this exported
            // model.
            exStruct.msgDataBindingEditInfo = msgDataBindingEditInfo;
            // The parent controller found above gives fatherGuid; without one it stays null.
            exStruct.fatherGuid = fatherController?.Guid;

            return exStruct;
        }

        /// <summary>
        /// The message check runs first, then the signal check. A signal failure overwrites any
        /// earlier text, so with no message selected and an unassigned signal, only the
        /// unassigned-signal text is reported. LogicDesign must be non-null whenever a message is
        /// selected.
        /// </summary>
        public override string CheckError(string ErrorText = null)
        {
            this.ErrorText = "";

            if (string.IsNullOrEmpty(msgDataBindingEditInfo.selectMsgGuid))
                this.ErrorText = "未选择消息";
            else if (this.LogicDesign.GetVariables().Where(x => x.Guid == msgDataBindingEditInfo.selectMsgGuid).FirstOrDefault() == null)
                this.ErrorText = "选择的消息不存在或被删除，请重新选择";

            foreach (var item in msgDataBindingEditInfo.signalBindingInfoDict)
            {
                // A signal counts as assigned if it keeps its original value or has a non-empty
                // expression. The first unassigned signal stops the scan.
                if (!item.Value.isUseOriginalValue && string.IsNullOrEmpty(item.Value.bindingVarExp))
                {
                    this.ErrorText = "发送的消息存在未赋值的信号";
                    break;
                }
            }
            return base.CheckError(this.ErrorText);
        }

        public override List<string> GetVariableChangeList(List<string> Keys = null)
        {
            List<string> keys = base.GetVariableChangeList(Keys);
            // An empty selection adds no key.
            if (!string.IsNullOrEmpty(msgDataBindingEditInfo.selectMsgGuid))
                keys.Add(msgDataBindingEditInfo.selectMsgGuid);
            return keys;
        }

        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            List<ICodeResourceService> retService = new List<ICodeResourceService>();
            var service = new ResourceService(DataModel);
            retService.Add(service);

            return retService;
        }

        /// <summary>
        /// Rebuilds the exported send model from a generic ElementModel and generates the Python
        /// that fills and publishes the selected message.
        /// </summary>
        public class ResourceService : IPyCodeResourceService
        {
            RedisMsgSendModel dataModel;



            /// <summary>
            /// The property names must match the RedisMsgSendModel properties that ExportProperties
            /// sets.
            /// </summary>
            public ResourceService(ElementModel DataModel)
            {
                dataModel = new RedisMsgSendModel();
                dataModel.msgDataBindingEditInfo = DataModel.GetProperty<MsgDataBindingEditInfo>("msgDataBindingEditInfo");
                dataModel.outputMsg = DataModel.GetProperty<RedisMsg>("outputMsg");
                dataModel.fatherGuid = DataModel.GetProperty<string>("fatherGuid");
            }

            public string HandleGuid
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public List<LibResource> DependentLibs { get; set; }
            public List<VariableInfoModel> InternalVariables
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public string GenHandleCodes(string parameterName)
            {
                throw new NotImplementedException();
            }
            public string GetImportCodeSnippet(ICodeManagementService varManageService)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// For each signal of the message that has a binding by guid, this emits an assignment
            /// of the bound expression to a message member, plus an append of (EName, member) to
            /// dataitems. These lines are wrapped in a dataitems=[] header and a publish call on
            /// the controller variable.
            /// </summary>
            public string GetLogicCodeSnippet(ICodeManagementService varManageService)
            {
                string logicCode = "";

                string publishData = "";
                string topic = "";

                // This controller variable is the object whose publish method the snippet calls.
                string controllerVarName = varManageService.GetVarName(this.dataModel.fatherGuid);


                RedisMsg redisMsg = dataModel.outputMsg;
                // No message was exported when none matched the selection, so there is nothing
                // to publish.
                if (redisMsg == null)
                    return logicCode;
                // The index advances only for bound signals. For signals A (bound), B (unbound)
                // and C (bound), A uses member 0 and C uses member 1.
                int i = 0;
                var msgVarName = varManageService.GetVarName(redisMsg.msg.Guid);
                foreach (var item in redisMsg.msg.SignalInMsgs)
                {
                    if (dataModel.msgDataBindingEditInfo.signalBindingInfoDict.ContainsKey(item.Guid))
                    {
                        string bindingVarExp = dataModel.msgDataBindingEditInfo.signalBindingInfoDict[item.Guid].bindingVarExp;

                        string memberExp = msgVarName + "." + CodeGenerator.Core.CodeGeneratorCoreHelper.GetObjectMemberName(i);
                        i++;

                        publishData += memberExp + "=" + bindingVarExp + "\r\n";
                        publishData += "dataitems.append((\"" + item.EName + "\"," + memberExp + "))\r\n";

                    }
                }


                topic = redisMsg.topic;
                // With an empty topic, no code is emitted even when signals are bound.
                if (topic != "")
                {
                    logicCode += "\r\ndataitems=[]\r\n";
                    logicCode += publishData;
                    logicCode += "\r\n" + controllerVarName + ".publish(\"" + topic + "\",dataitems)";
                }

                return logicCode;
            }
        }
    }
}
