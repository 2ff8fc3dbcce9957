// Stand-in for the external licence key generator that the projects name (GeneratorApp, default
// AutoLicGenerator.exe), run by DraleLia.ALGWorker and MelriRa.LPWASALGInterface as
//   AutoLicGenerator -o <order> -c <config> -xk <keyfile> -l <log> [-xml yes] [-xl <licfile>] -tck <ticket>
// It reads the LP-Order and the Connector configuration those callers write, computes one new key for each
// ordered module from the order's own values and a random part and writes the keys as <ActKey> XML (-xml yes) or as text
// lines in UTF-7. The exit codes are the ones the callers handle (DraleLia.lpConnConst).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace KeyGenerator
{
    public class Program
    {
        // exit codes, as in DraleLia.lpConnConst
        private const int lpcNoError = 0;
        private const int lpcNoProducts = 1;
        private const int lpcLoadConfigFailed = 2;
        private const int lpcNoModules = 3;
        private const int lpcLoadModFailed = 4;
        private const int lpcProductData = 5;
        private const int lpcModuleData = 6;
        private const int lpcLoadOrderFailed = 7;
        private const int lpcOrderData = 8;
        private const int lpcProcessOrderFailed = 9;
        private const int lpcWriteFailed = 10;
        private const int lpcWrongArguments = 12;

        private static readonly string[] Flags = { "-o", "-c", "-xk", "-l", "-xml", "-xl", "-tck" };
        private const string KeyAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private static string sLogFile = "";

        /// <summary>one generated key</summary>
        private class GeneratedKey
        {
            public string ModuleID;
            public string Modulename;
            public string TheKey;
        }

        public static int Main(string[] args)
        {
            int result;
            try
            {
                result = Run(args);
            }
            catch (Exception ex)
            {
                Log("order process failed: " + ex.Message);
                result = lpcProcessOrderFailed;
            }
            Console.WriteLine("AutoLicGenerator returns " + result);
            return result;
        }

        private static int Run(string[] args)
        {
            Dictionary<string, string> opts = ParseArguments(args);
            if (opts == null || !opts.ContainsKey("-o") || !opts.ContainsKey("-c") || !opts.ContainsKey("-xk")
                || opts["-o"] == "" || opts["-xk"] == "")
            {
                return lpcWrongArguments;
            }
            if (opts.ContainsKey("-l"))
            {
                sLogFile = opts["-l"];
            }
            Log("called with " + String.Join(" ", args));

            XmlDocument order = new XmlDocument();
            try
            {
                order.Load(opts["-o"]);
            }
            catch (Exception ex)
            {
                Log("order file could not be read: " + ex.Message);
                return lpcLoadOrderFailed;
            }
            XmlDocument config = new XmlDocument();
            try
            {
                config.Load(opts["-c"]);
            }
            catch (Exception ex)
            {
                Log("configuration could not be read: " + ex.Message);
                return lpcLoadConfigFailed;
            }

            XmlElement root = order.DocumentElement;
            XmlNodeList products = root.SelectNodes("Product");
            XmlElement registration = root.SelectSingleNode("Registration") as XmlElement;
            if (root.Name != "LP-Order" || products.Count == 0 || registration == null
                || registration.SelectSingleNode("RegistrationName") == null)
            {
                Log("inconsistent order: LP-Order with Product and Registration/RegistrationName expected");
                return lpcOrderData;
            }
            int copyProtection;
            if (!Int32.TryParse(Text(registration, "CopyProtection", "0"), out copyProtection)
                || (copyProtection > 0 && Text(registration, "InstallationCode", "") == ""))
            {
                Log("inconsistent order: copy protection without an installation code");
                return lpcOrderData;
            }
            bool keyDetails = Text(root, "OrderInformation/KeyOutputStyle", "0") == "1";

            List<GeneratedKey> keys = new List<GeneratedKey>();
            foreach (XmlElement product in products)
            {
                string productId = Text(product, "ProductID", "");
                int quantity, days;
                if (productId == "" || !Int32.TryParse(Text(product, "Quantity", "1"), out quantity) || quantity < 1
                    || !Int32.TryParse(Text(product, "Days", "0"), out days))
                {
                    Log("inconsistent order: product " + productId);
                    return lpcOrderData;
                }

                List<XmlElement> parts = new List<XmlElement>();
                List<string> ids = new List<string>();
                string productName = "";
                int found = FindModules(config, productId, parts, ids, ref productName);
                if (found != lpcNoError)
                {
                    Log("no key for " + productId + ", error " + found);
                    return found;
                }

                // Every key is new: its values and a fresh random part (the callers store and find keys by their text).
                for (int i = 0; i < quantity; i++)
                {
                    for (int m = 0; m < parts.Count; m++)
                    {
                        StringBuilder values = new StringBuilder();
                        AppendValues(values, "order", product);
                        AppendValues(values, "registration", registration);
                        AppendValues(values, "config", parts[m]);
                        values.Append("module=").Append(ids[m]).Append('\n');
                        values.Append("index=").Append(i).Append('\n');
                        values.Append("random=").Append(Guid.NewGuid().ToString("N")).Append('\n');
                        GeneratedKey key = new GeneratedKey();
                        key.ModuleID = ids[m];
                        key.Modulename = Text(parts[m], "ModuleName", productName == "" ? ids[m] : productName);
                        key.TheKey = ComputeKey(values.ToString());
                        keys.Add(key);
                        Log("key for " + key.ModuleID + ": " + key.TheKey);
                    }
                }
            }

            try
            {
                if (File.Exists(opts["-xk"]))
                {
                    File.Delete(opts["-xk"]);
                }
                if (opts.ContainsKey("-xml") && opts["-xml"].Equals("yes", StringComparison.OrdinalIgnoreCase))
                {
                    WriteXmlKeys(opts["-xk"], keys);
                }
                else
                {
                    WriteTextKeys(opts["-xk"], keys, keyDetails);
                }
                if (opts.ContainsKey("-xl") && opts["-xl"] != "" && LicenceFileWanted(config))
                {
                    WriteLicenceFile(opts["-xl"], registration, keys);
                }
            }
            catch (Exception ex)
            {
                Log("writing failed: " + ex.Message);
                return lpcWriteFailed;
            }
            return lpcNoError;
        }

        /// <summary>
        /// Values belong to the flag before them; a value may hold spaces (paths are passed unquoted) and a
        /// flag may have no value ("-c" with an empty config). Returns null for a word before any flag.
        /// </summary>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            Dictionary<string, string> opts = new Dictionary<string, string>();
            string current = null;
            foreach (string arg in args)
            {
                if (Array.IndexOf(Flags, arg) >= 0)
                {
                    current = arg;
                    opts[current] = "";
                }
                else if (current == null)
                {
                    return null;
                }
                else
                {
                    opts[current] = opts[current] == "" ? arg : opts[current] + " " + arg;
                }
            }
            return opts;
        }

        /// <summary>
        /// Finds what the order asks for in the Connector configuration: a module by its ModuleNumber, or a
        /// product by its ProductID with all its modules or run number keys.
        /// </summary>
        private static int FindModules(XmlDocument config, string orderedId, List<XmlElement> parts, List<string> ids, ref string productName)
        {
            XmlNodeList products = config.GetElementsByTagName("Product");
            if (products.Count == 0)
            {
                return lpcNoProducts;
            }
            XmlElement orderedProduct = null;
            foreach (XmlElement product in products)
            {
                string productId = Text(product, "ProductID", "");
                if (productId == "")
                {
                    return lpcProductData;
                }
                foreach (XmlElement module in product.SelectNodes("Modules/Module"))
                {
                    string moduleNumber = Text(module, "ModuleNumber", "");
                    if (moduleNumber == "")
                    {
                        return lpcModuleData;
                    }
                    if (moduleNumber == orderedId && parts.Count == 0)
                    {
                        parts.Add(module);
                        ids.Add(moduleNumber);
                        productName = Text(product, "ProductName", "");
                    }
                }
                if (productId == orderedId && orderedProduct == null)
                {
                    orderedProduct = product;
                }
            }
            if (parts.Count > 0)
            {
                return lpcNoError;
            }
            if (orderedProduct == null)
            {
                return lpcLoadModFailed;
            }
            productName = Text(orderedProduct, "ProductName", "");
            foreach (XmlElement module in orderedProduct.SelectNodes("Modules/Module"))
            {
                parts.Add(module);
                ids.Add(Text(module, "ModuleNumber", ""));
            }
            foreach (XmlElement runNumberKey in orderedProduct.SelectNodes("RunNumberKeys/RunNumberKey"))
            {
                parts.Add(runNumberKey);
                ids.Add(orderedId);
            }
            return parts.Count > 0 ? lpcNoError : lpcNoModules;
        }

        private static void AppendValues(StringBuilder values, string prefix, XmlElement element)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                {
                    values.Append(prefix).Append('/').Append(child.Name).Append('=').Append(child.InnerText).Append('\n');
                }
            }
        }

        /// <summary>SHA-256 of the values, as six groups of five characters (35 with the dashes).</summary>
        private static string ComputeKey(string values)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(values));
            }
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < 30; i++)
            {
                // five bits of the hash for each character
                int bit = i * 5;
                int word = (hash[bit / 8] << 8) | hash[bit / 8 + 1];
                int index = (word >> (11 - bit % 8)) & 31;
                if (i > 0 && i % 5 == 0)
                {
                    key.Append('-');
                }
                key.Append(KeyAlphabet[index]);
            }
            return key.ToString();
        }

        /// <summary>the form DraleLia.ALGkeys.readFromXML reads</summary>
        private static void WriteXmlKeys(string keyFile, List<GeneratedKey> keys)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("ActKeys");
            doc.AppendChild(root);
            foreach (GeneratedKey key in keys)
            {
                XmlElement actKey = doc.CreateElement("ActKey");
                AddElement(doc, actKey, "ModuleID", key.ModuleID);
                AddElement(doc, actKey, "Modulename", key.Modulename);
                AddElement(doc, actKey, "TheKey", key.TheKey);
                AddElement(doc, actKey, "KeyType", "0");
                root.AppendChild(actKey);
            }
            doc.Save(keyFile);
        }

        /// <summary>
        /// the form MelriRa.LPWASALGInterface reads: UTF-7 lines, one key a line; with KeyOutputStyle 1 each
        /// key follows an information line "Module: name (id)"
        /// </summary>
        private static void WriteTextKeys(string keyFile, List<GeneratedKey> keys, bool keyDetails)
        {
            using (StreamWriter writer = new StreamWriter(keyFile, false, Encoding.UTF7))
            {
                foreach (GeneratedKey key in keys)
                {
                    if (keyDetails)
                    {
                        writer.WriteLine("Module: " + key.Modulename + " (" + key.ModuleID + ")");
                    }
                    writer.WriteLine(key.TheKey);
                }
            }
        }

        private static bool LicenceFileWanted(XmlDocument config)
        {
            foreach (XmlElement product in config.GetElementsByTagName("Product"))
            {
                if (Text(product, "LicenceFile", "no").Equals("yes", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>the licence file for -xl: registration and keys</summary>
        private static void WriteLicenceFile(string licFile, XmlElement registration, List<GeneratedKey> keys)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("Licence");
            doc.AppendChild(root);
            root.AppendChild(doc.ImportNode(registration, true));
            foreach (GeneratedKey key in keys)
            {
                XmlElement module = doc.CreateElement("Module");
                AddElement(doc, module, "ModuleID", key.ModuleID);
                AddElement(doc, module, "TheKey", key.TheKey);
                root.AppendChild(module);
            }
            doc.Save(licFile);
        }

        private static void AddElement(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement element = doc.CreateElement(name);
            element.AppendChild(doc.CreateTextNode(value));
            parent.AppendChild(element);
        }

        private static string Text(XmlNode parent, string path, string defaultValue)
        {
            XmlNode node = parent.SelectSingleNode(path);
            return node == null ? defaultValue : node.InnerText.Trim();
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
                // a log that cannot be written does not stop the generator
            }
        }
    }
}
