// Stand-in for the external key generator that LPWASInterface.LPWASALGInterface starts (the
// project's GeneratorPath + GeneratorApp), written for this project; it is not the maker's
// program. It makes key text from the order and the product configuration.
//
// Command line: option/value pairs in any order, as LPWASALGInterface passes them (unquoted):
//   -o <order file> -c <configuration file> -xk <key file> [-l <log file>] [-xml yes] -tck <token>
// The -tck token (SWUtil.scrambleTimestamp) must be given; it is not decoded.
//
// Order file (LP-Order): Product/ProductID names the module. Also read, each optional:
// OrderInformation/OrderID, NoOfKeys; Product/Quantity, Days, ValidUntilDay, WebActivation,
// ForceOnlineCheck; Registration/RegistrationName, CopyProtection, InstallationCode.
// Configuration file (any root): every Product element, at any depth, holds a ProductID and a
// Modules element whose Module elements each name their module in a ModuleID child. The module
// whose ModuleID equals the order's ProductID is used, with its Value, Demoversion, WebActivation
// and ForceOnlineCheck.
//
// Keys: Quantity x NoOfKeys of them (each 1 when missing), each "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX"
// over A-Z without I and O, and 2-9. The first group is random; the other four are taken from an
// HMAC-SHA256, keyed with the configuration product's ProductID, over the first group and the
// order's and module's values above.
//
// Key file without "-xml yes" (lpwassn.txt): ASCII, one key per line, nothing else.
// Key file with "-xml yes" (algoutput.xml), UTF-8, one Key element per key:
//   <?xml version="1.0" encoding="utf-8"?>
//   <ALGOutput>
//     <Key ProductID="module ID of the order">AAAAA-BBBBB-CCCCC-DDDDD-EEEEE</Key>
//   </ALGOutput>
// Log file: one line per run with the order file, the number of keys and the exit code.
//
// Exit codes (LPWASALGInterface's list): 0 ok, key file written; 1 no Product in the
// configuration; 2 configuration not readable; 3 no Module with the order's ID; 7 order file not
// readable; 8 order without Product/ProductID; 10 key file not writable; 12 wrong arguments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace KeyGenerator
{
    internal class Program
    {
        private const string Letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private static readonly string[] Options = { "-o", "-c", "-xk", "-l", "-xml", "-tck" };

        private static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i]] = args[i + 1];
            int keyCount = 0;
            int code = Run(args, options, ref keyCount);
            string log;
            if (options.TryGetValue("-l", out log))
            {
                try
                {
                    string order;
                    options.TryGetValue("-o", out order);
                    File.WriteAllText(log, DateTime.Now.ToString("s") + " order '" + order + "': " + keyCount + " key(s), exit code " + code + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
            return code;
        }

        private static int Run(string[] args, Dictionary<string, string> options, ref int keyCount)
        {
            if (args.Length % 2 != 0 || options.Count != args.Length / 2)
                return 12;
            foreach (string option in options.Keys)
            {
                if (Array.IndexOf(Options, option) < 0)
                    return 12;
            }
            if (!options.ContainsKey("-o") || !options.ContainsKey("-c") || !options.ContainsKey("-xk") || !options.ContainsKey("-tck") || options["-tck"] == "")
                return 12;

            XmlDocument order = Load(options["-o"]);
            if (order == null)
                return 7;
            XmlDocument config = Load(options["-c"]);
            if (config == null)
                return 2;
            XmlNode product = order.SelectSingleNode("/LP-Order/Product");
            string moduleId = Text(product, "ProductID");
            if (moduleId == "")
                return 8;

            XmlNodeList products = config.GetElementsByTagName("Product");
            if (products.Count == 0)
                return 1;
            XmlNode module = null;
            string productId = "";
            foreach (XmlNode configProduct in products)
            {
                foreach (XmlNode configModule in configProduct.SelectNodes("Modules[1]/Module"))
                {
                    if (module == null && Text(configModule, "ModuleID") == moduleId)
                    {
                        module = configModule;
                        productId = Text(configProduct, "ProductID");
                    }
                }
            }
            if (module == null)
                return 3;

            XmlNode information = order.SelectSingleNode("/LP-Order/OrderInformation");
            XmlNode registration = order.SelectSingleNode("/LP-Order/Registration");
            string data = String.Join("\n", new string[] {
                moduleId, Text(information, "OrderID"), Text(product, "Days"), Text(product, "ValidUntilDay"),
                Text(product, "WebActivation"), Text(product, "ForceOnlineCheck"), Text(registration, "RegistrationName"),
                Text(registration, "CopyProtection"), Text(registration, "InstallationCode"), Text(module, "Value"),
                Text(module, "Demoversion"), Text(module, "WebActivation"), Text(module, "ForceOnlineCheck") });
            keyCount = Count(Text(product, "Quantity")) * Count(Text(information, "NoOfKeys"));
            List<string> keys = new List<string>();
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(productId)))
            {
                for (int i = 0; i < keyCount; i++)
                {
                    byte[] salt = new byte[5];
                    random.GetBytes(salt);
                    string first = Encode(salt, 5);
                    string key = first + Encode(hmac.ComputeHash(Encoding.UTF8.GetBytes(first + "\n" + data)), 20);
                    for (int j = 20; j > 0; j -= 5)
                        key = key.Insert(j, "-");
                    keys.Add(key);
                }
            }

            try
            {
                string xml;
                if (options.TryGetValue("-xml", out xml) && xml == "yes")
                {
                    XmlDocument output = new XmlDocument();
                    output.AppendChild(output.CreateXmlDeclaration("1.0", "utf-8", null));
                    XmlElement root = output.CreateElement("ALGOutput");
                    output.AppendChild(root);
                    foreach (string key in keys)
                    {
                        XmlElement element = output.CreateElement("Key");
                        element.SetAttribute("ProductID", moduleId);
                        element.InnerText = key;
                        root.AppendChild(element);
                    }
                    output.Save(options["-xk"]);
                }
                else
                {
                    File.WriteAllLines(options["-xk"], keys, Encoding.ASCII);
                }
            }
            catch (Exception)
            {
                return 10;
            }
            return 0;
        }

        /// <summary>
        /// Loads an XML file without resolving external entities; null when it can't be read.
        /// </summary>
        private static XmlDocument Load(string path)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(path);
                return document;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The trimmed text of a child element; "" when the node or the child is missing.
        /// </summary>
        private static string Text(XmlNode node, string child)
        {
            XmlNode element = node == null ? null : node.SelectSingleNode(child);
            return element == null ? "" : element.InnerText.Trim();
        }

        /// <summary>
        /// A count from the order: 1 when missing or not a number, at most 100.
        /// </summary>
        private static int Count(string text)
        {
            int count;
            return Int32.TryParse(text, out count) && count > 0 ? Math.Min(count, 100) : 1;
        }

        private static string Encode(byte[] bytes, int length)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < length; i++)
                text.Append(Letters[bytes[i] % Letters.Length]);
            return text.ToString();
        }
    }
}
