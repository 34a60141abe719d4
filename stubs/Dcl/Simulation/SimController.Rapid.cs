// Stand-in for the robot controller's RAPID memory (DRAVEVIO.Robotics.Dcl.Simulation.SimController): look-up, search and changes of RAPID data.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Dcl.Simulation
{
    public partial class SimController
    {
        /// <summary>
        /// The parts after "RAPID" of a RAPID URL, with or without the controller URL:
        /// "/ctrl/RAPID/T_ROB1/MainModule/tool1" gives [T_ROB1, MainModule, tool1]; "RAPID" gives []; others null.
        /// </summary>
        public string[] RapidPath(string url)
        {
            string[] parts = StripControllerUrl(url).Split('/');
            if (!parts[0].Equals("RAPID", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string[] path = new string[parts.Length - 1];
            Array.Copy(parts, 1, path, 0, path.Length);
            return path;
        }

        /// <summary>The data at "RAPID/task/module/name" or "RAPID/task/name" (controller URL optional), or null.</summary>
        public SimData FindData(string url)
        {
            string[] path = RapidPath(url);
            if (path == null || path.Length < 2 || path.Length > 3)
            {
                return null;
            }
            lock (SyncRoot)
            {
                return Data.Find(d => Same(d.Task, path[0]) && Same(d.Name, path[path.Length - 1])
                    && (path.Length == 2 || Same(d.Module, path[1])));
            }
        }

        public SimModule FindModule(string task, string module)
        {
            lock (SyncRoot)
            {
                return Modules.Find(m => Same(m.Task, task) && Same(m.Name, module));
            }
        }

        /// <summary>
        /// The URL of a module of the task at <paramref name="taskUrl"/> that can take new data (a program module
        /// that is neither read-only nor view-only): taskUrl + "/" + module name; "" when there is none.
        /// </summary>
        public string GetValidDeclaringModule(string taskUrl)
        {
            string[] path = RapidPath(taskUrl);
            if (path == null || path.Length != 1)
            {
                return string.Empty;
            }
            lock (SyncRoot)
            {
                SimModule module = Modules.Find(m => Same(m.Task, path[0]) && !m.System && !m.ReadOnly && !m.ViewOnly);
                return module == null ? string.Empty : taskUrl.TrimEnd('/') + "/" + module.Name;
            }
        }

        /// <summary>An unused name for new data of <paramref name="type"/> in the task of <paramref name="moduleUrl"/>: "tooldata" gives "tool1", "tool2", ...</summary>
        public string ProposeName(string type, string moduleUrl)
        {
            string[] path = RapidPath(moduleUrl);
            lock (SyncRoot)
            {
                string task = path != null && path.Length > 0 ? path[0] : (ActiveUnit != null ? ActiveUnit.Task : string.Empty);
                string stem = type.EndsWith("data", StringComparison.OrdinalIgnoreCase) && type.Length > 4 ? type.Substring(0, type.Length - 4) : type;
                for (int n = 1; ; n++)
                {
                    string name = stem + n;
                    if (!Data.Exists(d => Same(d.Task, task) && Same(d.Name, name)))
                    {
                        return name;
                    }
                }
            }
        }

        /// <summary>
        /// Declares "PERS type name := value;" (global) in the module at <paramref name="moduleUrl"/>. An empty value
        /// gets <see cref="RapidValue.DefaultValue"/>; a name that is not a RAPID name is refused.
        /// </summary>
        public SimData DeclareData(string type, string moduleUrl, string name, string value)
        {
            SimData data = new SimData();
            data.Type = type;
            data.Name = name;
            data.Value = string.IsNullOrEmpty(value) ? RapidValue.DefaultValue(type) : value;
            AddData(data, moduleUrl);
            return data;
        }

        /// <summary>Changes the value text of the data at <paramref name="url"/>.</summary>
        public void SetValue(string url, string text)
        {
            CheckValue(text);
            lock (SyncRoot)
            {
                RequireData(url).Value = text.Trim();
            }
        }

        /// <summary>
        /// Changes the data at <paramref name="url"/> to the declaration <paramref name="text"/> (scope, storage, type,
        /// name, dimensions and value). A renamed active tool, work object or payload follows the new name.
        /// </summary>
        public void SetDeclaration(string url, string text)
        {
            List<MechanicalUnitDataChangeReason> reasons;
            lock (SyncRoot)
            {
                SimData data = RequireData(url);
                RequireWritable(data.Task, data.Module);
                SimData changed = Copy(data);
                if (!RapidValue.ParseDeclaration(text, changed))
                {
                    throw new GeneralException("Not a declaration: " + text, GeneralException.Failed);
                }
                CheckValue(changed.Value);
                if (!Same(changed.Name, data.Name) && Data.Exists(d => Same(d.Task, data.Task) && Same(d.Name, changed.Name)))
                {
                    throw new GeneralException("The name " + changed.Name + " is already used.", GeneralException.Failed);
                }
                string oldName = data.Name;
                data.Name = changed.Name;
                data.Type = changed.Type;
                data.Scope = changed.Scope;
                data.Storage = changed.Storage;
                data.Dimensions = changed.Dimensions;
                data.Value = changed.Value;
                reasons = FollowName(data, oldName, data.Name);
            }
            RaiseAll(reasons);
        }

        /// <summary>Deletes the data at <paramref name="url"/>. An active tool, work object or payload that is deleted falls back to the built-in one.</summary>
        public void DeleteData(string url)
        {
            List<MechanicalUnitDataChangeReason> reasons;
            lock (SyncRoot)
            {
                SimData data = RequireData(url);
                if (data.BuiltIn)
                {
                    throw new GeneralException(data.Name + " is built in.", GeneralException.Failed);
                }
                RequireWritable(data.Task, data.Module);
                Data.Remove(data);
                SimData fallback = Data.Find(d => d.BuiltIn && Same(d.Task, data.Task) && Same(d.Type, data.Type));
                reasons = FollowName(data, data.Name, fallback == null ? string.Empty : fallback.Name);
            }
            RaiseAll(reasons);
        }

        /// <summary>
        /// Writes <paramref name="text"/> into <paramref name="data"/>. Existing data gets the new value or declaration.
        /// New data is created: in data.ParentUrl, named data.Name, of data.DataType; a declaration text gives its
        /// storage, scope and value, a value text takes the storage from data.SymbolType and the scope from data.Local.
        /// </summary>
        public void WriteData(RapidData data, string text, RapidData.ValueType type)
        {
            if (data.RapidDataInfo != null)
            {
                if (type == RapidData.ValueType.Declaration)
                {
                    SetDeclaration(data.RapidDataInfo.Url, text);
                }
                else
                {
                    SetValue(data.RapidDataInfo.Url, text);
                }
                return;
            }
            SimData created = new SimData();
            if (!RapidValue.ParseDeclaration(text, created))
            {
                created.Value = text;
                created.Storage = data.SymbolType == SymbolType.Constant ? "CONST" : data.SymbolType == SymbolType.Persistent ? "PERS" : "VAR";
                created.Scope = data.Local ? SimData.LocalScope : SimData.GlobalScope;
            }
            created.Name = data.Name;
            created.Type = data.DataType;
            created.Dimensions = data.Dimensions;
            AddData(created, data.ParentUrl);
            data.RapidDataInfo = new RapidDataInfo(this, created);
        }

        /// <summary>The data at <paramref name="url"/>; throws GeneralException when there is none.</summary>
        internal SimData RequireData(string url)
        {
            SimData data = FindData(url);
            if (data == null)
            {
                throw new GeneralException("No RAPID data at " + url + ".", GeneralException.Failed);
            }
            return data;
        }

        internal SimModule RequireModule(string task, string module)
        {
            SimModule m = FindModule(task, module);
            if (m == null)
            {
                throw new GeneralException("No module " + module + " in task " + task + ".", GeneralException.Failed);
            }
            return m;
        }

        /// <summary>The data of <paramref name="type"/> in the active unit's task.</summary>
        internal RapidDataInfo[] GetActiveTaskData(string type)
        {
            lock (SyncRoot)
            {
                string task = RequireActiveUnit().Task;
                List<RapidDataInfo> result = new List<RapidDataInfo>();
                foreach (SimData d in Data)
                {
                    if (Same(d.Type, type) && Same(d.Task, task))
                    {
                        result.Add(new RapidDataInfo(this, d));
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Data of the type named last in <paramref name="dataTypeUrl"/> within <paramref name="scopeUrl"/>:
        /// "RAPID" = system modules and built-in data, "RAPID/task" = the task's other modules, "RAPID/task/module" = that module.
        /// </summary>
        internal List<SimData> Search(SearchPropertiesLimited p, string dataTypeUrl, string filter, string scopeUrl)
        {
            string type = dataTypeUrl.Substring(dataTypeUrl.LastIndexOf('/') + 1);
            string[] scope = RapidPath(scopeUrl);
            if (scope == null)
            {
                throw new GeneralException("Not a RAPID scope: " + scopeUrl, GeneralException.Failed);
            }
            Regex regex = string.IsNullOrEmpty(filter) ? null : new Regex(filter, RegexOptions.IgnoreCase);
            List<SimData> result = new List<SimData>();
            lock (SyncRoot)
            {
                foreach (SimData d in Data)
                {
                    bool local = d.Scope != SimData.GlobalScope;
                    SimModule module = FindModule(d.Task, d.Module);
                    bool system = d.BuiltIn || (module != null && module.System);
                    bool inScope = scope.Length == 0 ? system
                        : Same(d.Task, scope[0]) && (scope.Length == 1 ? !system : Same(d.Module, scope[1]));
                    if (Same(d.Type, type) && inScope
                        && (d.SymbolType & p.Types) != 0
                        && (local ? p.LocalVisibility : p.GlobalVisibility)
                        && (!d.BuiltIn || p.Builtin)
                        && (regex == null || regex.IsMatch(d.Name)))
                    {
                        result.Add(d);
                    }
                }
            }
            return result;
        }

        private void AddData(SimData data, string moduleUrl)
        {
            string[] path = RapidPath(moduleUrl);
            if (path == null || path.Length != 2)
            {
                throw new GeneralException("Not a module URL: " + moduleUrl, GeneralException.Failed);
            }
            if (!Regex.IsMatch(data.Name ?? string.Empty, @"^[A-Za-z]\w*$"))
            {
                throw new GeneralException("\"" + data.Name + "\" is not a valid RAPID name.", GeneralException.Failed);
            }
            CheckValue(data.Value);
            lock (SyncRoot)
            {
                SimModule module = RequireModule(path[0], path[1]);
                RequireWritable(module.Task, module.Name);
                if (Data.Exists(d => Same(d.Task, module.Task) && Same(d.Name, data.Name)))
                {
                    throw new GeneralException("The name " + data.Name + " is already used.", GeneralException.Failed);
                }
                data.Task = module.Task;
                data.Module = module.Name;
                Data.Add(data);
            }
        }

        private void RequireWritable(string task, string module)
        {
            SimModule m = RequireModule(task, module);
            if (m.ReadOnly || m.ViewOnly)
            {
                throw new GeneralException("The module " + m.Name + " is read-only.", GeneralException.Failed);
            }
        }

        private static void CheckValue(string text)
        {
            try
            {
                RapidValue.Parse(text);
            }
            catch (FormatException)
            {
                throw new GeneralException("Not a RAPID value: " + text, GeneralException.Failed);
            }
        }

        /// <summary>Units of the data's task that use <paramref name="oldName"/> as tool, work object or payload now use <paramref name="newName"/>; returns the reasons for the active unit.</summary>
        private List<MechanicalUnitDataChangeReason> FollowName(SimData data, string oldName, string newName)
        {
            List<MechanicalUnitDataChangeReason> reasons = new List<MechanicalUnitDataChangeReason>();
            if (Same(oldName, newName))
            {
                return reasons;
            }
            foreach (SimUnit u in Units)
            {
                if (!Same(u.Task, data.Task))
                {
                    continue;
                }
                bool active = Same(u.Name, ActiveUnitName);
                switch (data.Type.ToLowerInvariant())
                {
                    case "tooldata":
                        if (Same(u.Tool, oldName)) { u.Tool = newName; if (active) reasons.Add(MechanicalUnitDataChangeReason.Tool); }
                        break;
                    case "wobjdata":
                        if (Same(u.WorkObject, oldName)) { u.WorkObject = newName; if (active) reasons.Add(MechanicalUnitDataChangeReason.WorkObject); }
                        break;
                    case "loaddata":
                        if (Same(u.PayLoad, oldName)) { u.PayLoad = newName; if (active) reasons.Add(MechanicalUnitDataChangeReason.PayLoad); }
                        if (Same(u.TotalPayLoad, oldName)) { u.TotalPayLoad = newName; if (active) reasons.Add(MechanicalUnitDataChangeReason.TotalPayLoad); }
                        break;
                }
            }
            return reasons;
        }

        private void RaiseAll(List<MechanicalUnitDataChangeReason> reasons)
        {
            foreach (MechanicalUnitDataChangeReason reason in reasons)
            {
                RaiseDataChanged(reason);
            }
        }

        private static SimData Copy(SimData d)
        {
            return d.Clone();
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
