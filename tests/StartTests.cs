/*
 * Starts the host program as a separate dotnet process over a new temp folder and reads its output
 * until the first scene-load line, then starts it again on the same folder. The first run must
 * finish GameManager init without an exception and load SingleGame; the second must load Home.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

// The start as the README gives it: the host program, run twice over one saved-data folder.
public class StartTests {
    static string RunHostUntilASceneLoads(string dataPath) {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) {
            RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dataPath,
        };
        // Both runs get the same folder here and as working directory, so the second run sees
        // whatever the first one saved.
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
        var output = new StringBuilder();
        using var host = Process.Start(start);
        // Error lines arrive on another thread, so every append to the shared builder, and the
        // final read, takes its lock.
        host.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        host.BeginErrorReadLine();
        var deadline = DateTime.Now.AddSeconds(30);
        string line;
        while (DateTime.Now < deadline && (line = host.StandardOutput.ReadLine()) != null) {
            lock (output) output.AppendLine(line);
            if (line.StartsWith("Load scene")) break;
        }
        // The host keeps running after a scene loads, so it and its child processes are killed
        // once reading stops.
        host.Kill(true);
        lock (output) return output.ToString();
    }

    [Fact]
    public void ANewUserIsTakenToTheTutorialAndALaterStartGoesHome() {
        var dataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);

        var first = RunHostUntilASceneLoads(dataPath);
        var init = first.IndexOf("Complete Init GameManager", StringComparison.Ordinal);
        Assert.True(init > 0, first);
        // Only output before the init marker is checked for exceptions. The init > 0 check above
        // also fails when the marker is missing (-1).
        Assert.DoesNotContain("Exception", first.Substring(0, init));
        Assert.Contains("Load scene SingleGame", first.Substring(init));

        var later = RunHostUntilASceneLoads(dataPath);
        Assert.Contains("Complete Init GameManager", later);
        Assert.Contains("Load scene Home", later);
    }
}
