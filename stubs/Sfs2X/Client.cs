// Stand-in for the game server's client library (SmartFox 2X): connects to the stand-in server over
// TCP (one JSON object a line), sends login, logout and extension requests, and queues what comes
// back; ProcessEvents hands the queued events to the listeners on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public string Type { get; }
        public Dictionary<string, object> Params { get; }
        public BaseEvent(string type, Dictionary<string, object> args) { Type = type; Params = args; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public SFSEvent(string type, Dictionary<string, object> args) : base(type, args) { }
    }
}

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        ISFSObject Message { get; }
    }

    public class LoginRequest : IRequest
    {
        public ISFSObject Message { get; } = new SFSObject();
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            Message.PutUtfString("a", "login");
            Message.PutUtfString("user", userName);
            Message.PutUtfString("pass", password);
            Message.PutUtfString("zone", zoneName);
            Message.PutSFSObject("p", parameters ?? new SFSObject());
        }
    }

    public class LogoutRequest : IRequest
    {
        public ISFSObject Message { get; } = new SFSObject();
        public LogoutRequest() { Message.PutUtfString("a", "logout"); }
    }

    public class ExtensionRequest : IRequest
    {
        public ISFSObject Message { get; } = new SFSObject();
        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            Message.PutUtfString("a", "ext");
            Message.PutUtfString("c", extCmd);
            Message.PutSFSObject("p", parameters ?? new SFSObject());
        }
    }
}

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly ConcurrentQueue<BaseEvent> queue = new ConcurrentQueue<BaseEvent>();
        TcpClient tcp;
        StreamWriter writer;

        public bool IsConnected => tcp != null && tcp.Connected;

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            listeners.TryGetValue(eventType, out EventListenerDelegate d);
            listeners[eventType] = d + listener;
        }

        public void RemoveAllEventListeners() => listeners.Clear();

        public void Connect(string host, int port)
        {
            try
            {
                tcp = new TcpClient();
                tcp.Connect(host, port);
                NetworkStream stream = tcp.GetStream();
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                new Thread(() => Read(reader)) { IsBackground = true }.Start();
                Enqueue(SFSEvent.CONNECTION, "success", true);
            }
            catch (Exception e)
            {
                tcp = null;
                Enqueue(SFSEvent.CONNECTION, "success", false, "errorMessage", e.Message);
            }
        }

        public void Disconnect()
        {
            // Closing the socket ends the reader thread, which then queues CONNECTION_LOST with
            // reason "closed". SmartFox reports a disconnect the client asked for with reason
            // "manual".
            tcp?.Close();
            tcp = null;
        }

        public void Send(IRequest request)
        {
            if (writer == null || !IsConnected) return;
            lock (writer) writer.WriteLine(request.Message.ToJson());
        }

        /// <summary>Hands queued events to their listeners, on the calling thread.</summary>
        public void ProcessEvents()
        {
            while (queue.TryDequeue(out BaseEvent e))
                if (listeners.TryGetValue(e.Type, out EventListenerDelegate d)) d(e);
        }

        void Read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    ISFSObject m = SFSObject.NewFromJsonData(line);
                    switch (m.GetUtfString("a"))
                    {
                        case "login":
                            // The LOGIN event here carries only "data". SmartFox's LOGIN event
                            // also carries the logged-in "user".
                            if (m.GetBool("ok")) Enqueue(SFSEvent.LOGIN, "data", m.GetSFSObject("p"));
                            else Enqueue(SFSEvent.LOGIN_ERROR, "errorMessage", m.GetUtfString("e"));
                            break;
                        case "logout": Enqueue(SFSEvent.LOGOUT); break;
                        case "ext": Enqueue(SFSEvent.EXTENSION_RESPONSE, "cmd", m.GetUtfString("c"), "params", m.GetSFSObject("p")); break;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", "closed");
        }

        void Enqueue(string type, params object[] pairs)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2) args[(string)pairs[i]] = pairs[i + 1];
            queue.Enqueue(new SFSEvent(type, args));
        }
    }
}
