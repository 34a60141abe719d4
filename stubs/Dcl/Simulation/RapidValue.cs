// Stand-in for the robot controller's RAPID value handling (DRAVEVIO.Robotics.Dcl.Simulation): parses, checks and builds value and declaration texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Dcl.Simulation
{
    /// <summary>
    /// RAPID value texts: an aggregate is "[item,item,...]", an item is an aggregate, a "string" or a word/number.
    /// </summary>
    public static class RapidValue
    {
        private static readonly Regex DeclarationPattern = new Regex(
            @"^\s*(?:(LOCAL|TASK)\s+)?(VAR|PERS|CONST)\s+(\w+)\s+(\w+)\s*(?:\{([\d\s,]+)\})?\s*(?::=\s*(.*?))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>The value a new instance of <paramref name="type"/> starts with.</summary>
        public static string DefaultValue(string type)
        {
            switch (type)
            {
                case "tooldata":
                    return "[TRUE,[[0,0,0],[1,0,0,0]],[0,[0,0,0],[1,0,0,0],0,0,0]]";
                case "wobjdata":
                    return "[FALSE,TRUE,\"\",[[0,0,0],[1,0,0,0]],[[0,0,0],[1,0,0,0]]]";
                case "loaddata":
                    return "[0,[0,0,0],[1,0,0,0],0,0,0]";
                case "robtarget":
                    return "[[0,0,0],[1,0,0,0],[0,0,0,0],[9E9,9E9,9E9,9E9,9E9,9E9]]";
                case "bool":
                    return "FALSE";
                case "string":
                    return "\"\"";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// The first component that breaks the rules of <paramref name="type"/>, or null when the value is valid.
        /// Rules: the structure of tooldata, wobjdata, loaddata and robtarget; orientations are unit quaternions;
        /// a tool's mass is above 0 and a load's mass is not negative.
        /// </summary>
        public static string InvalidComponent(string type, string value, bool isArray)
        {
            try
            {
                object v = Parse(value);
                if (isArray)
                {
                    return null;
                }
                switch (type)
                {
                    case "tooldata":
                        List<object> tool = Items(v, 3, "tooldata");
                        Bool(tool[0], "robhold");
                        Frame(tool[1], "tframe");
                        Load(tool[2], "tload.", false);
                        break;
                    case "wobjdata":
                        List<object> wobj = Items(v, 5, "wobjdata");
                        Bool(wobj[0], "robhold");
                        Bool(wobj[1], "ufprog");
                        Frame(wobj[3], "uframe");
                        Frame(wobj[4], "oframe");
                        break;
                    case "loaddata":
                        Load(v, string.Empty, true);
                        break;
                    case "robtarget":
                        List<object> target = Items(v, 4, "robtarget");
                        Numbers(target[0], 3, "trans");
                        Quaternion(target[1], "rot");
                        Numbers(target[2], 4, "robconf");
                        Numbers(target[3], 6, "extax");
                        break;
                }
                return null;
            }
            catch (FormatException e)
            {
                return e.Message;
            }
        }

        /// <summary>A robtarget from its value text "[[x,y,z],[q1,q2,q3,q4],[cf...],[eax_a,...]]".</summary>
        public static RobTarget ParseRobTarget(string value)
        {
            List<object> target = Items(Parse(value), 4, "robtarget");
            double[] trans = Numbers(target[0], 3, "trans");
            double[] rot = Quaternion(target[1], "rot");
            double[] extax = Numbers(target[3], 6, "extax");
            RobTarget t = new RobTarget();
            t.Trans.X = (float)trans[0];
            t.Trans.Y = (float)trans[1];
            t.Trans.Z = (float)trans[2];
            t.Rot.Q1 = (float)rot[0];
            t.Rot.Q2 = (float)rot[1];
            t.Rot.Q3 = (float)rot[2];
            t.Rot.Q4 = (float)rot[3];
            t.Extax.Eax_a = (float)extax[0];
            t.Extax.Eax_b = (float)extax[1];
            t.Extax.Eax_c = (float)extax[2];
            t.Extax.Eax_d = (float)extax[3];
            t.Extax.Eax_e = (float)extax[4];
            t.Extax.Eax_f = (float)extax[5];
            return t;
        }

        /// <summary>
        /// Reads "[LOCAL|TASK] VAR|PERS|CONST type name[{dims}] [:= value];" into <paramref name="data"/>
        /// (name, type, storage, scope, dimensions, and the value when given). Returns false when the text is no declaration.
        /// </summary>
        public static bool ParseDeclaration(string text, SimData data)
        {
            Match m = DeclarationPattern.Match(text ?? string.Empty);
            if (!m.Success)
            {
                return false;
            }
            string scope = m.Groups[1].Value.ToUpperInvariant();
            data.Scope = scope == "LOCAL" ? SimData.LocalScope : scope == "TASK" ? SimData.TaskScope : SimData.GlobalScope;
            data.Storage = m.Groups[2].Value.ToUpperInvariant();
            data.Type = m.Groups[3].Value;
            data.Name = m.Groups[4].Value;
            List<int> dims = new List<int>();
            if (m.Groups[5].Success)
            {
                foreach (string d in m.Groups[5].Value.Split(','))
                {
                    dims.Add(int.Parse(d.Trim(), CultureInfo.InvariantCulture));
                }
            }
            data.Dimensions = dims.ToArray();
            if (m.Groups[6].Success && m.Groups[6].Value.Length > 0)
            {
                data.Value = m.Groups[6].Value;
            }
            return true;
        }

        /// <summary>Parses a value text into nested lists of items; throws FormatException("value") when malformed.</summary>
        public static object Parse(string text)
        {
            int i = 0;
            string s = text ?? string.Empty;
            object v = Item(s, ref i);
            SkipBlanks(s, ref i);
            if (i != s.Length)
            {
                throw new FormatException("value");
            }
            return v;
        }

        private static object Item(string s, ref int i)
        {
            SkipBlanks(s, ref i);
            if (i < s.Length && s[i] == '[')
            {
                List<object> list = new List<object>();
                i++;
                while (true)
                {
                    list.Add(Item(s, ref i));
                    SkipBlanks(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                    }
                    else if (i < s.Length && s[i] == ']')
                    {
                        i++;
                        return list;
                    }
                    else
                    {
                        throw new FormatException("value");
                    }
                }
            }
            int start = i;
            if (i < s.Length && s[i] == '"')
            {
                i = s.IndexOf('"', i + 1);
                if (i < 0)
                {
                    throw new FormatException("value");
                }
                i++;
                return s.Substring(start, i - start);
            }
            while (i < s.Length && s[i] != ',' && s[i] != ']' && s[i] != '[')
            {
                i++;
            }
            string atom = s.Substring(start, i - start).Trim();
            if (atom.Length == 0)
            {
                throw new FormatException("value");
            }
            return atom;
        }

        private static void SkipBlanks(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
        }

        private static List<object> Items(object node, int count, string component)
        {
            List<object> list = node as List<object>;
            if (list == null || list.Count != count)
            {
                throw new FormatException(component);
            }
            return list;
        }

        private static double Number(object node, string component)
        {
            double d;
            string atom = node as string;
            if (atom == null || !double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new FormatException(component);
            }
            return d;
        }

        private static double[] Numbers(object node, int count, string component)
        {
            List<object> list = Items(node, count, component);
            double[] result = new double[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = Number(list[i], component);
            }
            return result;
        }

        private static void Bool(object node, string component)
        {
            string atom = node as string;
            if (atom == null || !(atom.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || atom.Equals("FALSE", StringComparison.OrdinalIgnoreCase)))
            {
                throw new FormatException(component);
            }
        }

        private static double[] Quaternion(object node, string component)
        {
            double[] q = Numbers(node, 4, component);
            double norm = Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
            if (Math.Abs(norm - 1.0) > 0.001)
            {
                throw new FormatException(component);
            }
            return q;
        }

        private static void Frame(object node, string component)
        {
            List<object> frame = Items(node, 2, component);
            Numbers(frame[0], 3, component + ".trans");
            Quaternion(frame[1], component + ".rot");
        }

        /// <summary>[mass,[cog],[aom],ix,iy,iz]; a zero mass is allowed only when <paramref name="zeroMassValid"/>.</summary>
        private static void Load(object node, string prefix, bool zeroMassValid)
        {
            List<object> load = Items(node, 6, prefix.Length > 0 ? prefix.TrimEnd('.') : "loaddata");
            double mass = Number(load[0], prefix + "mass");
            if (mass < 0 || (mass == 0 && !zeroMassValid))
            {
                throw new FormatException(prefix + "mass");
            }
            Numbers(load[1], 3, prefix + "cog");
            Quaternion(load[2], prefix + "aom");
            Number(load[3], prefix + "ix");
            Number(load[4], prefix + "iy");
            Number(load[5], prefix + "iz");
        }
    }
}
