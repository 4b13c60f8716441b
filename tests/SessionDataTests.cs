/*
 * Checks that SessionData serializes with Newtonsoft.Json under its declared names and order and
 * reads back equal. It also checks that absent members deserialize to defaults.
 */
using System.Collections.Generic;
using JalviLia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class SessionDataTests
{
    [Fact]
    public void FullSessionDataRoundTripsUnderDeclaredKeys()
    {
        // Sizes past the 32-bit range, such as 4294967296 (2^32), must keep their full value
        // through the round trip.
        var data = new SessionData
        {
            activeWindowsData = new ActiveWindowData { windowTitle = Definitions.NoActiveWindowStr },
            clientMetricsData = new ClientMetricsData { latency = 42 },
            fsLogixDisksData = new FsLogixDisksData { fsLogixProfileDiskSize = 5000000000L, fsLogixOfficeDiskSize = 3000000000L },
            userData = new UserData { UserPrincipalName = "user@example.org" },
            NetworkDrives = new List<NetworkDrive>
            {
                new NetworkDrive { path = @"\\srv\home", freeSpace = 2500000000L, capacity = 9000000000L },
                new NetworkDrive { path = @"\\srv\data", freeSpace = 1, capacity = 4294967296L },
            },
            logLevel = LogLevel.Warning,
            logMsg = "disk almost full",
        };

        string json = JsonConvert.SerializeObject(data);
        var keys = new List<string>();
        foreach (var p in JObject.Parse(json).Properties())
            keys.Add(p.Name);
        // The expected list is ordered, so both the key names and their sequence in the JSON are
        // checked.
        Assert.Equal(new[] { "activeWindowsData", "clientMetricsData", "fsLogixDisksData", "userData", "NetworkDrives", "logLevel", "logMsg" }, keys);

        var back = JsonConvert.DeserializeObject<SessionData>(json);
        Assert.Equal(5000000000L, back.fsLogixDisksData.fsLogixProfileDiskSize);
        // Assert.Equal compares the lists element by element, so each drive read back must equal
        // its original.
        Assert.Equal(data.NetworkDrives, back.NetworkDrives);
        Assert.Equal(json, JsonConvert.SerializeObject(back));
    }

    [Fact]
    public void MissingNestedObjectsReadAsDefaultsAndNullDrives()
    {
        // Only logMsg is present, so the struct members stay at their defaults and the list stays
        // null; Program falls back to an empty list for this case.
        var back = JsonConvert.DeserializeObject<SessionData>("{\"logMsg\":\"hi\"}");
        Assert.Equal(default(ActiveWindowData), back.activeWindowsData);
        Assert.Equal(default(FsLogixDisksData), back.fsLogixDisksData);
        Assert.Equal(default(UserData), back.userData);
        Assert.Null(back.NetworkDrives);
        Assert.Equal("hi", back.logMsg);
    }
}
