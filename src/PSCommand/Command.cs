/*
 * Holds the XML-serialized settings of a command. For any timeout, argument or name the command
 * leaves empty, it falls back to the shared template named by CT. For remote commands it merges
 * the command's own server list with the template's.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;

namespace Kingdee.BOS.CmdScheduler
{
	/// <summary>
	/// 本地操作和远程操作的本质区别是执行的地点不一样
	/// 本地操作一般是读取当前机上的文件进行处理
	/// 远程操作直接是针对一个远程计算机，可以针对一组远程机器器进行并行操作
	/// </summary>
	public class BaseCommandConfig
	{
		/// <summary>
		/// 命令执行结果判别方式
		/// </summary>
		[XmlAttribute]
		public string ResultAssertion { get; set; }

		[XmlAttribute]
		public string Name;
	}

	[Serializable]
	[XmlRoot("Command")]
	public class CommandConfig : BaseCommandConfig
	{
		[XmlAttribute]
		public string CT;

		[XmlIgnore]
		public CommandTemplate Template
		{
			get
			{
				// The template is looked up in the process-wide CommandTemplateLib.Current on
				// every access, so later changes there are seen here.
				return CommandTemplateLib.Current[this.CT];
			}
		}

		public TimeSpan GetReallyTimeout()
		{
			// 命令有专门的超时配置
			var t = Timeout;
			// 如果命令自己没有，就用模板里的超时配置
			if (t == 0) t = Template.Timeout;
			return TimeSpan.FromSeconds(t);
		}

		public string GetReallyFormatedArgument()
		{
			// 如果命令自己没有，就用模板里的FormatedArgument
			if (string.IsNullOrEmpty(FormatedArgument))
				return Template.FormatedArgument;
			else
				return FormatedArgument;
		}

		public string GetReallyName()
		{
			if (string.IsNullOrEmpty(Name))
				return Template.Name;
			else
				return Name;
		}

		#region Private Field 

		[XmlAttribute("MappToContext")]
		public string MappToContextString
		{
			get
			{
				return string.Join(";", this.MapToContext);
			}
			set
			{
				// Empty entries are kept, so "a;;b" gives three items, one of them empty; the
				// getter joins them back with ';'.
				this.MapToContext = new List<string>(value.Split(new char[] { ';' }));
			}
		}

		[XmlIgnore]
		public List<string> MapToContext = new List<string>();

		#endregion

		#region Command Service

		[XmlAttribute]
		public bool Log;

		[XmlAttribute]
		public long Timeout;

		[XmlAttribute]
		public string FormatedArgument;

		[XmlElement("ExtractAction")]
		public List<ExtractActionConfig> ExtractActions = new List<ExtractActionConfig>();

		#endregion
	}

	[Serializable]
	[XmlRoot("RemoteCommand")]
	public class RemoteCommandConfig : CommandConfig
	{
		#region User & password

		[XmlAttribute("UserName")]
		public string User { get; set; }

		[XmlAttribute("Password")]
		public string Password { get; set; }

		#endregion

		#region Server

		[XmlAttribute("RunAtServers")]
		public string RunAtServersString
		{
			get
			{
				return string.Join(";", RunAtServers);
			}
			set
			{
				// Unlike MappToContext, empty entries are dropped here, so "s1;;s2;" gives two
				// servers.
				RunAtServers = new List<string>(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}


		public HashSet<string> GetAllRunAtServer()
		{
			HashSet<string> servers = new HashSet<string>();
			// Takes the union of the command's and the template's servers; a server listed in both
			// appears once.
			servers.AddList(RunAtServers).AddList(Template.RunAtServers);
			return servers;
		}

		[XmlIgnore]
		public List<string> RunAtServers = new List<string>();

		#endregion
	}


	public static class HashSetEx
	{
		/// <summary>
		/// Adds each list item not yet present and returns the same set, so calls can be chained.
		/// </summary>
		public static HashSet<T> AddList<T>(this HashSet<T> set, List<T> list)
		{
			foreach (var item in list)
			{
				if (!set.Contains(item))
				{
					set.Add(item);
				}
			}
			return set;
		}
	}
}
