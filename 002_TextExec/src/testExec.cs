using System;
using System.IO;
using System.Reflection;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Test;


namespace TextExec
{
    using Paths = List<string>;
    /// <summary>
    /// Builds one XML report: a "path" element per folder, then one element per test with its pass
    /// or fail status, and an "error" element if an exception stops the run.
    /// </summary>
    class TestExec
    {
        private XmlDocument CreateTestDocument()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode n = doc.CreateXmlDeclaration("1.0", null, null);
            doc.AppendChild(n);
            XmlNode root = doc.CreateElement("TestData");
            doc.AppendChild(root);
            return doc;
        }
        private Paths GetPaths()
        {
            Paths paths = new Paths();
            // The counter is incremented inside the indexer, so the first key looked up is "1",
            // not "0".
            for (int i = 0; ; )
            {
                // Keys are read as "1", "2", "3"... in order; the first missing number ends the
                // list, so a gap (e.g. keys 1, 2, 4) drops every key after the gap.
                string path = ConfigurationSettings.AppSettings[(++i).ToString()];
                if (path == null)
                    break;
                paths.Add(path);
            }
            return paths;
        }
        private XmlDocument LoadAndExecute()
        {
            XmlDocument doc = CreateTestDocument();
            // One exception anywhere stops all remaining folders, files and tests; results
            // gathered so far are still returned and saved, followed by the error.
            try
            {
                XmlNode root = doc.DocumentElement;
                Paths paths = GetPaths();  // get folder paths from config file
                foreach (string p in paths)
                {  // for each folder, get files, and for each file
                   // load assembly and call each implementer of ITest
                   // in a loop
                    string path = System.IO.Path.GetFullPath(p);
                    XmlNode nd = doc.CreateElement("path");
                    nd.AppendChild(doc.CreateTextNode(path));
                    root.AppendChild(nd);

                    Console.Write("\n  Executing tests from {0}", path);
                    string[] files = Directory.GetFiles(path, "*.dll");
                    foreach (string file in files)
                    {
                        Assembly asm = Assembly.LoadFile(file);
                        Type[] types = asm.GetExportedTypes();
                        foreach (Type t in types)
                        {
                            // Only exported concrete classes implementing ITest are picked;
                            // CreateInstance needs a public parameterless constructor.
                            if (t.IsClass && !t.IsAbstract && typeof(ITest).IsAssignableFrom(t))
                            {
                                ITest dllObj = (ITest)Activator.CreateInstance(t);
                                bool result = dllObj.test();
                                if (result)
                                {
                                    // The type's short name becomes the element name, so two test
                                    // classes with the same name in different namespaces give
                                    // duplicate, indistinguishable entries.
                                    XmlNode child = doc.CreateElement(t.Name);
                                    child.AppendChild(doc.CreateTextNode("status - passed"));
                                    root.AppendChild(child);
                                    Console.Write("\n  test {0} passed", t.Name);
                                }
                                else
                                {
                                    XmlNode child = doc.CreateElement(t.Name);
                                    child.AppendChild(doc.CreateTextNode("status - failed"));
                                    root.AppendChild(child);
                                    Console.Write("\n  test {0} failed", t.Name);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write("\n\n  {0}", ex.Message);
                XmlNode error = doc.CreateElement("error");
                error.AppendChild(doc.CreateTextNode(ex.Message));
                doc.DocumentElement.AppendChild(error);
            }
            Console.Write("\n\n");
            return doc;
        }
        static void Main(string[] args)
        {
            TestExec exec = new TestExec();
            XmlDocument doc = exec.LoadAndExecute();
            Console.Write("\n  {0}", doc.OuterXml);
            // The report is written relative to the current working directory, replacing any
            // earlier file of that name.
            XmlWriter writer = new XmlTextWriter("testData.xml", System.Text.Encoding.ASCII);
          
            // WriteContentTo writes the declaration and root, producing the full document.
            doc.WriteContentTo(writer);
            writer.Close();
        }
    }
}
