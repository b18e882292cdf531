using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ProgrammingBlockHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProgrammingBlock.Tests
{
	/// <summary>The scene the host builds, started afresh with its own data folder, driven by typed lines.</summary>
	public static class Scene
	{
		static readonly Dictionary<FieldInfo, object> settingDefaults = typeof(Settings)
			.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null) is List<string> l ? new List<string>(l) : f.GetValue(null));

		/// <summary>Builds the scene in a new empty data folder (or the given one, to start again on kept settings and files).</summary>
		public static string start(string dataPath = null)
		{
			dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "pbtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("PB_DATA_PATH", dataPath);
			// Settings are static: a new start begins from their defaults, as a new process would.
			foreach (KeyValuePair<FieldInfo, object> d in settingDefaults)
				d.Key.SetValue(null, d.Value is List<string> l ? new List<string>(l) : d.Value);
			SceneBuilder.Build();
			HostConsole.RunFrames(60);
			return dataPath;
		}

		/// <summary>Runs the typed lines and returns all they printed.</summary>
		public static string run(params string[] lines)
		{
			string s = "";
			foreach (string l in lines) s += HostConsole.Execute(l);
			return s;
		}

		public static T comp<T>(string name) where T : Component { return HostConsole.Find(name).GetComponent<T>(); }
	}
}
