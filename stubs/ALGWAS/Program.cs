// Stand-in for the server's own licence tool (appSetting ALGWAS, default ~/alg/ALGWAS.exe), run by
// MelriRa.ALGWASWorker as
//   ALGWAS -lic <command file> -xlic <result file> -l <log> [-tck <ticket>]
// It reads the ALGWASCmd command file and writes, for every command in it, a Command node in the result
// file in the form ALGWASWorker parses. This server holds no licence: every check and checkmodule answers
// "not licensed" (ActivationState 0, no expiry) and every applyoractivate is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ALGWAS
{
    public class Program
    {
        /// <summary>result of a command the licence refuses; 0 and 1 would mean licensed</summary>
        private const int ResultNotLicensed = 3;
        /// <summary>result of a command type the tool does not know</summary>
        private const int ResultUnknownCommand = -1;

        private const int ExitOk = 0;
        private const int ExitWrongArguments = 12;
        private const int ExitCommandFile = 7;
        private const int ExitWriteFailed = 10;

        private static string sLogFile = "";

        public static int Main(string[] args)
        {
            Dictionary<string, string> opts = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                opts[args[i]] = args[i + 1];
            }
            if (args.Length % 2 != 0 || !opts.ContainsKey("-lic") || !opts.ContainsKey("-xlic"))
            {
                Console.WriteLine("usage: ALGWAS -lic <command file> -xlic <result file> [-l <log>] [-tck <ticket>]");
                return ExitWrongArguments;
            }
            if (opts.ContainsKey("-l"))
            {
                sLogFile = opts["-l"];
            }

            XmlDocument commands = new XmlDocument();
            try
            {
                commands.Load(opts["-lic"]);
            }
            catch (Exception ex)
            {
                Log("command file could not be read: " + ex.Message);
                Console.WriteLine("command file could not be read");
                return ExitCommandFile;
            }

            XmlDocument results = new XmlDocument();
            XmlElement root = results.CreateElement("ALGWASRes");
            results.AppendChild(root);
            XmlElement resultCommands = results.CreateElement("Commands");
            root.AppendChild(resultCommands);

            foreach (XmlElement command in commands.SelectNodes("//Command"))
            {
                string id = command.GetAttribute("id");
                string type = command.GetAttribute("type");
                XmlElement result = results.CreateElement("Command");
                result.SetAttribute("id", id);
                result.SetAttribute("type", type);
                switch (type)
                {
                    case "check":
                        result.SetAttribute("result", ResultNotLicensed.ToString());
                        AddElement(results, result, "ModuleID", Text(command, "ModuleID"));
                        AddElement(results, result, "ActivationState", "0");
                        AddElement(results, result, "Expires", "");
                        break;
                    case "checkmodule":
                        result.SetAttribute("result", ResultNotLicensed.ToString());
                        AddElement(results, result, "ModuleID", Text(command, "ModuleID"));
                        break;
                    case "applyoractivate":
                        result.SetAttribute("result", ResultNotLicensed.ToString());
                        break;
                    default:
                        result.SetAttribute("result", ResultUnknownCommand.ToString());
                        break;
                }
                resultCommands.AppendChild(result);
                Log("command " + id + " (" + type + "): result " + result.GetAttribute("result"));
            }

            try
            {
                results.Save(opts["-xlic"]);
            }
            catch (Exception ex)
            {
                Log("result file could not be written: " + ex.Message);
                Console.WriteLine("result file could not be written");
                return ExitWriteFailed;
            }
            Console.WriteLine("not licensed");
            return ExitOk;
        }

        private static void AddElement(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement element = doc.CreateElement(name);
            if (value != "")
            {
                element.AppendChild(doc.CreateTextNode(value));
            }
            parent.AppendChild(element);
        }

        private static string Text(XmlElement parent, string name)
        {
            XmlNode node = parent.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }

        private static void Log(string message)
        {
            if (sLogFile == "")
            {
                return;
            }
            try
            {
                File.AppendAllText(sLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (Exception)
            {
                // a log that cannot be written does not change the answer
            }
        }
    }
}
