// Stand-in for the robot controller's configuration (DRAVEVIO.Robotics.Dcl.Simulation.SimController): reads the controller data file (format: see controller.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;

namespace DRAVEVIO.Robotics.Dcl.Simulation
{
    public partial class SimController
    {
        private static SimController ReadFile(string path)
        {
            SimController sim = new SimController();
            string[] lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    sim.ReadLine(line);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is GeneralException)
                {
                    throw new FormatException(string.Format("{0}:{1}: {2}", path, n + 1, e.Message), e);
                }
            }
            foreach (SimUnit unit in sim.Units)
            {
                Complete(unit);
            }
            if (sim.ActiveUnitName != null)
            {
                SimUnit active = sim.FindUnit(sim.ActiveUnitName);
                if (active == null)
                {
                    throw new FormatException(path + ": the active unit " + sim.ActiveUnitName + " is not declared");
                }
                sim.ActiveUnitName = active.Name;
            }
            return sim;
        }

        private void ReadLine(string line)
        {
            string rest = line;
            string kind = NextWord(ref rest);
            switch (kind)
            {
                case "controller":
                    foreach (string word in Words(rest))
                    {
                        string value;
                        switch (Key(word, out value))
                        {
                            case "url": ControllerUrl = value.TrimEnd('/'); break;
                            case "mode": OperatingMode = Parse<Controller.OperatingModeType>(value); break;
                            case "state": State = Parse<Controller.StateType>(value); break;
                            case "softsafety": SoftSafety = Flag(value); break;
                            case "mastership": MastershipRefused = value == "refused"; break;
                            default: throw new FormatException("unknown key " + word);
                        }
                    }
                    break;
                case "rights":
                    Rights.UnionWith(Words(rest));
                    break;
                case "active":
                    ActiveUnitName = NextWord(ref rest);
                    break;
                case "task":
                    AddTask(NextWord(ref rest));
                    break;
                case "module":
                    SimModule module = new SimModule();
                    module.Task = NextWord(ref rest);
                    module.Name = NextWord(ref rest);
                    foreach (string word in Words(rest))
                    {
                        switch (word)
                        {
                            case "system": module.System = true; break;
                            case "readonly": module.ReadOnly = true; break;
                            case "viewonly": module.ViewOnly = true; break;
                            default: throw new FormatException("unknown module flag " + word);
                        }
                    }
                    AddTask(module.Task);
                    Modules.Add(module);
                    break;
                case "unit":
                    ReadUnit(rest);
                    break;
                case "data":
                    ReadData(rest);
                    break;
                default:
                    throw new FormatException("unknown line kind " + kind);
            }
        }

        private void ReadUnit(string rest)
        {
            string name = NextWord(ref rest);
            SimUnit unit = FindUnit(name);
            if (unit == null)
            {
                unit = new SimUnit();
                unit.Name = name;
                unit.Type = Parse<MechanicalUnitType>(NextWord(ref rest));
                Units.Add(unit);
            }
            foreach (string word in Words(rest))
            {
                string value;
                switch (Key(word, out value))
                {
                    case "axes": unit.NoOfAxes = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "task": unit.Task = value; AddTask(value); break;
                    case "calibration": unit.Calibration = Parse<MechUnitStatus>(value); break;
                    case "axisstatus": unit.AxisStatus = ParseList<MechUnitStatus>(value).ToArray(); break;
                    case "activated": unit.Activated = Flag(value); break;
                    case "forbidden": unit.DeactivationForbidden = Flag(value); break;
                    case "leadthrough": unit.LeadThroughCapable = Flag(value); break;
                    case "ltstate": unit.LeadThroughState = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "format": unit.PositionFormat = Parse<JointState>(value); break;
                    case "modes": unit.MotionModes = ParseList<MotionModeType>(value); break;
                    case "mode": unit.MotionMode = Parse<MotionModeType>(value); break;
                    case "increments": unit.Increments = ParseList<IncrementalModeType>(value); break;
                    case "increment": unit.Increment = Parse<IncrementalModeType>(value); break;
                    case "coord": unit.Coord = Parse<CoordinateSystemType>(value); break;
                    case "tool": unit.Tool = value; break;
                    case "wobj": unit.WorkObject = value; break;
                    case "load": unit.PayLoad = value; break;
                    case "totalload": unit.TotalPayLoad = value; break;
                    case "payloadmode": unit.PayloadMode = Parse<ModalPayloadActive>(value); break;
                    case "lock":
                        unit.JoystickLock = new bool[] { value.Contains("x"), value.Contains("y"), value.Contains("z") };
                        break;
                    case "absacc": unit.AbsoluteAccuracy = Parse<AbsAccActive>(value); break;
                    case "joints":
                        string[] joints = value.Split(',');
                        for (int i = 0; i < joints.Length && i < unit.Joints.Length; i++)
                        {
                            unit.Joints[i] = float.Parse(joints[i], CultureInfo.InvariantCulture);
                        }
                        break;
                    case "pose":
                        string[] p = value.Split(',');
                        unit.Pose.Trans.X = float.Parse(p[0], CultureInfo.InvariantCulture);
                        unit.Pose.Trans.Y = float.Parse(p[1], CultureInfo.InvariantCulture);
                        unit.Pose.Trans.Z = float.Parse(p[2], CultureInfo.InvariantCulture);
                        unit.Pose.Rot.Q1 = float.Parse(p[3], CultureInfo.InvariantCulture);
                        unit.Pose.Rot.Q2 = float.Parse(p[4], CultureInfo.InvariantCulture);
                        unit.Pose.Rot.Q3 = float.Parse(p[5], CultureInfo.InvariantCulture);
                        unit.Pose.Rot.Q4 = float.Parse(p[6], CultureInfo.InvariantCulture);
                        break;
                    case "armangle": unit.Pose.Extax.Eax_a = float.Parse(value, CultureInfo.InvariantCulture); break;
                    default: throw new FormatException("unknown key " + word);
                }
            }
        }

        /// <summary>data &lt;task&gt; &lt;module&gt; &lt;name&gt; &lt;type&gt; VAR|PERS|CONST global|local|task [builtin] [dims=..] &lt;value&gt;</summary>
        private void ReadData(string rest)
        {
            SimData data = new SimData();
            data.Task = NextWord(ref rest);
            data.Module = NextWord(ref rest);
            data.Name = NextWord(ref rest);
            data.Type = NextWord(ref rest);
            data.Storage = NextWord(ref rest).ToUpperInvariant();
            data.Scope = NextWord(ref rest).ToLowerInvariant();
            if (data.Storage != "VAR" && data.Storage != "PERS" && data.Storage != "CONST")
            {
                throw new FormatException("storage must be VAR, PERS or CONST");
            }
            if (data.Scope != SimData.GlobalScope && data.Scope != SimData.LocalScope && data.Scope != SimData.TaskScope)
            {
                throw new FormatException("scope must be global, local or task");
            }
            while (rest.StartsWith("builtin") || rest.StartsWith("dims="))
            {
                string word = NextWord(ref rest);
                if (word == "builtin")
                {
                    data.BuiltIn = true;
                }
                else
                {
                    data.Dimensions = Array.ConvertAll(word.Substring(5).Split(','), d => int.Parse(d, CultureInfo.InvariantCulture));
                }
            }
            data.Value = rest;
            RapidValue.Parse(rest);
            RequireModule(data.Task, data.Module);
            Data.Add(data);
        }

        /// <summary>Fills what the file left out: axis statuses, offered modes (and a mode among them), increments, the lead-through state.</summary>
        private static void Complete(SimUnit unit)
        {
            if (unit.AxisStatus == null || unit.AxisStatus.Length < unit.NoOfAxes)
            {
                MechUnitStatus[] status = new MechUnitStatus[unit.NoOfAxes];
                for (int i = 0; i < status.Length; i++)
                {
                    status[i] = unit.AxisStatus != null && i < unit.AxisStatus.Length ? unit.AxisStatus[i]
                        : unit.Calibration == MechUnitStatus.Calibrated ? MechUnitStatus.Calibrated : MechUnitStatus.Uncalibrated;
                }
                unit.AxisStatus = status;
            }
            if (unit.MotionModes.Count == 0)
            {
                unit.MotionModes.AddRange(unit.Type == MechanicalUnitType.Robot
                    ? new MotionModeType[] { MotionModeType.Linear, MotionModeType.Reorient, MotionModeType.Axis123, MotionModeType.Axis456 }
                    : new MotionModeType[] { MotionModeType.Axis123 });
            }
            if (!unit.MotionModes.Contains(unit.MotionMode))
            {
                unit.MotionMode = unit.MotionModes[0];
            }
            if (unit.Increments.Count == 0)
            {
                unit.Increments.AddRange((IncrementalModeType[])Enum.GetValues(typeof(IncrementalModeType)));
            }
            if (unit.LeadThroughCapable && unit.LeadThroughState == 0)
            {
                unit.LeadThroughState = 1;
            }
        }

        private void AddTask(string task)
        {
            if (!Tasks.Exists(t => Same(t, task)))
            {
                Tasks.Add(task);
            }
        }

        private static string NextWord(ref string rest)
        {
            rest = rest.TrimStart();
            int end = 0;
            while (end < rest.Length && !char.IsWhiteSpace(rest[end]))
            {
                end++;
            }
            if (end == 0)
            {
                throw new FormatException("a word is missing");
            }
            string word = rest.Substring(0, end);
            rest = rest.Substring(end).TrimStart();
            return word;
        }

        private static string[] Words(string rest)
        {
            return rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Key(string word, out string value)
        {
            int eq = word.IndexOf('=');
            if (eq < 0)
            {
                throw new FormatException("expected key=value: " + word);
            }
            value = word.Substring(eq + 1);
            return word.Substring(0, eq).ToLowerInvariant();
        }

        private static bool Flag(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "yes": case "true": case "on": return true;
                case "no": case "false": case "off": return false;
                default: throw new FormatException("expected yes or no: " + value);
            }
        }

        private static T Parse<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        private static List<T> ParseList<T>(string value)
        {
            List<T> list = new List<T>();
            foreach (string item in value.Split(','))
            {
                list.Add(Parse<T>(item));
            }
            return list;
        }
    }
}
