// Stand-in for the host designer's component base classes, its design (the placed components), the
// settings window and the message box that the components call.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Prism.Mvvm;
using SelviRa.Core.Helpers;
using SelviRa.Core.Interfaces;
using SelviRa.Interfaces;
using SelviRa.Interfaces.ComponentInterface;
using SelviRa.Model;
using SelviRa.Model.ExportModel;
using SelviRa.Model.InnerModel;
using SelviRa.Model.InnerModel.VariableModel;
using SelviRa.Toolkit.Windows;

namespace SelviRa.Core.Interfaces
{
    /// <summary>
    /// What a design knows of a placed component.
    /// </summary>
    public interface ILogicDesignItem
    {
        string Guid { get; }
        object GetAttribute(string AttributeName);
        List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true);
    }
}

namespace SelviRa.Interfaces.ComponentInterface
{
    /// <summary>
    /// What a component knows of the design it is placed in.
    /// </summary>
    public interface ILogicDesign
    {
        List<ILogicDesignItem> TotalInvItems { get; }
        List<VariableInfoModel> GetVariables(bool includeComponentVariable = true, bool includeOutsideClassVariable = true);
    }
}

namespace SelviRa.Toolkit.Interfaces
{
    /// <summary>
    /// A design: the placed components and the variables they give.
    /// </summary>
    public class LogicDesign : ILogicDesign
    {
        public List<ILogicDesignItem> TotalInvItems { get; } = new List<ILogicDesignItem>();

        public List<VariableInfoModel> GetVariables(bool includeComponentVariable = true, bool includeOutsideClassVariable = true)
        {
            var variables = new List<VariableInfoModel>();
            if (includeComponentVariable)
            {
                foreach (var item in TotalInvItems)
                {
                    variables.AddRange(item.GetVariables());
                }
            }
            return variables;
        }
    }
}

namespace SelviRa.Core.ViewModels
{
    public abstract class InvokableBase : BindableBase, ILogicDesignItem
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString();
        public string Name { get; set; }
        public double Width { get; set; } = 100;
        public double Height { get; set; } = 60;
        public bool IsResize { get; set; }
        public bool IsShowBorder { get; set; } = true;
        public ComponentViewStyle ComponentStyle { get; set; }
        public TriggerTypeEnum TriggerType { get; set; }
        public ControlTemplate ViewTemplate { get; set; }
        public ControlTemplate SettingTemplate { get; set; }
        public ControlTemplate ComplexSettingTemplate { get; set; }
        public Color LineColorTop { get; set; }
        public ILogicDesign LogicDesign { get; set; }
        public string RelevanceControllerGuid { get; set; }
        public string Region { get; set; }
        public string FatherId { get; set; }
        public string ErrorText { get; set; }
        public string AssemblyName
        {
            get { return GetType().Assembly.GetName().Name; }
        }

        public virtual void OpenSettingView()
        {
            new SettingView { DataContext = this, Content = new Control { Template = ComplexSettingTemplate } }.ShowDialog();
        }

        public virtual string CheckError(string ErrorText = null)
        {
            this.ErrorText = ErrorText;
            return ErrorText;
        }

        public virtual ElementModel ExportProperties(ElementModel dataModel = null)
        {
            dataModel.Guid = Guid;
            dataModel.Name = Name;
            return dataModel;
        }

        public virtual List<ICodeResourceService> GetCodeResourceServices(ElementModel DataModel)
        {
            return new List<ICodeResourceService>();
        }

        public virtual List<string> GetVariableChangeList(List<string> Keys = null)
        {
            return Keys ?? new List<string>();
        }

        public virtual object GetAttribute(string AttributeName)
        {
            return null;
        }

        public virtual List<VariableInfoModel> GetVariables(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {
            return new List<VariableInfoModel>();
        }

        public virtual List<StructureInfoModel> GetStructures(bool IsSelfBuilt = true, bool isBuiltIncomponent = true)
        {
            return new List<StructureInfoModel>();
        }
    }
}

namespace SelviRa.Core
{
    public abstract class ControllerBase : SelviRa.Core.ViewModels.InvokableBase
    {
    }
}

namespace SelviRa.Toolkit.Windows
{
    public class SettingView : Window
    {
        public SettingView()
        {
            Title = "设置";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}

namespace SelviRa.Common.Controls
{
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }
    }
}

namespace SelviRa.Common
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
