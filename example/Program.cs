using System;
using transcmd;

// dotnet run --project example -- <this port> <remote port>, then lines "<type> <info>" on standard input
cmdmgr.CreateInstance(int.Parse(args[0]));
int remoteport = int.Parse(args[1]);
cmdmgr.Instance.m_serverevent.CmdEvent += (s, e) => Console.WriteLine("received: " + e.msg);
cmdmgr.Instance.StartCmdServer();
string line;
while ((line = Console.ReadLine()) != null)
{
    // At most two parts, so the info keeps its spaces.
    string[] words = line.Split(' ', 2);
    // Only exact names pass; Enum.Parse alone would also accept numbers.
    if (!Enum.IsDefined(typeof(transcmdtype), words[0]))
    {
        Console.WriteLine("no such type: " + words[0]);
        continue;
    }
    cmdmgr.Instance.SendCmdToRemote(remoteport, Enum.Parse<transcmdtype>(words[0]), words.Length > 1 ? words[1] : "");
}
cmdmgr.Instance.StopCmdServer();
