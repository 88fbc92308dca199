// Stand-in for the Opencoding TouchConsole Pro command system (Opencoding.CommandHandlerSystem): [CommandHandler]
// methods are registered by type (static) or object (instance), and a typed line runs the method named by its first
// word with the other words converted to its parameter types. Host entry: CommandHandlers.Run(line).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Opencoding.CommandHandlerSystem
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class CommandHandlerAttribute : Attribute
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public CommandHandlerAttribute() { }
		public CommandHandlerAttribute(string description) { Description = description; }
	}

	// Names the method (on the given type) that lists the completions for a parameter.
	[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
	public sealed class AutocompleteAttribute : Attribute
	{
		public Type Type { get; private set; }
		public string MethodName { get; private set; }
		public AutocompleteAttribute(Type type, string methodName) { Type = type; MethodName = methodName; }
	}

	public static class CommandHandlers
	{
		sealed class Handler
		{
			internal MethodInfo method;
			internal object target;
		}

		const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, List<Handler>> handlers = new Dictionary<string, List<Handler>>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterCommandHandlers(Type type) { Register(type, null, BindingFlags.Static); }
		public static void RegisterCommandHandlers(object obj) { Register(obj.GetType(), obj, BindingFlags.Instance); }


		static void Register(Type type, object target, BindingFlags kind)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(Flags | kind))
				{
					var attr = m.GetCustomAttribute<CommandHandlerAttribute>();
					if (attr == null) continue;
					var name = string.IsNullOrEmpty(attr.Name) ? m.Name : attr.Name;
					if (!handlers.TryGetValue(name, out var list)) handlers[name] = list = new List<Handler>();
					list.RemoveAll(h => h.method == m && ReferenceEquals(h.target, target));
					list.Add(new Handler { method = m, target = target });
				}
			}
		}

		// Runs one console line; writes the method's result (or the error) to the log and returns that text.
		public static string Run(string line)
		{
			var words = Split(line ?? "");
			if (words.Count == 0) return "";
			string output;
			bool failed = false;
			if (!handlers.TryGetValue(words[0], out var list))
			{
				output = "Unknown command: " + words[0];
				failed = true;
			}
			else
			{
				var args = words.Skip(1).ToList();
				object[] converted = null;
				Handler chosen = null;
				string error = null;
				foreach (var h in list)
				{
					var e = TryConvert(h.method.GetParameters(), args, out converted);
					if (e == null) { chosen = h; break; }
					error = error ?? e;
				}
				if (chosen == null)
				{
					output = error + "\nUsage: " + string.Join(" | ", list.Select(h => Usage(words[0], h.method)));
					failed = true;
				}
				else
				{
					try
					{
						var result = chosen.method.Invoke(chosen.target, converted);
						output = chosen.method.ReturnType == typeof(void) ? "" : Format(result);
					}
					catch (TargetInvocationException e)
					{
						var inner = e.InnerException ?? e;
						output = "Command " + words[0] + " failed: " + inner.GetType().Name + ": " + inner.Message;
						failed = true;
					}
				}
			}
			if (failed) UnityEngine.Debug.LogError(output);
			else if (!string.IsNullOrEmpty(output)) UnityEngine.Debug.Log(output);
			return output;
		}

		static string TryConvert(ParameterInfo[] ps, List<string> args, out object[] values)
		{
			values = new object[ps.Length];
			bool hasParams = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute));
			int fixedCount = hasParams ? ps.Length - 1 : ps.Length;
			int required = ps.Take(fixedCount).Count(p => !p.IsOptional);
			if (args.Count < required || (!hasParams && args.Count > fixedCount))
				return string.Format("Wrong number of arguments: {0} given, {1} expected", args.Count,
					required == fixedCount ? fixedCount.ToString() : required + "-" + fixedCount);
			for (int i = 0; i < fixedCount; i++)
			{
				if (i >= args.Count) { values[i] = ps[i].DefaultValue is DBNull ? null : ps[i].DefaultValue; continue; }
				if (!ConvertWord(args[i], ps[i].ParameterType, out values[i]))
					return string.Format("Argument {0} ({1}): '{2}' is not a {3}", i + 1, ps[i].Name, args[i], TypeName(ps[i].ParameterType));
			}
			if (hasParams)
			{
				var elementType = ps[ps.Length - 1].ParameterType.GetElementType();
				var rest = Array.CreateInstance(elementType, Math.Max(0, args.Count - fixedCount));
				for (int i = fixedCount; i < args.Count; i++)
				{
					if (!ConvertWord(args[i], elementType, out var v))
						return string.Format("Argument {0}: '{1}' is not a {2}", i + 1, args[i], TypeName(elementType));
					rest.SetValue(v, i - fixedCount);
				}
				values[ps.Length - 1] = rest;
			}
			return null;
		}

		static bool ConvertWord(string word, Type type, out object value)
		{
			value = null;
			var under = Nullable.GetUnderlyingType(type);
			if (under != null)
			{
				if (word.Equals("null", StringComparison.OrdinalIgnoreCase)) return true;
				type = under;
			}
			var inv = CultureInfo.InvariantCulture;
			if (type == typeof(string) || type == typeof(object)) { value = word; return true; }
			if (type == typeof(bool))
			{
				switch (word.ToLowerInvariant())
				{
					case "true": case "1": case "yes": case "on": value = true; return true;
					case "false": case "0": case "no": case "off": value = false; return true;
				}
				return false;
			}
			if (type.IsEnum)
			{
				if (Enum.TryParse(type, word, true, out var e) && (Enum.IsDefined(type, e) || type.IsDefined(typeof(FlagsAttribute), false) || long.TryParse(word, out _)))
				{
					value = e;
					return true;
				}
				return false;
			}
			try
			{
				if (type == typeof(int)) { value = int.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(long)) { value = long.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(short)) { value = short.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(byte)) { value = byte.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(uint)) { value = uint.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(ulong)) { value = ulong.Parse(word, NumberStyles.Integer, inv); return true; }
				if (type == typeof(float)) { value = float.Parse(word, NumberStyles.Float, inv); return true; }
				if (type == typeof(double)) { value = double.Parse(word, NumberStyles.Float, inv); return true; }
				if (type == typeof(decimal)) { value = decimal.Parse(word, NumberStyles.Float, inv); return true; }
				if (type == typeof(char) && word.Length == 1) { value = word[0]; return true; }
			}
			catch (FormatException) { return false; }
			catch (OverflowException) { return false; }
			return false;
		}

		// Words are separated by spaces; double quotes keep spaces inside one word.
		static List<string> Split(string line)
		{
			var words = new List<string>();
			var sb = new StringBuilder();
			bool quoted = false, any = false;
			foreach (var c in line)
			{
				if (c == '"') { quoted = !quoted; any = true; continue; }
				if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any) { words.Add(sb.ToString()); sb.Clear(); any = false; }
					continue;
				}
				sb.Append(c);
				any = true;
			}
			if (any) words.Add(sb.ToString());
			return words;
		}

		static string Usage(string name, MethodInfo m)
		{
			return name + string.Concat(m.GetParameters().Select(p => " <" + p.Name + ":" + TypeName(p.ParameterType) + (p.IsOptional ? "=" + (p.DefaultValue ?? "null") : "") + ">"));
		}

		static string TypeName(Type t) { return t.IsEnum ? t.Name + "(" + string.Join("|", Enum.GetNames(t)) + ")" : t.Name; }

		static string Format(object result)
		{
			if (result == null) return "null";
			if (result is string s) return s;
			if (result is IEnumerable e) return string.Join("\n", e.Cast<object>().Select(o => o?.ToString() ?? "null"));
			return result.ToString();
		}
	}
}
