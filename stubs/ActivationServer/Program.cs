// Stand-in for the activation (licence) server. It holds no product and no key, so it answers
// every /activate request with 260 (product not found) and never issues an activation code.
// Run: mono ActivationServer.exe PORT   (listens on http://127.0.0.1:PORT/ only)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("activation server stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        // Listens on the loopback port and answers on a background thread.
        public static HttpListener Start(string port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            bool activate = context.Request.Url.AbsolutePath == "/activate";
            context.Response.StatusCode = activate ? 200 : 404;
            byte[] body = Encoding.ASCII.GetBytes(activate ? "260\r\n" : "not found\r\n");
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
