// Stand-in for the SDK's RAPID access (DRAVEVIO.Robotics.Dcl.Rapid): data, modules and symbol search over the simulated controller's RAPID data.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    /// <summary>
    /// RAPID symbol kinds (flags). The simulation reports CONST data as Constant and VAR and PERS data as Variable.
    /// </summary>
    [Flags]
    public enum SymbolType
    {
        Variable = 1,
        Persistent = 2,
        Constant = 4
    }

    public enum SymbolSearchMethod
    {
        Name
    }

    public enum SymbolSearchOutput
    {
        NonArrayInfo,
        NoInfo
    }

    /// <summary>
    /// Search settings. The simulation honours Types, LocalVisibility, GlobalVisibility and Builtin.
    /// </summary>
    public struct SearchPropertiesLimited
    {
        public SymbolSearchMethod Method;
        public int Line;
        public int Column;
        public int StackFrame;
        public bool Recursive;
        public bool OnlyUsed;
        public bool AliasEqualToBase;
        public bool EqualInReferenceContext;
        public bool ReadOnly;
        public bool ReadWrite;
        public bool LoopVariable;
        public bool Builtin;
        public bool Installed;
        public bool LocalVisibility;
        public bool GlobalVisibility;
        public SymbolSearchOutput Output;
        public SymbolType Types;
    }

    /// <summary>
    /// A place in a module's text (1-based line and column).
    /// </summary>
    public struct TextPos
    {
        public static readonly TextPos Empty = new TextPos(0, 0);

        public TextPos(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line;
        public int Column;
    }

    public class TaskInfo
    {
        public TaskInfo(string taskName)
        {
            Name = taskName;
        }

        public string Name { get; private set; }
    }

    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, TaskInfo task)
        {
            Name = moduleName;
            Task = task;
        }

        public string Name { get; private set; }
        public TaskInfo Task { get; private set; }

        /// <summary>From a module URL such as "/ctrl/RAPID/T_ROB1/MainModule" or "RAPID/T_ROB1/MainModule".</summary>
        public static ModuleInfo CreateFromUrl(string moduleUrl)
        {
            string[] path = SimController.Current.RapidPath(moduleUrl);
            if (path == null || path.Length < 2)
            {
                throw new GeneralException("Not a module URL: " + moduleUrl, GeneralException.Failed);
            }
            return new ModuleInfo(path[1], new TaskInfo(path[0]));
        }
    }

    public class ModuleAttributes
    {
        internal ModuleAttributes(bool readOnly, bool viewOnly)
        {
            ReadOnly = readOnly;
            ViewOnly = viewOnly;
        }

        public bool ReadOnly { get; private set; }
        public bool ViewOnly { get; private set; }
    }

    /// <summary>
    /// A RAPID module of the simulated controller.
    /// </summary>
    public class Module : IDisposable
    {
        private readonly SimController _sim;
        private readonly ModuleInfo _info;

        public Module(ModuleInfo info)
        {
            _sim = SimController.Current;
            _info = info;
        }

        public ModuleAttributes Attributes
        {
            get
            {
                lock (_sim.SyncRoot)
                {
                    SimModule module = _sim.RequireModule(_info.Task.Name, _info.Name);
                    return new ModuleAttributes(module.ReadOnly, module.ViewOnly);
                }
            }
        }

        /// <summary>Where a symbol's declaration stands in the module: line = its place among the module's data.</summary>
        public void GetSymbolDeclaration(string symbolUrl, out TextPos begin, out TextPos end)
        {
            lock (_sim.SyncRoot)
            {
                SimData data = _sim.RequireData(symbolUrl);
                int line = 0;
                foreach (SimData d in _sim.Data)
                {
                    if (d.InModule(data.Task, data.Module))
                    {
                        line++;
                    }
                    if (d == data)
                    {
                        break;
                    }
                }
                begin = new TextPos(line, 1);
                end = new TextPos(line, data.Declaration.Length + 1);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Describes one RAPID data instance. URLs: Url and ModuleUrl are relative ("RAPID/task/module/name"),
    /// CompleteUrl starts with the controller URL.
    /// </summary>
    public class RapidDataInfo
    {
        private readonly SimController _sim;

        internal RapidDataInfo(SimController sim, SimData data)
        {
            _sim = sim;
            Data = data;
        }

        internal SimData Data { get; private set; }

        public string Name { get { return Data.Name; } }
        public string TaskName { get { return Data.Task; } }
        public string ModuleName { get { return Data.Module; } }
        public string ModuleUrl { get { return Data.ModuleUrl; } }
        public string Url { get { return Data.Url; } }
        public string CompleteUrl { get { return _sim.ControllerUrl + "/" + Data.Url; } }
        public int[] Dimensions { get { return (int[])Data.Dimensions.Clone(); } }
        public SymbolType SymbolType { get { return Data.SymbolType; } }
        public bool IsBuiltIn { get { return Data.BuiltIn; } }
        public bool IsLocal { get { return Data.Scope == SimData.LocalScope; } }
        public bool IsTaskLocal { get { return Data.Scope == SimData.TaskScope; } }
        /// <summary>Routine data on the stack; the simulation has none.</summary>
        public bool IsStacked { get { return false; } }
        public bool IsArray { get { return Data.Dimensions.Length > 0; } }
        /// <summary>The RAPID type name, e.g. "tooldata".</summary>
        public string DataType { get { return Data.Type; } }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    /// <summary>
    /// A RAPID data symbol: an existing one, or a new one not yet written (see SimController.WriteData).
    /// </summary>
    public class RapidData : IDisposable
    {
        public enum ValueType
        {
            Declaration,
            Value
        }

        private readonly SimController _sim;

        public RapidData(RapidDataInfo info)
        {
            _sim = SimController.Current;
            RapidDataInfo = info;
            Name = info.Name;
            ParentUrl = info.ModuleUrl;
            Local = info.IsLocal;
            SymbolType = info.SymbolType;
            DataType = info.DataType;
            Dimensions = info.Dimensions;
        }

        /// <summary>A new symbol of <paramref name="type"/> in the module <paramref name="parentUrl"/>; an empty name gets an unused default name.</summary>
        public RapidData(string type, string parentUrl, string name, TextPos pos)
            : this(type, parentUrl, new int[0], name, pos)
        {
        }

        protected RapidData(string type, string parentUrl, int[] dimensions, string name, TextPos pos)
        {
            _sim = SimController.Current;
            DataType = type;
            ParentUrl = parentUrl;
            Dimensions = dimensions ?? new int[0];
            Position = pos;
            SymbolType = SymbolType.Variable;
            Name = string.IsNullOrEmpty(name) ? _sim.ProposeName(type, parentUrl) : name;
        }

        /// <summary>Null until the symbol exists.</summary>
        public RapidDataInfo RapidDataInfo { get; internal set; }
        public string Name { get; set; }
        /// <summary>The declaring module's URL.</summary>
        public string ParentUrl { get; set; }
        public bool Local { get; set; }
        public bool Shared { get; set; }
        public SymbolType SymbolType { get; set; }
        public string DataType { get; private set; }
        public int[] Dimensions { get; private set; }
        public TextPos Position { get; private set; }

        public string ModuleUrl
        {
            get { return RapidDataInfo != null ? RapidDataInfo.ModuleUrl : ParentUrl; }
        }

        /// <summary>The declaration text ("PERS tooldata tool1 := [...];") or the value text.</summary>
        public string Read(ValueType t)
        {
            SimData data = ExistingData();
            lock (_sim.SyncRoot)
            {
                return t == ValueType.Declaration ? data.Declaration : data.Value;
            }
        }

        /// <summary>Checks the current value against the rules of its type; an invalid one names the failing component.</summary>
        public bool IsValidValue(ValueType t, ref string component)
        {
            string invalid;
            if (RapidDataInfo == null)
            {
                invalid = "value";
            }
            else
            {
                SimData data = ExistingData();
                lock (_sim.SyncRoot)
                {
                    invalid = RapidValue.InvalidComponent(data.Type, data.Value, data.Dimensions.Length > 0);
                }
            }
            if (invalid != null)
            {
                component = invalid;
                return false;
            }
            return true;
        }

        public void Dispose()
        {
        }

        private SimData ExistingData()
        {
            if (RapidDataInfo == null)
            {
                throw new GeneralException("The symbol " + Name + " does not exist yet.", GeneralException.Failed);
            }
            return RapidDataInfo.Data;
        }
    }

    /// <summary>
    /// A new array symbol.
    /// </summary>
    public class RapidArrayData : RapidData
    {
        public RapidArrayData(string type, string parentUrl, int[] dimensions, TextPos pos)
            : base(type, parentUrl, dimensions, string.Empty, pos)
        {
        }
    }

    /// <summary>
    /// A symbol found by a search.
    /// </summary>
    public class RobSymbolDynamic
    {
        internal RobSymbolDynamic(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; private set; }
        /// <summary>Relative URL, e.g. "RAPID/T_ROB1/MainModule/p10".</summary>
        public string Url { get; private set; }
    }

    /// <summary>
    /// Symbol look-up and search. Scopes: "RAPID" = data in system modules (and built-in data),
    /// "RAPID/task" = data in the task's other modules, "RAPID/task/module" = data in that module.
    /// </summary>
    public class Rapid : IDisposable
    {
        private readonly SimController _sim;

        public Rapid()
        {
            _sim = SimController.Current;
        }

        public bool RobSymbolExist(string symbolUrl)
        {
            lock (_sim.SyncRoot)
            {
                return _sim.FindData(symbolUrl) != null;
            }
        }

        public int SearchSymbolsNOfItems(SearchPropertiesLimited p, string dataTypeUrl, string scopeUrl)
        {
            return _sim.Search(p, dataTypeUrl, null, scopeUrl).Count;
        }

        /// <summary><paramref name="filter"/> is a regular expression matched against the names (empty = all).</summary>
        public RobSymbolDynamic[] SearchSymbolsAndGetProperties(SearchPropertiesLimited p, string dataTypeUrl, string filter, string scopeUrl)
        {
            List<RobSymbolDynamic> result = new List<RobSymbolDynamic>();
            foreach (SimData data in _sim.Search(p, dataTypeUrl, filter, scopeUrl))
            {
                result.Add(new RobSymbolDynamic(data.Name, data.Url));
            }
            return result.ToArray();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Reads current values by URL.
    /// </summary>
    public class RapidDataBrowser : IDisposable
    {
        private readonly SimController _sim;

        public RapidDataBrowser()
        {
            _sim = SimController.Current;
        }

        /// <summary>The value text of the symbol at <paramref name="url"/> (e.g. "/ctrl/RAPID/T_ROB1/MainModule/p10").</summary>
        public string ReadCurrentValue(string url)
        {
            lock (_sim.SyncRoot)
            {
                return _sim.RequireData(url).Value;
            }
        }

        public void Dispose()
        {
        }
    }
}
