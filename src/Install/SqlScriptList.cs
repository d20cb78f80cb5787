using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Midalin.MW.Install.Business.SqlScript
{
	public enum SqlExecutionMethod
	{
		SMO = 0,
		PrmQueryList_InTransaction = 1,
		PrmQueryList = 2
	}

	/// <summary>
	/// The scripts that a config file lists, in its two layouts: a path holding "UpgradeFiles"
	/// lists //root/file entries (path, type), any other path //script entries (filename, of type
	/// sql). Script paths are relative to the config's folder; an empty path lists no scripts.
	/// </summary>
	public class SqlScriptList
	{
		internal class Script
		{
			public string Path;
			public string Type;
		}

		private readonly string m_ConfigPath;

		public SqlScriptList(string configPath, bool isUpgrade, string key, SqlExecutionMethod method)
		{
			m_ConfigPath = configPath;
			IsUpgrade = isUpgrade;
			Key = key;
			Method = method;
		}

		internal bool IsUpgrade { get; private set; }
		internal string Key { get; private set; }
		internal SqlExecutionMethod Method { get; private set; }

		/// <summary>
		/// Reads the config file; it throws when the file is missing or malformed.
		/// </summary>
		internal List<Script> ReadScripts()
		{
			List<Script> scripts = new List<Script>();
			if(String.IsNullOrEmpty(m_ConfigPath))
				return scripts;

			bool isUpgradeFile = m_ConfigPath.Contains("UpgradeFiles");
			string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(m_ConfigPath));
			XmlDocument document = new XmlDocument();
			document.Load(m_ConfigPath);
			foreach(XmlNode node in document.SelectNodes(isUpgradeFile ? "//root/file" : "//script"))
			{
				Script script = new Script();
				script.Path = System.IO.Path.Combine(folder, node.Attributes[isUpgradeFile ? "path" : "filename"].Value);
				script.Type = isUpgradeFile ? node.Attributes["type"].Value : "sql";
				scripts.Add(script);
			}
			return scripts;
		}
	}

	/// <summary>
	/// The script lists of a run, by key. Dispose drops them all: the next Instance is a new one.
	/// </summary>
	public class SqlScriptListDictionary : IDisposable
	{
		private static SqlScriptListDictionary s_Instance;
		private readonly Dictionary<string, SqlScriptList> m_Lists = new Dictionary<string, SqlScriptList>();

		public static SqlScriptListDictionary Instance
		{
			get
			{
				if(s_Instance == null)
					s_Instance = new SqlScriptListDictionary();
				return s_Instance;
			}
		}

		public SqlScriptList this[string key]
		{
			get { return m_Lists[key]; }
		}

		public void Add(SqlScriptList scriptList)
		{
			m_Lists.Add(scriptList.Key, scriptList);
		}

		public void Remove(string key)
		{
			m_Lists.Remove(key);
		}

		public void Dispose()
		{
			m_Lists.Clear();
			if(s_Instance == this)
				s_Instance = null;
		}
	}
}
