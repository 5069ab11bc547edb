/*
 * Binds a UDP socket on the loopback address at the chosen port, listens on a BackgroundWorker,
 * and sends datagrams to other loopback ports from that same socket. Each non-empty datagram
 * received is decoded as UTF-8 and raised through cmdmgr.Instance's event center on the worker
 * thread. stop closes and drops the socket, and a later start calls Init to bind a new socket and
 * worker.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace transcmd
{
    class cmdserver
    {
        private static readonly object m_singltonHelper = new object();
        private static cmdserver instance;
        private cmdserver(int port)
        {
            m_port = port;
            Init();
        }
        public static cmdserver Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (m_singltonHelper)
                    {
                        if (instance == null)
                        {
                            instance = new cmdserver(12345);
                        }
                    }
                }
                return instance;
            }
        }
        public static void CreateInstance(int port)
        {
            instance = new cmdserver(port);
        }
        private int m_port { get; set; }
        private IPEndPoint m_serveripport { get; set; }
        private UdpClient m_cmdserver { get; set; }
        private BackgroundWorker m_serverwoker { get; set; }

        public void start()
        {
            // After stop the socket is null, so a fresh socket and worker are built before
            // running.
            if (m_cmdserver == null) Init();
            try
            {
                // RunWorkerAsync throws if the worker is already busy, and the exception is
                // swallowed, so a second start does nothing.
                m_serverwoker.RunWorkerAsync();
            }
            catch (Exception) { }
        }
        public void stop()
        {
            try
            {
                // Closing the socket makes a Receive blocked in the worker throw instead of
                // waiting for another datagram.
                m_cmdserver.Close();
                m_cmdserver = null;
                m_serverwoker.CancelAsync();
            }
            catch (Exception) { }
        }
        private void Init()
        {
            try
            {
                m_serveripport = new IPEndPoint(IPAddress.Loopback, m_port);
                // Binding fails if another socket already holds the port, and that exception is
                // rethrown to the constructor's or start's caller.
                m_cmdserver = new UdpClient(m_serveripport);
                m_serverwoker = new BackgroundWorker();
                m_serverwoker.WorkerSupportsCancellation = true;
                m_serverwoker.DoWork += new DoWorkEventHandler(m_serverwoker_DoWork);
            }
            catch (Exception) { throw; }
        }
        private void m_serverwoker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                IPEndPoint remoteip = m_serveripport;
                while (!m_serverwoker.CancellationPending)
                {
                    try
                    {
                        // Receive blocks until a datagram arrives and overwrites remoteip with the
                        // sender's endpoint, which is not used afterwards.
                        byte[] receivebuff = m_cmdserver.Receive(ref remoteip);
                        if (receivebuff.Length == 0) continue;
                        string strrecvbuff = Encoding.UTF8.GetString(receivebuff);

                        CmdEventArgs eventArgs = new CmdEventArgs();
                        eventArgs.msg = strrecvbuff;
                        cmdmgr.Instance.m_serverevent.OnCmdEvent(eventArgs);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }
        public void cmdsend(int remoteport, string strsendbuff)
        {
            try
            {
                byte[] sendbuff = Encoding.UTF8.GetBytes(strsendbuff);
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Loopback, remoteport);
                m_cmdserver.Send(sendbuff, sendbuff.Length, endpoint);
            }
            catch (Exception) { }

        }
    }
}
