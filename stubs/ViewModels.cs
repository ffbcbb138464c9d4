// Stand-in for the host designer's message view models: a message structure with its signals, and
// the editor that binds an expression to every signal of one chosen message.
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using SelviRa.Core.ViewModels;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.ControllerMsgModels;

namespace SelviRa.Core.ViewModels
{
    /// <summary>
    /// Edits one message structure in place: its name and, through NewObservableSignalInMsgs, its signals.
    /// </summary>
    public class MsgDataInfoViewModel : BindableBase
    {
        public MsgDataInfoViewModel(MsgDataInfo msgDataInfo, object parent)
        {
            MsgDataInfo = msgDataInfo;
            NewObservableSignalInMsgs = new ObservableCollection<SignalInMsgViewModel>(msgDataInfo.SignalInMsgs.Select(x => new SignalInMsgViewModel(x)));
            NewObservableSignalInMsgs.CollectionChanged += (sender, e) =>
            {
                MsgDataInfo.SignalInMsgs.Clear();
                MsgDataInfo.SignalInMsgs.AddRange(NewObservableSignalInMsgs.Select(x => x.SignalInMsg));
            };
        }

        public MsgDataInfo MsgDataInfo { get; }

        public string Guid
        {
            get { return MsgDataInfo.Guid; }
        }

        public string Name
        {
            get { return MsgDataInfo.Name; }
            set
            {
                MsgDataInfo.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public ObservableCollection<SignalInMsgViewModel> NewObservableSignalInMsgs { get; }
    }

    public class SignalInMsgViewModel : BindableBase
    {
        public SignalInMsgViewModel(SignalInMsg signalInMsg)
        {
            SignalInMsg = signalInMsg;
        }

        internal SignalInMsg SignalInMsg { get; }

        public string Guid
        {
            get { return SignalInMsg.Guid; }
        }

        public string Name
        {
            get { return SignalInMsg.Name; }
            set
            {
                SignalInMsg.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string EName
        {
            get { return SignalInMsg.EName; }
            set
            {
                SignalInMsg.EName = value;
                RaisePropertyChanged(nameof(EName));
            }
        }
    }
}

namespace SelviRa.Toolkit.ViewMdoels
{
    /// <summary>
    /// Chooses one message and edits a copy of each of its signals' saved bindings; the chosen
    /// message's Guid is stored in the edit info at once.
    /// </summary>
    public class MsgDataBindingEditorViewModel : BindableBase
    {
        private readonly MsgDataBindingEditInfo editInfo;
        private MsgDataInfoViewModel selectMsg;

        public MsgDataBindingEditorViewModel(MsgDataBindingEditInfo editInfo, ObservableCollection<MsgDataInfoViewModel> msgs, object parent)
        {
            this.editInfo = editInfo;
            Msgs = msgs;
            var savedMsg = msgs.FirstOrDefault(x => x.Guid == editInfo.selectMsgGuid);
            if (savedMsg != null)
            {
                SelectMsg = savedMsg;
            }
        }

        public ObservableCollection<MsgDataInfoViewModel> Msgs { get; }

        public ObservableCollection<SignalInMsgBindingViewModel> SignalInMsgBindingViewModels { get; private set; } = new ObservableCollection<SignalInMsgBindingViewModel>();

        public MsgDataInfoViewModel SelectMsg
        {
            get { return selectMsg; }
            set
            {
                selectMsg = value;
                editInfo.selectMsgGuid = value.Guid;
                SignalInMsgBindingViewModels = new ObservableCollection<SignalInMsgBindingViewModel>(
                    value.NewObservableSignalInMsgs.Select(x => new SignalInMsgBindingViewModel(x, CopySavedBinding(x.Guid))));
                RaisePropertyChanged(nameof(SelectMsg));
                RaisePropertyChanged(nameof(SignalInMsgBindingViewModels));
            }
        }

        private SignalBindingInfo CopySavedBinding(string signalGuid)
        {
            SignalBindingInfo saved;
            if (!editInfo.signalBindingInfoDict.TryGetValue(signalGuid, out saved))
            {
                return new SignalBindingInfo();
            }
            return new SignalBindingInfo { isUseOriginalValue = saved.isUseOriginalValue, bindingVarExp = saved.bindingVarExp };
        }
    }

    public class SignalInMsgBindingViewModel
    {
        public SignalInMsgBindingViewModel(SignalInMsgViewModel signalInMsgViewModel, SignalBindingInfo signalBindingInfo)
        {
            SignalInMsgViewModel = signalInMsgViewModel;
            SignalBindingInfoViewModel = new SignalBindingInfoViewModel(signalInMsgViewModel.Name, signalBindingInfo);
        }

        public SignalInMsgViewModel SignalInMsgViewModel { get; }
        public SignalBindingInfoViewModel SignalBindingInfoViewModel { get; }
    }

    public class SignalBindingInfoViewModel
    {
        public SignalBindingInfoViewModel(string name, SignalBindingInfo signalBindingInfo)
        {
            Name = name;
            this.signalBindingInfo = signalBindingInfo;
        }

        public string Name { get; }
        public SignalBindingInfo signalBindingInfo { get; }
    }
}
