/*
 * Runs console commands and PowerShell scripts and reads application settings. ExecuteConsleCmd
 * registers a "cmd" template in the shared CommandTemplateLib and builds a CommandConfig pointing
 * at it. It then runs that config through CommandFactory with a fresh CmdContext and returns the
 * captured text output. The script methods run in a new local runspace; on failure
 * ExecuteShellScript returns null and CheckThePSCmdSupport returns false. Config loads key/value
 * pairs from the appSettings section of Config.xml, or of the executable's own .config file when
 * Config.xml is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Xml.Linq;

namespace Kingdee.BOS.CmdScheduler
{
    /// <summary>
    /// an utility class to simple drive run shell/powershell command.
    /// </summary>
    public class CmdUtility
    {
        /// <summary>
        /// Execute a console command through cmd.exe, or through the given file.
        /// </summary>
        /// <param name="arg">Command line argument.</param>
        /// <param name="fileName">Executable file; cmd.exe of the system folder when null.</param>
        public static string ExecuteConsleCmd(string arg, string fileName = null)
        {
            // constructor command template
            CommandTemplateLib.Current.AddOrUpdate(new CommandTemplate()
            {
                File = fileName == null ? string.Format("{0}\\cmd.exe", Environment.GetFolderPath(Environment.SpecialFolder.System)) : fileName,
                Id = "cmd",
                Name = "cmd"
            });
            // Without fileName, the argument is prefixed with "/c" so cmd.exe runs it and then
            // exits. With a fileName, the argument is passed unchanged.
            CommandConfig cfg = new CommandConfig()
            {
                CT = "cmd",
                Name = "cmd",
                FormatedArgument = fileName == null ? "/c " + arg : arg
            };
            CmdContext ctx = new CmdContext();
            Command cmd = CommandFactory.Create(cfg) as Command;
            cmd.Execute(ctx);
            return cmd.Output.TextOutput.ToString();
        }

        public static bool CheckThePSCmdSupport(string commandLine)
        {
            try
            {
                // The command line is actually run, not just parsed, so its side effects happen.
                // Any exception, command-not-found or other, gives false.
                InternalExecuteShellScript(new List<string> { commandLine }, null);
                return true;
            }
            catch (CommandNotFoundException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Excute Shell.
        /// For Example
        /// List  ShellStr:IPConfig "Get-Process <Process_Name1> |Stop-Process -Force" "Del c:\temp\ *.* /s/Q"
        /// ShellParameter  Para:null
        /// </summary>
        /// <param name="getshellstrlist"> Shell's String(List)</param>
        /// <param name="getshellparalist">Shell's Parameter</param>
        public static object ExecuteShellScript(List<string> getshellstrlist, List<ShellParameter> getshellparalist)
        {
            try
            {
                // Any failure is swallowed and reported as null. A script that outputs nothing
                // yields an empty list instead, so null means the run failed.
                return InternalExecuteShellScript(getshellstrlist, getshellparalist);
            }
            catch
            {
                return null;
            }
        }

        private static object InternalExecuteShellScript(List<string> getshellstrlist, List<ShellParameter> getshellparalist)
        {
            object result = null;
            try
            {
                using Runspace runspace = RunspaceFactory.CreateRunspace();
                // The using declaration disposes the runspace when the try block ends, including
                // on failure. The Close call below is reached only on success.
                Pipeline pipeline=runspace.CreatePipeline();
                runspace.Open();

                //Shell String 如果有多组，则逐条添加到待处理清单
                if (getshellstrlist.Count > 0)
                {
                    foreach (var item in getshellstrlist)
                    {
                        // Each string becomes its own script command in one pipeline. They run in
                        // order, with each command's output fed to the next.
                        pipeline.Commands.AddScript(item);
                    }
                }

                //加入Shell Parameter
                if (getshellparalist != null && getshellparalist.Count > 0)
                {
                    int i = 0;
                    foreach (var item in getshellparalist)
                    {
                        CommandParameter p1 = new CommandParameter(item.ShellKey, item.ShellValue);
                        pipeline.Commands[i].Parameters.Add(p1);
                    }
                }

                var resultobj = pipeline.Invoke();
                if (resultobj != null)
                {
                    // A single result object is returned as its PSObject. Any other count,
                    // including zero, reaches the else branch below and returns a List<object> of
                    // base objects, so zero output gives an empty list.
                    if (resultobj.Count > 1)
                        result = resultobj;
                    if (resultobj.Count == 1)
                        result = resultobj[0];
                    else
                        result = resultobj.Select(p=>p.BaseObject).ToList();  
                }
                runspace.Close();
            }
            catch
            {
                // Rethrows the exception unchanged, so callers can still tell
                // CommandNotFoundException apart.
                throw;
            }
            return result;
        }
    }

    /// <summary>
    /// Config of system using to drive command which implement under Config.xml.
    /// </summary>
    public class Config
    {
        Dictionary<string, EnvConfig> configItems;

        public static Config Instance
        {
            get
            {
                // A new Config is built, and the file read again, on each access. Edits to
                // Config.xml are therefore picked up, at the cost of a file load per use.
                return new Config(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"));
            }
        }

        /// <summary>
        /// Read config item.
        /// </summary>
        /// <param name="key">Configuration item id.</param>
        /// <returns></returns>
        public string ReadConfigValue(string key)
        {
            // Keys match case-sensitively under the default comparer used by ToDictionary. A
            // missing key throws rather than returning null.
            if (configItems.ContainsKey(key))
            {
                return configItems[key].Value;
            }
            else
            {
                throw new KeyNotFoundException(string.Format("配置项:{0} 不存在！", key));
            }
        }

        /// <summary>
        ///  Read config file by given file path.
        /// </summary>
        /// <param name="FilePath"></param>
        public Config(string FilePath)
        {
            ReadEvnCfg(FilePath);
        }


        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private void ReadEvnCfg(string file)
        {
            if (!File.Exists(file))
            {
                // Falls back to the executable's .config file, whose appSettings section sits
                // under a configuration root; GetElements handles that layout.
                file = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
            }
            // Each add element needs both key and value attributes, or reading .Value on the
            // missing one throws. Duplicate keys make ToDictionary throw ArgumentException.
            configItems = GetElements<EnvConfig>(file, "appSettings", "add",
               node => new EnvConfig
               {
                   Key = node.Attribute("key").Value,
                   Value = node.Attribute("value").Value,
               }).ToDictionary(item => item.Key);
        }

        /// <summary>
        /// 读取配置文件中指定节点下的元素
        /// </summary>
        private List<T> GetElements<T>(string prjFile, string parent, string element, Func<XElement, T> getFunc) where T : class, new()
        {
            if (!File.Exists(prjFile))
                throw new ApplicationException(string.Format("Project Configuration file {0} is not exists", prjFile));

            var doc = XDocument.Load(prjFile);
            // Accepts either a root element named parent or a parent element nested under a
            // configuration root. Only direct children named element are read.
            if (doc.Element(parent) != null)
            {
                return doc.Element(parent).Elements(element).Select(node => getFunc(node)).ToList();
            }
            else if (doc.Element("configuration") != null && doc.Element("configuration").Element(parent) != null)
            {
                return doc.Element("configuration").Element(parent).Elements(element).Select(node => getFunc(node)).ToList();
            }
            else
            {
                throw new KeyNotFoundException(string.Format("key:{0} out found out in file :{1}", parent, prjFile));
            }
        }
    }

    /// <summary>
    /// Parameter passed to a shell command.
    /// </summary>
    public class ShellParameter
    {
        public string ShellKey { get; set; }

        public string ShellValue { get; set; }
    }
}
