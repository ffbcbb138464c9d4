/*
 * Builds a WPF window that places an MfdController, a RedisMsgSend and a RedisMsgRecv in one
 * LogicDesign, with both message blocks tied to the controller by its Guid. Each component is
 * drawn with its own view template, and a left click on it opens its settings dialog. The button
 * runs Generate, which checks every component, sends its exported properties through JSON and
 * back, and collects its code resource services. If any check failed, only the check report is
 * shown. Otherwise the report is followed by the import code, the controller's variables, the send
 * logic, and the receive registration and logic, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using SelviRa.CodeGenerator.Core;
using SelviRa.Core.ViewModels;
using SelviRa.Interfaces;
using SelviRa.MFDControllerComponents.ViewModels;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.ExportModel;
using SelviRa.Toolkit.Interfaces;

namespace SelviRa.MFDControllerComponents.Example
{
    /// <summary>
    /// The host's part and no more: places the three components in a design, shows them, opens their
    /// settings on a click, and asks them for their checks, saved form and code.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var design = new LogicDesign();
            // MfdController is internal: a host finds it by its type name in the component assembly.
            var controller = (InvokableBase)Activator.CreateInstance(
                typeof(RedisMsgSend).Assembly.GetType("SelviRa.MFDControllerComponents.ViewModels.MfdController"));
            var send = new RedisMsgSend { RelevanceControllerGuid = controller.Guid };
            var recv = new RedisMsgRecv { RelevanceControllerGuid = controller.Guid };
            var components = new InvokableBase[] { controller, send, recv };

            var canvas = new WrapPanel();
            foreach (var component in components)
            {
                // The type name becomes the component's Name, which heads its line in the check
                // report that Generate writes.
                component.Name = component.GetType().Name;
                // Each component gets the design and is listed in TotalInvItems, so
                // design.GetVariables in Generate gathers the variables of all three components.
                component.LogicDesign = design;
                design.TotalInvItems.Add(component);
                // The view draws the component's own ViewTemplate at the component's size, with
                // the component as its DataContext.
                var view = new Control { Template = component.ViewTemplate, DataContext = component, Width = component.Width, Height = component.Height, Margin = new Thickness(8) };
                // Since C# 5 a foreach variable is new on each pass, so each view's click opens
                // the settings of its own component.
                view.MouseLeftButtonUp += (sender, e) => component.OpenSettingView();
                canvas.Children.Add(view);
            }

            var output = new TextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            var generate = new Button { Content = "检查并生成代码", Margin = new Thickness(8) };
            // Each click replaces the whole output text, so nothing is kept between runs.
            generate.Click += (sender, e) => output.Text = Generate(design, components);
            var root = new DockPanel();
            // The canvas and the button dock to the top in the order they are added. The output
            // box is added last and fills the rest, because a DockPanel's last child fills by
            // default.
            DockPanel.SetDock(canvas, Dock.Top);
            DockPanel.SetDock(generate, Dock.Top);
            root.Children.Add(canvas);
            root.Children.Add(generate);
            root.Children.Add(output);
            application.Run(new Window { Title = "MFD控制器组件示例", Width = 800, Height = 600, Content = root });
        }

        /// <summary>
        /// Returns only the check report when any component fails its check. Otherwise it returns
        /// the report followed by the generated Python.
        /// </summary>
        private static string Generate(LogicDesign design, InvokableBase[] components)
        {
            var text = new StringBuilder();
            var services = new List<ICodeResourceService>();
            bool hasError = false;
            foreach (var component in components)
            {
                string error = component.CheckError();
                // The flag is or-ed, so one failure does not stop the loop, and every component is
                // still checked and listed.
                hasError |= !string.IsNullOrEmpty(error);
                text.AppendLine(component.Name + "：" + (string.IsNullOrEmpty(error) ? "检查通过" : error));
                // Saved to JSON and read back, as a design file is.
                var saved = JsonConvert.DeserializeObject<ElementModel>(JsonConvert.SerializeObject(component.ExportProperties()));
                // Services are appended in array order: controller, send, receive.
                services.AddRange(component.GetCodeResourceServices(saved));
            }
            if (hasError)
            {
                return text.ToString();
            }

            // Takes services by position: index 0 as the controller's, 1 as the send block's and 2
            // as the receive block's. This holds only while each component, in array order, gives
            // exactly one service.
            var controllerService = (IPyCodeResourceService)services[0];
            // The naming service covers the design's variables and the controller's internal ones,
            // so the snippets below can name both.
            var names = new CodeManagementService(design.GetVariables().Concat(controllerService.InternalVariables));
            text.AppendLine().AppendLine(controllerService.GetImportCodeSnippet(names));
            foreach (var variable in controllerService.InternalVariables)
            {
                // A variable without a VariableName is written under its Guid.
                text.AppendLine((variable.VariableName ?? variable.Guid) + " = " + variable.VariableValue);
            }
            text.AppendLine(((RedisMsgSend.ResourceService)services[1]).GetLogicCodeSnippet(names));
            var block = (EventBlockResourceModel)((RedisMsgRecv.ResourceService)services[2]).GetBlockResourceModel(names);
            // Writes a blank line, the event registration, and then the receive logic, which is
            // appended without a further line break.
            text.AppendLine().AppendLine(block.EventFunctionRegistCode).Append(block.LogicCode);
            return text.ToString();
        }
    }
}
