/*
 * Runs an HttpListener on a background thread and answers each request with the UTF-8 JSON text
 * that the subclass's Answer returns. Start must come first: it registers the prefix, starts
 * listening and hands the listener to Serve. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace BIMTech_Common_CS
{
    // A small local HTTP server on a loopback address; Dispose() stops it and frees its port.
    public abstract class HTTPServer : IDisposable
    {
        private HttpListener listener;

        protected void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // The listener is the thread's state, so Serve keeps its own reference after Dispose
            // sets the field to null.
            new Thread(Serve) { IsBackground = true }.Start(listener);
        }

        // The JSON text that answers a request.
        protected abstract string Answer(HttpListenerRequest request);

        private void Serve(object state)
        {
            var server = (HttpListener)state;
            while (server.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes a blocked GetContext throw, and that ends the loop.
                try { context = server.GetContext(); }
                catch (Exception) { return; }
                byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener?.Close();
            listener = null;
        }
    }
}
