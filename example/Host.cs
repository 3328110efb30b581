// Stands in for SharePoint's web server, which can't be had here: serves the example folder's pages
// through ASP.NET in-process, and no more.
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace GalvoRix.Example
{
    /// <summary>
    /// Lives in the site's own AppDomain and hands each request from the listener to ASP.NET.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        /// <param name="args">the port to listen on; 8080 when none is given</param>
        public static void Main(string[] args)
        {
            string _Site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
            Host _Host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", _Site);
            _Host.Listen("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/");
        }

        public void Listen(string prefix)
        {
            HttpListener _Listener = new HttpListener();
            _Listener.Prefixes.Add(prefix);
            _Listener.Start();
            Console.WriteLine("Open " + prefix + "Default.aspx");
            while (true)
                HttpRuntime.ProcessRequest(new ListenerWorkerRequest(_Listener.GetContext()));
        }
    }


    /// <summary>
    /// A request from the listener, as ASP.NET asks for it, and its response.
    /// </summary>
    internal class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext m_Context;
        private readonly TextWriter m_Output;

        public ListenerWorkerRequest(HttpListenerContext context) : this(context, new StreamWriter(context.Response.OutputStream))
        {
        }

        private ListenerWorkerRequest(HttpListenerContext context, TextWriter output) : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), output)
        {
            m_Context = context;
            m_Output = output;
        }

        public override string GetHttpVerbName()
        {
            return m_Context.Request.HttpMethod;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return m_Context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override byte[] GetPreloadedEntityBody()
        {
            MemoryStream _Body = new MemoryStream();
            m_Context.Request.InputStream.CopyTo(_Body);
            return _Body.ToArray();
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return true;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            m_Context.Response.StatusCode = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType)
                m_Context.Response.ContentType = value;
        }

        public override void EndOfRequest()
        {
            m_Output.Flush();
            m_Context.Response.Close();
        }
    }
}
