// Stand-in for the host designer's variable models, enums and attributes that the components name.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelviRa.Model.Enums;
using SelviRa.Model.InnerModel.VariableModel;

namespace SelviRa.Model.InnerModel
{
    public class VariableInfoModel
    {
        public string Guid { get; set; }
        public string VariableName { get; set; }
        public string VariableValue { get; set; }
        public VariableType VariableType { get; set; }
        public string ObjectDefineGuid { get; set; }
        public ObservableCollection<StructureInfoModel> ObjectValues { get; set; }
        public string Region { get; set; }
        public string FatherId { get; set; }
        public VariableSourceEnum VariableSource { get; set; }
    }

    /// <summary>
    /// A send block's choice: the message, and each signal's binding by signal Guid and by signal name.
    /// </summary>
    public class MsgDataBindingEditInfo
    {
        public string selectMsgGuid { get; set; }
        public Dictionary<string, SignalBindingInfo> signalBindingInfoDict { get; set; } = new Dictionary<string, SignalBindingInfo>();
        public Dictionary<string, SignalBindingInfo> signalBindingInfoDictName { get; set; } = new Dictionary<string, SignalBindingInfo>();
    }

    public class SignalBindingInfo
    {
        public bool isUseOriginalValue { get; set; }
        public string bindingVarExp { get; set; }
    }
}

namespace SelviRa.Model.InnerModel.VariableModel
{
    public enum VariableType
    {
        对象类型,
    }

    public class StructureInfoModel
    {
        public string Guid { get; set; }
    }
}

namespace SelviRa.Model.InnerModel.TreeNode
{
    public class ComboBoxItemTreeNode
    {
    }
}

namespace SelviRa.Model.Enums
{
    public enum VariableSourceEnum
    {
        Controller,
    }

    public enum LibTypeEnum
    {
        Python,
    }

    public enum ImportTypeEnum
    {
        Import,
    }
}

namespace SelviRa.Model
{
    public enum TriggerTypeEnum
    {
        CalculateValue,
    }
}

namespace SelviRa.Model.Attributes
{
    public enum CloneMode
    {
        AllowClone,
    }

    /// <summary>
    /// Marks a member for the host's copy of a component; nothing here reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CloneParameterAttribute : Attribute
    {
        public CloneParameterAttribute()
        {
        }

        public CloneParameterAttribute(CloneMode mode, int index)
        {
        }
    }
}
