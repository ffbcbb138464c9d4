/*
 * Keeps outgoing and incoming Redis messages for a controller element, lets a settings window edit
 * them, and derives variables, structures, validation text and Python code resources from them.
 * The two JSON strings hold the saved messages. The message lists are rebuilt from those strings
 * on first read, and the two view-model collections are built from the lists on first read. The
 * add, delete and import commands change only the view-model collections; OkCommand copies their
 * models back into the lists and reserializes the JSON. GetVariables, GetStructures, CheckError
 * and GetCodeResourceServices read the lists, while file export reads the view-model collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Prism.Commands;
using System.Windows;
using System.IO;
using Newtonsoft.Json.Linq;
using SelviRa.Common.Controls;
using System.Windows.Forms;
using Prism.Mvvm;
using System.Windows.Controls;
using System.Windows.Media;
using SelviRa.Model.Attributes;
using SelviRa.Common;
using SelviRa.Interfaces;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Core.ViewModels;
using SelviRa.Core;
using SelviRa.Core.Helpers;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;
using SelviRa.Model.InnerModel.VariableModel;
using System.Reflection;
using SelviRa.MFDControllerComponents.ExportModel;
using SelviRa.Toolkit.ViewMdoels;
using SelviRa.Toolkit.Windows;
using SelviRa.CodeGenerator.Core;
using SelviRa.Model.Enums;
using SelviRa.Model.ExportModel;
using HandyControl.Controls;
using Window = System.Windows.Window;

namespace SelviRa.MFDControllerComponents.ViewModels
{
    class MfdController : ControllerBase
    {


        /// <summary>
        /// Loaded once by the static constructor and shared by every instance; each constructor
        /// looks up its templates here by key.
        /// </summary>
        private static ResourceDictionary templateDic;
        private const string TemplateUri = "pack://application:,,,/SelviRa.MFDControllerComponents;component/Resource/Styles/MFDControllerComponentsStyles.xaml";

        /// <summary>
        /// Serialized form of the saved outgoing messages. Json.NET includes public fields by
        /// default, while the list properties below carry JsonIgnore, so under Json.NET these two
        /// strings carry the messages. An empty string means no messages.
        /// </summary>
        public string outputMsgsJson = "";
        public string inputMsgsJson = "";

        /// <summary>
        /// Backing lists, null until first read through the properties below.
        /// </summary>
        private List<RedisMsg> _outputMsgs;
        private List<RedisMsg> _inputMsgs;
        /// <summary>
        /// Lazily built. On the first read an empty outputMsgsJson yields an empty list, and any
        /// other value is deserialized. Later reads return that same list and never look at the
        /// JSON again, so a later change to outputMsgsJson has no effect until the backing field is
        /// null again.
        /// </summary>
        [JsonIgnore]
        public List<RedisMsg> outputMsgs
        {
            get
            {
                if (_outputMsgs == null)
                {
                    _outputMsgs = new List<RedisMsg>();
                    if (outputMsgsJson != "")
                    {
                        _outputMsgs = JsonConvert.DeserializeObject<List<RedisMsg>>(outputMsgsJson);
                    }
                }
                return _outputMsgs;
            }
            set
            {
                if (value != _outputMsgs)
                {
                    _outputMsgs = value;
                    RaisePropertyChanged("outputMsgs");
                }
            }
        }

        /// <summary>
        /// Same lazy rule as outputMsgs, fed from inputMsgsJson.
        /// </summary>
        [JsonIgnore]
        public List<RedisMsg> inputMsgs
        {
            get
            {
                if (_inputMsgs == null)
                {
                    _inputMsgs = new List<RedisMsg>();
                    if (inputMsgsJson != "")
                    {
                        _inputMsgs = JsonConvert.DeserializeObject<List<RedisMsg>>(inputMsgsJson);
                    }
                }
                return _inputMsgs;
            }
            set
            {
                if (value != _inputMsgs)
                {
                    _inputMsgs = value;
                    RaisePropertyChanged("inputMsgs");
                }
            }
        }


        /// <summary>
        /// CheckError requires this to parse as an IP address, and code generation places it in the
        /// controller constructor call.
        /// </summary>
        private string _ServerIP = "127.0.0.1";
        public string ServerIP
        {
            get { return this._ServerIP; }
            set { this.SetProperty(ref this._ServerIP, value); }
        }
        /// <summary>
        /// Like the other command properties, this is created on first read and cached in its field
        /// below. AddMsg expects "AddInputMsg" or "AddOutputMsg" as its parameter.
        /// </summary>
        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand<object> AddMsg
        {
            get
            {
                return addMsg ?? (addMsg = new DelegateCommand<object>(AddMsgFunc));
            }
        }



        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand DelMsg
        {
            get
            {
                return delMsg ?? (delMsg = new DelegateCommand(DelMsgFunc));
            }
        }


        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand AddSig
        {
            get
            {
                return addSig ?? (addSig = new DelegateCommand(AddSigFunc));
            }
        }


        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand<object> DelSig
        {
            get
            {
                return delSig ?? (delSig = new DelegateCommand<object>(DelSigFunc));
            }
        }

        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand ImportRedisNet
        {
            get
            {
                return importRedisNet ?? (importRedisNet = new DelegateCommand(ImportRedisNetFunc));
            }
        }


        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand ImportRedisMsg
        {
            get
            {
                return importRedisMsg ?? (importRedisMsg = new DelegateCommand(ImportRedisMsgFunc));
            }
        }

        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand<Window> OkCommand
        {
            get
            {
                if (_OkCommand == null)
                {
                    // Both lists are cleared and refilled from the view-model models in collection
                    // order, then both JSON strings are rewritten. This is the only place where
                    // window edits reach the lists and the JSON. The window is closed only when it
                    // is a SettingView; any other window stays open after saving.
                    _OkCommand = new DelegateCommand<Window>((wins) =>
                    {
                        //保存属性             
                        outputMsgs.Clear();
                        foreach (var item in SendMsgViewModel)
                        {
                            outputMsgs.Add(item.model);
                        }
                        inputMsgs.Clear();
                        foreach (var item in RecvMsgViewModel)
                        {
                            inputMsgs.Add(item.model);
                        }
                        inputMsgsJson = JsonConvert.SerializeObject(inputMsgs);
                        outputMsgsJson = JsonConvert.SerializeObject(outputMsgs);
                        if (wins != null && wins is SettingView)
                        {
                            wins.Close();
                        }
                    });
                }
                return _OkCommand;
            }
        }


        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    // Closes the window without copying anything back, so the lists and JSON keep
                    // their last saved state. The view-model collections are not rebuilt, so edits
                    // made in the window are still held there in memory.
                    _CancelCommand = new DelegateCommand<Window>((wins) =>
                    {
                        if (wins != null)
                        {
                            wins.Close();
                        }
                    });
                }
                return _CancelCommand;
            }
        }

        [JsonIgnore]
        [CloneParameter()]
        public DelegateCommand<object> ExportRedisNet
        {
            get
            {
                return exportRedisNet ?? (exportRedisNet = new DelegateCommand<object>(ExportRedisNetFunc));
            }
        }
        private DelegateCommand<object> addMsg;
        private DelegateCommand delMsg;
        private DelegateCommand addSig;
        private DelegateCommand<object> delSig;
        private DelegateCommand importRedisNet;
        private DelegateCommand importRedisMsg;
        private DelegateCommand<Window> _OkCommand;
        private DelegateCommand<Window> _CancelCommand;
        private DelegateCommand<object> exportRedisNet;
        /// <summary>
        /// Reads the resource dictionary from TemplateUri once, before the first instance is built.
        /// </summary>
        static MfdController()
        {
            //获得XAML文件中的数据模板
            templateDic = new ResourceDictionary { Source = new Uri(TemplateUri) };
        }


        /// <summary>
        /// Built from the lists on first read; afterwards they are separate collections that hold
        /// edits until OkCommand copies them back.
        /// </summary>
        private ObservableCollection<RedisMsgViewModel> sendMsgViewModel;
        private ObservableCollection<RedisMsgViewModel> recvMsgViewModel;


        [JsonIgnore]
        [CloneParameter()]
        public ObservableCollection<RedisMsgViewModel> SendMsgViewModel
        {
            get
            {
                if (sendMsgViewModel == null)
                {
                    sendMsgViewModel = new ObservableCollection<RedisMsgViewModel>();
                    foreach (var item in this.outputMsgs)
                    {
                        sendMsgViewModel.Add(new RedisMsgViewModel(item));
                    }
                }
                return sendMsgViewModel;
            }

            set
            {
                if (value != sendMsgViewModel)
                {
                    sendMsgViewModel = value;
                    RaisePropertyChanged("SendMsgViewModel");
                }
            }
        }


        [JsonIgnore]
        [CloneParameter()]
        public ObservableCollection<RedisMsgViewModel> RecvMsgViewModel
        {
            get
            {
                if (recvMsgViewModel == null)
                {
                    recvMsgViewModel = new ObservableCollection<RedisMsgViewModel>();
                    foreach (var item in this.inputMsgs)
                    {
                        recvMsgViewModel.Add(new RedisMsgViewModel(item));
                    }
                }
                return recvMsgViewModel;
            }

            set
            {
                if (value != recvMsgViewModel)
                {
                    recvMsgViewModel = value;
                    RaisePropertyChanged("RecvMsgViewModel");
                }
            }
        }
        /// <summary>
        /// Selected message shown in the editor; the delete, signal and structure-import commands
        /// all act on it.
        /// </summary>
        private RedisMsgViewModel selectMsg;
        [JsonIgnore]
        public RedisMsgViewModel SelectMsg
        {
            get { return selectMsg; }
            set
            {
                // A null value, such as a tree node that is not a message, changes nothing: the
                // previous selection and visibility stay. A non-null value makes the detail panel
                // visible through isSelectMsg, whose setter also raises isDisplayTip.
                if (value != null)
                {
                    isDisplayTip = Visibility.Hidden;
                    RaisePropertyChanged("isDisplayTip");
                    isSelectMsg = Visibility.Visible;
                    RaisePropertyChanged("isSelectMsg");
                }
                // Reassigning the current message raises no change notification.
                if (value != null && value != selectMsg)
                {
                    SetProperty(ref this.selectMsg, value);
                }
            }
        }
        private Visibility _isSelectMsg = Visibility.Hidden;
        /// <summary>
        /// 选中消息
        /// </summary>
        [JsonIgnore]
        public Visibility isSelectMsg
        {
            get { return _isSelectMsg; }
            set
            {
                // Raises both names because isDisplayTip is computed from this value.
                if (value != _isSelectMsg)
                {
                    _isSelectMsg = value;
                    RaisePropertyChanged("isSelectMsg");
                    RaisePropertyChanged("isDisplayTip");
                }
            }
        }

        /// <summary>
        /// Visible exactly when isSelectMsg is Hidden, so the tip and the detail panel never show
        /// together. Its value always comes from isSelectMsg; the setter stores nothing.
        /// </summary>
        public Visibility isDisplayTip
        {
            get
            {
                if (isSelectMsg == Visibility.Hidden)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            set
            {

            }
        }

        /// <summary>
        /// The view template and both settings templates come from the shared dictionary, and both
        /// settings templates use the same key. Size is fixed at 100 by 125 with resizing off.
        /// </summary>
        public MfdController()
        {
            this.ViewTemplate = templateDic["MfdControllerViewTemplate"] as ControlTemplate;
            this.SettingTemplate = templateDic["MfdControllerComplexSettingTemplate"] as ControlTemplate;
            this.ComplexSettingTemplate = templateDic["MfdControllerComplexSettingTemplate"] as ControlTemplate;
            this.LineColorTop = Colors.Blue;
            this.Width = 100;
            this.Height = 125;
            this.IsResize = false;
        }

        public override void OpenSettingView()
        {
            base.OpenSettingView();
        }
        /// <summary>
        /// Adds a new message to the collection chosen by the command parameter and selects it; any
        /// other parameter adds nothing. The name is the first free one of the form 新消息N within
        /// that collection only, so an input and an output message can share a name. Trace with
        /// 新消息1 and 新消息2 taken: i=1 gives 新消息1 again, i=2 gives 新消息2, i=3 gives the free 新消息3.
        /// </summary>
        public void AddMsgFunc(object obj)
        {
            // Created before either branch, so both branches set up the same fresh object.
            RedisMsgViewModel redisMsgViewModel = new RedisMsgViewModel(new RedisMsg());
            List<string> name = new List<string>();
            if (obj.ToString() == "AddInputMsg")
            {
                foreach (var item in RecvMsgViewModel)
                {
                    name.Add(item.model.msg.Name);
                }
                string newName = "新消息1";
                int i = 0;
                while (name.Contains(newName))
                {
                    i++;
                    newName = $"新消息{i}";
                }
                redisMsgViewModel.MsgStruct.Name = newName;
                RecvMsgViewModel.Add(redisMsgViewModel);
                SelectMsg = redisMsgViewModel;
            }

            if (obj.ToString() == "AddOutputMsg")
            {
                foreach (var item in SendMsgViewModel)
                {
                    name.Add(item.model.msg.Name);
                }
                string newName = "新消息1";
                int i = 0;
                while (name.Contains(newName))
                {
                    i++;
                    newName = $"新消息{i}";
                }
                redisMsgViewModel.MsgStruct.Name = newName;
                // Output messages get the topic "RedisEvents" and are marked as not received;
                // input messages keep the view model's defaults for both.
                redisMsgViewModel.Topic = "RedisEvents";
                redisMsgViewModel.IsRecv = false;
                SendMsgViewModel.Add(redisMsgViewModel);
                SelectMsg = redisMsgViewModel;
            }

        }

        /// <summary>
        /// Removes the selection from whichever collection holds it; removing it from the other
        /// collection changes nothing. Next, a fresh empty message becomes the selection. Through
        /// the SelectMsg setter this makes the panel visible, so isSelectMsg is set to Hidden
        /// afterwards to bring the tip back. Swapping these two steps would leave the empty message
        /// on screen.
        /// </summary>
        public void DelMsgFunc()
        {
            RecvMsgViewModel.Remove(SelectMsg);
            SendMsgViewModel.Remove(SelectMsg);
            SelectMsg = new RedisMsgViewModel(new RedisMsg());
            isSelectMsg = Visibility.Hidden;
            isDisplayTip = Visibility.Visible;
        }

        /// <summary>
        /// Appends a signal named 未命名 to the selected message's structure, so a message must be
        /// selected first.
        /// </summary>
        public void AddSigFunc()
        {
            SignalInMsg signalInMsg = new SignalInMsg();
            signalInMsg.Name = "未命名";
            SelectMsg.MsgStruct.NewObservableSignalInMsgs.Add(new SignalInMsgViewModel(signalInMsg));
        }

        /// <summary>
        /// Parameters that are not signal view models are ignored. A signal is removed from the
        /// selected message only after the user confirms with OK.
        /// </summary>
        public void DelSigFunc(object obj)
        {
            SignalInMsgViewModel signalInMessage = obj as SignalInMsgViewModel;
            if (signalInMessage != null)
            {
                if (MessageBoxEx.Show("您确定要删除吗？", "提示：", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    SelectMsg.MsgStruct.NewObservableSignalInMsgs.Remove(signalInMessage);
                }
            }
        }

        /// <summary>
        /// Path of the last file chosen for export. It is set as soon as the dialog returns OK,
        /// before the write, and OpenGenFile reads it.
        /// </summary>
        public string ExportFilePath = "";
        /// <summary>
        /// Writes one JSON object whose RedisMsgs list holds the send messages followed by the
        /// receive messages. They are taken from the view-model collections, so unsaved window
        /// edits are included. ImportRedisNetFunc reads the same shape back and sorts each entry by
        /// its isRecv value. Any exception while building or writing shows a Growl error instead of
        /// propagating.
        /// </summary>
        public void ExportRedisNetFunc(object obj)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".mfd";
            saveFileDialog.Filter = "Excel Files (*.mfd)|*.mfd|All files(*.*)|*.*";
            saveFileDialog.FileName = "MFD控制器导出";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportFilePath = saveFileDialog.FileName;
                try
                {
                    ExportRedisMsg exportRedisMsg = new ExportRedisMsg();
                    foreach (var item in SendMsgViewModel)
                    {
                        exportRedisMsg.RedisMsgs.Add(item.model);
                    }
                    foreach (var item in RecvMsgViewModel)
                    {
                        exportRedisMsg.RedisMsgs.Add(item.model);
                    }

                    string text = JsonConvert.SerializeObject(exportRedisMsg);
                    File.WriteAllText(ExportFilePath, text);
                    Growl.Success("导出消息成功");
                }
                catch (Exception)
                {
                    Growl.Error("导出消息失败");
                }
            }

        }

        /// <summary>
        /// Shows a file dialog for browsing only; neither its result nor the chosen file is used.
        /// </summary>
        public void OpenGenFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string path = string.IsNullOrEmpty(ExportFilePath) ? "" : Path.GetDirectoryName(ExportFilePath);

            // ExportFilePath holds the exported file, so its folder is opened. Nothing opens before
            // an export.
            if (!Directory.Exists(path))
            {
                return;
            }
            openFileDialog.InitialDirectory = path;
            openFileDialog.Title = "消息导出文件目录";

            openFileDialog.ShowDialog();
        }

        /// <summary>
        /// Appends messages from an exported file to the view-model collections without clearing
        /// them or checking names, so importing the same file twice lists each message twice. The
        /// lists and JSON change only on OkCommand.
        /// </summary>
        public void ImportRedisNetFunc()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Title = "请选择MFD配置";
            openFileDialog.Filter = "mfd文件(*.mfd)|*.mfd";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // A file that is not JSON, or that cannot be read, ends in the failure branch
                    // below.
                    JObject jObject = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(openFileDialog.FileName));


                    // A JSON object without a RedisMsgs key is rejected before anything is added.
                    // If an entry fails to parse partway through, the entries before it have
                    // already been added and stay.
                    if (jObject["RedisMsgs"] == null)
                    {
                        Growl.Error("导入失败，不是MFD配置文件");
                        return;
                    }

                    foreach (var item in jObject["RedisMsgs"])
                    {
                        RedisMsg redisMsg = JsonConvert.DeserializeObject<RedisMsg>(item.ToString());
                        RedisMsgViewModel redisMsgViewModel = new RedisMsgViewModel(redisMsg);

                        // Entries with isRecv true go to the receive collection and all others go
                        // to the send collection. The view model's IsRecv is set to match.
                        if (redisMsg.isRecv == true)
                        {
                            redisMsgViewModel.IsRecv = true;
                            RecvMsgViewModel.Add(redisMsgViewModel);
                        }
                        else
                        {
                            redisMsgViewModel.IsRecv = false;
                            SendMsgViewModel.Add(redisMsgViewModel);

                        }

                    }

                }
                catch (Exception ex) when (ex is NullReferenceException || ex is JsonException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Only the filtered exception types become this message; any other exception
                    // propagates to the caller.
                    Growl.Error("导入失败，解析配置文件失败");
                    return;
                }
                // Reached only when every entry was added without an exception.
                Growl.Success("导入完成");
            }

        }

        /// <summary>
        /// Replaces the selected message's structure with a single message definition read from a
        /// file. When the file has signals but no message is selected, reading selectMsg.MsgStruct
        /// throws NullReferenceException, which the filter turns into the same error message.
        /// </summary>
        public void ImportRedisMsgFunc()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // This replaces the selected message's structure only when the file has at least
                // one signal. An empty signal list leaves the message unchanged; a file that can't
                // be read or parsed is reported as in ImportRedisNetFunc.
                try
                {
                    MsgDataInfo msgDataInfo = JsonConvert.DeserializeObject<MsgDataInfo>(File.ReadAllText(openFileDialog.FileName.Trim()));
                    if (msgDataInfo.SignalInMsgs.Count > 0)
                    {
                        selectMsg.MsgStruct = new MsgDataInfoViewModel(msgDataInfo, this);
                    }
                }
                catch (Exception ex) when (ex is NullReferenceException || ex is JsonException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    Growl.Error("导入失败，解析配置文件失败");
                }
            }
        }

        /// <summary>
        /// Wired to a tree view's selection change. A node that is not a message yields null, which
        /// the SelectMsg setter ignores, so the previous selection stays.
        /// </summary>
        public void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectMsg = (e.NewValue as RedisMsgViewModel);
        }

        /// <summary>
        /// Returns the saved lists or their JSON strings by exact, case-sensitive name; any other
        /// name gives null.
        /// </summary>
        public override object GetAttribute(string AttributeName)
        {
            switch (AttributeName)
            {
                case "outputMsgs":
                    return outputMsgs;
                case "inputMsgs":
                    return inputMsgs;
                case "inputMsgsJson":
                    return inputMsgsJson;
                case "outputMsgsJson":
                    return outputMsgsJson;
                default:
                    return null;
            }
        }

        /// <summary>
        /// On top of the base list, adds one object variable for each saved message that has at
        /// least one signal, outputs first and then inputs; messages with no signals get no
        /// variable. The message Guid serves both as the variable Guid and as its object
        /// definition. Its values are the structures whose Guid equals that message Guid. With
        /// isBuiltIncomponent false, only the base variables come back.
        /// </summary>
        public override List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {

            // IsSelfBuilt is false here and isBuiltIncomponent keeps its default of true, so the
            // message structures are present for the Guid match below.
            var structs = this.GetStructures(false);
            var vars = base.GetVariables(IsSelfBuilt, isBuiltIncomponent);
            if (isBuiltIncomponent)
            {
                for (int i = 0; i < outputMsgs.Count; i++)
                {
                    if (outputMsgs[i].msg.SignalInMsgs.Count > 0)
                    {
                        var structureInfos = new ObservableCollection<StructureInfoModel>();
                        structureInfos.AddRange(structs.Where(x => x.Guid == outputMsgs[i].msg.Guid));
                        vars.Add(
                            new VariableInfoModel
                            {
                                Guid = outputMsgs[i].msg.Guid,
                                VariableName = outputMsgs[i].msg.Name,
                                VariableValue = "",
                                VariableType = VariableType.对象类型,
                                ObjectDefineGuid = outputMsgs[i].msg.Guid,
                                ObjectValues = structureInfos,
                                Region = this.Region,
                                VariableSource = VariableSourceEnum.Controller,
                                FatherId = this.FatherId,
                            });
                    }
                }

                for (int i = 0; i < inputMsgs.Count; i++)
                {
                    if (inputMsgs[i].msg.SignalInMsgs.Count > 0)
                    {
                        var structureInfos = new ObservableCollection<StructureInfoModel>();
                        structureInfos.AddRange(structs.Where(x => x.Guid == inputMsgs[i].msg.Guid));
                        vars.Add(
                            new VariableInfoModel
                            {
                                Guid = inputMsgs[i].msg.Guid,
                                VariableName = inputMsgs[i].msg.Name,
                                VariableValue = "",
                                VariableType = VariableType.对象类型,
                                ObjectDefineGuid = inputMsgs[i].msg.Guid,
                                ObjectValues = structureInfos,
                                Region = this.Region,
                                VariableSource = VariableSourceEnum.Controller,
                                FatherId = this.FatherId,
                            });
                    }
                }
            }

            return vars;
        }

        /// <summary>
        /// Extends the base structures with those generated from each saved message that has
        /// signals, outputs before inputs. With isBuiltIncomponent false, only the base list comes
        /// back.
        /// </summary>
        public override List<StructureInfoModel> GetStructures(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {
            var structures = base.GetStructures(IsSelfBuilt, isBuiltIncomponent);
            if (isBuiltIncomponent)
            {

                foreach (var item in outputMsgs)
                {
                    if (item.msg.SignalInMsgs.Count > 0)
                    {
                        structures.AddRange(item.msg.MsgDataInfoConvertToSignalInMsg().GenStructureInfoModels());
                    }
                }
                foreach (var item in inputMsgs)
                {
                    if (item.msg.SignalInMsgs.Count > 0)
                    {
                        structures.AddRange(item.msg.MsgDataInfoConvertToSignalInMsg().GenStructureInfoModels());
                    }
                }
            }

            return structures;
        }

        /// <summary>
        /// Delegates to IPAddress.TryParse, so both IPv4 and IPv6 text pass and host names fail.
        /// </summary>
        public bool isIpLegal(string ipStr)
        {
            System.Net.IPAddress address;
            if (System.Net.IPAddress.TryParse(ipStr, out address))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Each failing check overwrites ErrorText, so only the last failure found reaches the base
        /// call. The order is server address, then input messages, then output messages; within one
        /// message the empty-signal check comes after the topic check. For example, an empty
        /// ServerIP plus an output message with no topic ends with the output-topic text. An empty
        /// address skips the format check. The base receives this method's own text, which is empty
        /// when every check passes.
        /// </summary>
        public override string CheckError(string ErrorText = null)
        {
            this.ErrorText = "";
            if (string.IsNullOrEmpty(ServerIP))
            {
                this.ErrorText = $"控制器存在消息配置错误  ： 其中服务IP地址未填";
            }
            else if (isIpLegal(ServerIP) == false)
            {
                this.ErrorText = $"控制器存在消息配置错误  ： 其中服务IP地址不是合法的IP地址";
            }
            foreach (RedisMsg item in inputMsgs)
            {
                if (string.IsNullOrEmpty(item.topic))
                {
                    this.ErrorText = $"输入消息块中{{{item.msg.Name}}}存在消息配置错误  , 其中{{主题名}}未填";
                }
                if (item.msg.SignalInMsgs.Count() == 0)
                {
                    this.ErrorText = $"输入消息块中{{{item.msg.Name}}}的信号为空";
                }

            }
            foreach (RedisMsg item in outputMsgs)
            {
                if (string.IsNullOrEmpty(item.topic))
                {
                    this.ErrorText = $"输出消息块中{{{item.msg.Name}}}存在消息配置错误  , 其中{{主题名}}未填";
                }
                if (item.msg.SignalInMsgs.Count() == 0)
                {
                    this.ErrorText = $"输出消息块中{{{item.msg.Name}}}的信号为空";
                }

            }

            return base.CheckError(this.ErrorText);
        }

        /// <summary>
        /// Fills a new model from the base properties and then sets the two saved lists and
        /// ServerIP on it.
        /// </summary>
        public override ElementModel ExportProperties(ElementModel dataModel = null)
        {
            MfdControllerModel elementModel = new MfdControllerModel();
            base.ExportProperties(elementModel);
            elementModel.outputMsgs = outputMsgs;
            elementModel.inputMsgs = inputMsgs;
            elementModel.ServerIP = ServerIP;

            return elementModel;
        }

        /// <summary>
        /// Adds the Guid of every saved message, including those without signals, so this list can
        /// name messages that GetVariables leaves out.
        /// </summary>
        public override List<string> GetVariableChangeList(List<string> Keys = null)
        {
            var Tkeys = base.GetVariableChangeList(Keys);

            foreach (var item in outputMsgs)
            {
                Tkeys.Add(item.msg.Guid);
            }
            foreach (var item in inputMsgs)
            {
                Tkeys.Add(item.msg.Guid);
            }

            return Tkeys;
        }

        /// <summary>
        /// Builds a single Python resource service from the given element model rather than from
        /// this instance's state. Every key of DataModel is copied first, then the two message
        /// lists are read again with their concrete type. The service carries the library import,
        /// the class definitions of the messages with signals, one instance variable per such
        /// message, and one controller variable.
        /// </summary>
        public override List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            MfdControllerModel elementModel = new MfdControllerModel();
            foreach (var item in DataModel.Keys)
            {
                elementModel.SetProperty(item, DataModel[item]);
            }

            elementModel.outputMsgs = DataModel.GetProperty<List<RedisMsg>>("outputMsgs");
            elementModel.inputMsgs = DataModel.GetProperty<List<RedisMsg>>("inputMsgs");
            var resourceServices = new List<ICodeResourceService>();
            LibResourceModel libResourceModels = new LibResourceModel(SelviRa.Model.Enums.LibTypeEnum.Python, "RedisController", SelviRa.Model.Enums.ImportTypeEnum.Import, AssemblyName, "WINDHOVER_RedisController");

            ResourceService resourceService = new ResourceService();

            // Definition code for each message with signals is joined with CRLF, outputs first.
            // Messages without signals add nothing, so they get neither a class nor an instance.
            string Snippet = "";
            foreach (RedisMsg item in elementModel.outputMsgs)
            {
                if (item.msg.SignalInMsgs.Count > 0)
                {
                    Snippet += item.msg.GenMsgDataInfoDefineCode() + "\r\n";
                    // The instance variable's identifier is derived from the message Guid by
                    // GenIcdGuid. Its value calls the class named by GetClassName with no
                    // arguments, ending in "() ".
                    resourceService.InternalVariables.Add(new VariableInfoModel
                    {
                        Guid=item.msg.Guid.GenIcdGuid(),
                        VariableType= VariableType.对象类型,
                        VariableValue= item.msg.Guid.GetClassName() + "() ",
                    });

                }

            }
            foreach (RedisMsg item in elementModel.inputMsgs)
            {
                if (item.msg.SignalInMsgs.Count > 0)
                {

                    Snippet += item.msg.GenMsgDataInfoDefineCode() + "\r\n";
                    resourceService.InternalVariables.Add(new VariableInfoModel
                    {
                        Guid = item.msg.Guid.GenIcdGuid(),
                        VariableType = VariableType.对象类型,
                        VariableValue = item.msg.Guid.GetClassName() + "() ",
                    });
                }

            }

            resourceService.ImportCodeSnippet = Snippet;
            resourceService.LibResourceModels.Add(libResourceModels);
            resourceService.DependentLibs.Add(new PythonLibResource(libResourceModels));
            resourceService.InternalVariables.Add(new VariableInfoModel
            {
                Guid = elementModel.Guid,
                VariableType = VariableType.对象类型,
                VariableName = "MFD控制器",
                VariableValue = "WINDHOVER_RedisController.RedisController('"+elementModel.ServerIP+"')"
            });
            resourceServices.Add(resourceService);
            return resourceServices;
        }

        /// <summary>
        /// Plain holder filled by GetCodeResourceServices; GetImportCodeSnippet returns the stored
        /// snippet.
        /// </summary>
        public class ResourceService : IPyCodeResourceService
        {
            public string ImportCodeSnippet { get; set; }

            public string GetImportCodeSnippet(SelviRa.Interfaces.CodeGenerator.ICodeManagementService varManageService)
            {
                return ImportCodeSnippet;
            }

            public List<LibResourceModel> LibResourceModels { get; set; } = new List<LibResourceModel>();
            public List<LibResource> DependentLibs { get; set; } = new List<LibResource>();
            public List<VariableInfoModel> InternalVariables { get; set; } = new List<VariableInfoModel>();
        }
    }
}
