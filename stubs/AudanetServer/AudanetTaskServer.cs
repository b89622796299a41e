/*
 * Stand-in for the Audanet B2B TaskService, which cannot be had here: a SOAP 1.1 server over
 * HttpListener with one account and the operations the program calls. getTask returns the SAXIF
 * document of Tasks/<taskId>.xml as payload; findTasks returns a header for each task file. A wrong
 * login or password and an unknown task id get a SOAP fault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace AudanetServer
{
    /// <summary>
    /// Serves one request at a time on a background thread. The first element in the SOAP Body is
    /// taken as the operation. A duplicate or missing parameter name makes ToDictionary throw an
    /// ArgumentException, which is answered as soap:Client. A body that is not XML is answered as
    /// soap:Server.
    /// </summary>
    public class AudanetTaskServer
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "urn:audanet:b2b:TaskService";
        private static readonly XNamespace Saxif = "http://www.garvidor.com/SAXIF";

        private readonly HttpListener listener = new HttpListener();
        private readonly string tasksFolder;
        private readonly string loginId;
        private readonly string password;

        public AudanetTaskServer(string address, string tasksFolder, string loginId, string password)
        {
            this.listener.Prefixes.Add(address.TrimEnd('/') + "/");
            this.tasksFolder = tasksFolder;
            this.loginId = loginId;
            this.password = password;
        }

        /// <summary>
        /// Usage: AudanetServer address tasksFolder loginId password
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: AudanetServer <address> <tasks folder> <loginId> <password>");
                Environment.Exit(2);
            }

            var server = new AudanetTaskServer(args[0], args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine("Audanet stand-in listening at " + args[0] + "; press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }

                this.Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XElement body;
            try
            {
                XElement operation = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                var parameters = operation.Descendants().Where(e => e.Name.LocalName == "parameter")
                    .ToDictionary(e => ChildValue(e, "name"), e => ChildValue(e, "value"));

                if (ParameterValue(parameters, "loginId") != this.loginId || ParameterValue(parameters, "password") != this.password)
                {
                    throw new ArgumentException("Invalid loginId or password.");
                }

                XElement payload;
                switch (operation.Name.LocalName)
                {
                    case "getTask":
                        payload = XDocument.Load(this.TaskFile(ParameterValue(parameters, "taskId"))).Root;
                        break;
                    case "findTasks":
                        payload = new XElement(Saxif + "TaskHeaders", Directory.GetFiles(this.tasksFolder, "*.xml").OrderBy(f => f).Select(TaskHeader));
                        break;
                    default:
                        throw new ArgumentException("Unknown operation " + operation.Name.LocalName + ".");
                }

                body = new XElement(Service + (operation.Name.LocalName + "Response"),
                    new XElement(Service + "return", new XElement(Service + "payload", payload)));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                body = new XElement(Soap + "Fault",
                    new XElement("faultcode", ex is ArgumentException ? "soap:Client" : "soap:Server"),
                    new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }

            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", body));
            byte[] bytes = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string TaskFile(string taskId)
        {
            string file = Directory.GetFiles(this.tasksFolder, "*.xml").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == taskId);
            if (file == null)
            {
                throw new ArgumentException("Unknown task id " + taskId + ".");
            }

            return file;
        }

        private static XElement TaskHeader(string file)
        {
            XDocument task = XDocument.Load(file);
            return new XElement(Saxif + "TaskHeader",
                new XElement(Saxif + "TaskId", Path.GetFileNameWithoutExtension(file)),
                new XElement(Saxif + "PlateNumber", (string)task.Descendants(Saxif + "PlateNumber").FirstOrDefault()),
                new XElement(Saxif + "ManufacturerName", (string)task.Descendants(Saxif + "ManufacturerName").FirstOrDefault()),
                new XElement(Saxif + "ModelName", (string)task.Descendants(Saxif + "ModelName").FirstOrDefault()));
        }

        private static string ChildValue(XElement element, string localName)
        {
            return (string)element.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static string ParameterValue(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }
    }
}
