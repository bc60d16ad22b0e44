/*
 * Runs the built program as its own dotnet process inside a work folder. Shell scripts named like
 * the client and uploader executables leave mark files when the program launches them. Through a
 * kiosk connection, the test checks that the program answers the flag request, refuses a second
 * instance, logs a normal line, and exits with code 0 on the end line. ProgramDir comes from
 * assembly metadata, and Single throws if that key is absent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace System_Controller.Tests
{
    public class StartTests
    {
        static readonly string ProgramDir = typeof(StartTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ProgramDir").Value;

        static Process StartProgram(string folder)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            start.ArgumentList.Add("exec");
            start.ArgumentList.Add(Path.Combine(ProgramDir, "SystemControllerClient.dll"));
            return Process.Start(start);
        }

        // An executable under a Windows name of the code that leaves a mark when it runs.
        static string MarkingProgram(string folder, string name)
        {
            string mark = Path.Combine(folder, Path.GetFileName(name) + ".ran");
            // A name with backslashes is one file name here, but its slash still makes a
            // subfolder, which is why that folder is created first.
            File.WriteAllText(Path.Combine(folder, name), "#!/bin/sh\ntouch '" + mark + "'\n");
            File.SetUnixFileMode(Path.Combine(folder, name), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return mark;
        }

        [Fact]
        public void Start_launches_the_client_and_uploader_serves_the_client_and_ends_when_it_says_so()
        {
            using var work = new WorkFolder("0");
            Directory.CreateDirectory(Path.Combine(work.Path, @"C:\BoraTelescope\BoraTelescope_Demo"));
            string client_ran = MarkingProgram(work.Path, @"C:\BoraTelescope\BoraTelescope_Demo/BoraTelescope.exe");
            // The doubled backslash is part of the name the program is expected to launch.
            string uploader_ran = MarkingProgram(work.Path, @"C:\XRTeleSpinCam\Data_Client\\Data_Client.exe");
            string normal = "2026-12-18 10:00:00.000`^[NORMAL]`^1001`^Camera ready " + Guid.NewGuid();

            using var first = StartProgram(work.Path);
            // Output is read in the background so the program never blocks on a full pipe while
            // the test talks to it.
            var output = first.StandardOutput.ReadToEndAsync();
            using (var kiosk = new LineClient(5003))
            {
                kiosk.Send("GIVE_ME_MODE_STATUS_FLAG_AND_ClIENT_VER_ID");
                Assert.Equal("100,LiveTrue/ARFalse/ClearTrue/AutoPhotoFalse/AdvTrue/GuideFalse/HeritageTrue", kiosk.Read());

                using var second = StartProgram(work.Path);
                // The second instance prints its refusal, with non-breaking spaces, and ReadToEnd
                // returns only once it closes its output.
                Assert.Contains("프로그램이\u00A0이미\u00A0실행되고\u00A0있습니다.", second.StandardOutput.ReadToEnd());

                kiosk.Send(normal);
                kiosk.Send("접속 종료");
            }

            Assert.True(first.WaitForExit(30000));
            Assert.Equal(0, first.ExitCode);
            Assert.Contains("시스템 컨트롤러 프로그램을 종료합니다.", output.Result);
            // The marks are left by separately launched scripts, so they can appear after the
            // program has exited.
            WorkFolder.WaitFor(() => File.Exists(client_ran) && File.Exists(uploader_ran));
            // The log sits under ProgramDir because Logger uses AppContext.BaseDirectory, not the
            // working folder. The Guid keeps this run's line distinct within the shared daily
            // file.
            Assert.Contains(normal, File.ReadAllText(Path.Combine(ProgramDir, "Log", DateTime.Now.ToString("yyyy-MM-dd") + ".log")));
        }
    }
}
