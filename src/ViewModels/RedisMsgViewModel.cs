/*
 * Wraps a RedisMsg for data binding, exposing its topic, receive flag, message name and a lazily
 * built structure view model, with edits written straight into the wrapped model.
 */
using System.Xml.Serialization;

using Newtonsoft.Json;
using Prism.Mvvm;
using Prism.Commands;

using SelviRa.Core.ViewModels;
using SelviRa.Model.InnerModel.ControllerMsgModels;

namespace SelviRa.MFDControllerComponents.ViewModels
{
    internal class RedisMsgViewModel : BindableBase
    {
        public RedisMsg model;

        private MsgDataInfoViewModel _MsgStuct;
        public RedisMsgViewModel(RedisMsg model)
        {
            this.model = model;
        }

        public string Topic
        {
            get
            { return model.topic; }
            set
            {
                // SetProperty writes into the model's own field by ref, so the model and the
                // change notification stay in step.
                if (value != model.topic)
                    SetProperty(ref model.topic, value);
            }
        }

        public string Name { get { return model.msg.Name; } }

        public bool IsRecv
        {
            get
            { return model.isRecv; }
            set
            {
                if (value != model.isRecv)
                    SetProperty(ref model.isRecv, value);
            }
        }

        public MsgDataInfoViewModel MsgStruct
        {
            get
            {
                // Created on first read from the model's message, with this view model as owner.
                if (_MsgStuct == null)
                    _MsgStuct = new MsgDataInfoViewModel(model.msg, this);
                return _MsgStuct;
            }
            set
            {
                if (_MsgStuct != value)
                {
                    // Assigning a new structure also replaces model.msg with its MsgDataInfo,
                    // keeping the model in sync. The value must be non-null.
                    _MsgStuct = value; model.msg = _MsgStuct.MsgDataInfo;
                    RaisePropertyChanged("MsgStruct");
                }
            }
        }
    }
}
