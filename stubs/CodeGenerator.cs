// Stand-in for the host designer's code generator: the resource service interfaces that the
// components implement, the models they hand back, and the variable naming service.
using System.Collections.Generic;
using System.Linq;
using SelviRa.Interfaces.CodeGenerator;
using SelviRa.Model.CodeGeneratorModels;
using SelviRa.Model.Enums;
using SelviRa.Model.InnerModel;

namespace SelviRa.Interfaces
{
    public interface ICodeResourceService
    {
    }

    public interface IPyCodeResourceService : ICodeResourceService
    {
        List<LibResource> DependentLibs { get; }
        List<VariableInfoModel> InternalVariables { get; }
        string GetImportCodeSnippet(ICodeManagementService varManageService);
    }
}

namespace SelviRa.Interfaces.CodeGenerator
{
    public interface ICodeManagementService
    {
        string GetVarName(string guid);
    }
}

namespace SelviRa.CodeGenerator.Core
{
    /// <summary>
    /// Names each variable by its VariableName.
    /// </summary>
    public class CodeManagementService : ICodeManagementService
    {
        private readonly List<VariableInfoModel> variables;

        public CodeManagementService(IEnumerable<VariableInfoModel> variables)
        {
            this.variables = variables.ToList();
        }

        public string GetVarName(string guid)
        {
            return variables.First(x => x.Guid == guid).VariableName;
        }
    }

    public static class CodeGeneratorCoreHelper
    {
        public static string GetObjectMemberName(this int index)
        {
            return "member" + index;
        }
    }
}

namespace SelviRa.Core.Helpers
{
    public static class CodeSnippetSpaceStringHelper
    {
        public const string tabSig = "    ";
    }

    public enum ComponentViewStyle
    {
        CustomStyle,
    }
}

namespace SelviRa.Model.CodeGeneratorModels
{
    public class LibResourceModel
    {
        public LibResourceModel(LibTypeEnum libType, string name, ImportTypeEnum importType, string assemblyName, string alias)
        {
            LibType = libType;
            Name = name;
            ImportType = importType;
            AssemblyName = assemblyName;
            Alias = alias;
        }

        public LibTypeEnum LibType { get; }
        public string Name { get; }
        public ImportTypeEnum ImportType { get; }
        public string AssemblyName { get; }
        public string Alias { get; }
    }

    public abstract class LibResource
    {
    }

    public class PythonLibResource : LibResource
    {
        public PythonLibResource(LibResourceModel libResourceModel)
        {
            LibResourceModel = libResourceModel;
        }

        public LibResourceModel LibResourceModel { get; }
    }

    public class BlockResourceModel
    {
        public string Guid { get; protected set; }
        public string Name { get; protected set; }
    }

    public class EventBlockResourceModel : BlockResourceModel
    {
        public EventBlockResourceModel(string guid, string name, string eventFunctionRegistCode, string logicCode = null)
        {
            Guid = guid;
            Name = name;
            EventFunctionRegistCode = eventFunctionRegistCode;
            LogicCode = logicCode;
        }

        public string EventFunctionRegistCode { get; }
        public string LogicCode { get; }
    }
}
