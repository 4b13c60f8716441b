using System;
using System.Collections.Generic;
using JalviLia;
using miviZo;
using Newtonsoft.Json;

// Reads one SessionData document from standard input and reports it; the drive lines are
// made on an sxBackgroundWorker, one request per network drive.
SessionData session = JsonConvert.DeserializeObject<SessionData>(Console.In.ReadToEnd());

var worker = new sxBackgroundWorker();
worker.Start();
Func<NetworkDrive, string> describe = d => $"Drive {d.path}: {d.freeSpace} of {d.capacity} bytes free";
var requests = new List<sxExecutionRequest>();
foreach (NetworkDrive drive in session.NetworkDrives ?? new List<NetworkDrive>())
    requests.Add(worker.Add(describe, drive));

Console.WriteLine($"User: {session.userData.UserPrincipalName}");
Console.WriteLine($"Log: {session.logLevel} {session.logMsg}");
Console.WriteLine($"Active window: {session.activeWindowsData.windowTitle}");
foreach (sxExecutionRequest r in requests)
{
    r.AsyncWaitHandle.WaitOne();
    Console.WriteLine(r.ReturnValue);
}
worker.Dispose();
