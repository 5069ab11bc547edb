/*
 * Front end for loopback UDP commands: it creates the cmdserver singleton on its port, wraps
 * outgoing commands as JSON with an integer "type" and string "data", and holds the event center
 * that cmdserver raises for each received datagram. Call CreateInstance before Instance to use a
 * port other than 12345, then StartCmdServer to begin receiving.
 */
using Newtonsoft.Json.Linq;
using System;

namespace transcmd
{
    // 这里增加不同的命令类型 
    public enum transcmdtype
    {
        /// <summary>
        /// Sent as integers in declaration order from 0, so reordering members changes what
        /// receivers see.
        /// </summary>
        changelang,
        location,
        forceclose,
        sizechange,
        topmost,
    }
    public class cmdmgr
    {
        private static readonly object m_singltonHelper = new object();
        private static cmdmgr instance;
        private cmdmgr(int port)
        {
            cmdserver.CreateInstance(port);
        }
        public static cmdmgr Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (m_singltonHelper)
                    {
                        if (instance == null)
                        {
                            instance = new cmdmgr(12345);
                        }
                    }
                }
                return instance;
            }
        }
        public static void CreateInstance(int port)
        {
            instance = new cmdmgr(port);
        }

        public CmdEventCenter m_serverevent = new CmdEventCenter();

        public void StartCmdServer()
        {
            cmdserver.Instance.start();
        }
        public void StopCmdServer()
        {
            cmdserver.Instance.stop();
        }
        public void SendCmdToRemote(int port, transcmdtype type, string info)
        {
            try
            {
                JObject json = new JObject();
                json["type"] = (int)type;
                json["data"] = info;
                // Any failure while building or sending is swallowed, so the caller gets no error.
                cmdserver.Instance.cmdsend(port, json.ToString());
            }
            catch (Exception) { }
        }
    }
}
