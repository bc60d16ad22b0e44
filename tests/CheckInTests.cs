/*
 * Drives hadler.REPORT_TO_SERVER against a scripted line server on 7070 and a local HTTP peer that
 * stands in for the web. Each test then checks the lines the server received, the rewritten
 * bora_info.txt and local_log_record_mode. Server turns each request prefix into a canned answer.
 * Update builds a zip package, recommends version 101 pointing at it, and runs one check-in. The
 * tests vary that package to reach success, a too-small download, a failed extraction and an entry
 * that escapes the folder. Every test starts from WorkFolder's fresh info file, with version 100
 * and flag 1010101.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace System_Controller.Tests
{
    // hadler.REPORT_TO_SERVER as Main calls it, against the tests' own server (7070) and web (http_proxy).
    public class CheckInTests
    {
        /// <summary>
        /// The install folder the update replaces. Backslash is not a separator here, so this
        /// resolves to one oddly named entry inside the current work folder.
        /// </summary>
        const string Folder = @"C:\BoraTelescope\BoraTelescope_Demo";

        // The system controller server's answers, by the lines the program sends.
        internal static Func<string, string> Server(string pc_answer, string version_answer = "최신 클라이언트 버전", string flag_answer = "최신 모드 상태 플래그 값") => line =>
            line == "클라이언트 종료" ? null
            : line.StartsWith("CHECK_PC_SYSTEM_ID,") ? pc_answer
            : line.StartsWith("CHECK_RECOMMAND_CLIENT_VER,") ? version_answer
            : line.StartsWith("CHECK_RECOMMAND_MODE_STATUS_FLAG,") ? flag_answer
            : "OK";

        [Fact]
        public void Unregistered_pc_sends_nothing_more_and_ends_in_local_log_mode()
        {
            using var work = new WorkFolder("1");
            using var server = new LinePeer(7070, Server("Not exist"));
            var h = new hadler();
            h.REPORT_TO_SERVER();

            // The program closes its connection after the ID query, so counting one close is what
            // shows it has finished talking.
            WorkFolder.WaitFor(() => server.Closed == 1);
            // An unregistered PC sends only the ID query, with the PC ID read from the info file.
            Assert.Equal(new[] { "CHECK_PC_SYSTEM_ID,PC0001" }, server.Lines);
            Assert.Equal("mode_status_flag 1010101", work.Info[2]);
            Assert.True(h.local_log_record_mode);
        }

        [Fact]
        public void Registered_pc_reports_its_public_address_and_takes_the_recommended_flag()
        {
            using var work = new WorkFolder("1");
            using var web = new HttpPeer();
            using var server = new LinePeer(7070, Server("Exist", flag_answer: "0101010"));
            var h = new hadler();
            h.REPORT_TO_SERVER();

            Assert.Contains("REPORT_PC_IPV4_ADDRESS,127.0.0.1", server.Lines);
            Assert.Equal("mode_status_flag 0101010", work.Info[2]);
            Assert.False(h.local_log_record_mode);
        }

        // Runs the check-in with version 101 recommended and the package made of these entries, each
        // the given number of bytes; returns the server's lines.
        static string[] Update(WorkFolder work, params (string name, int size)[] entries)
        {
            string package = Path.Combine(work.Path, "package.zip");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                foreach (var (name, size) in entries)
                {
                    // NoCompression keeps the package about as large as its entries, so the sizes
                    // passed in decide which side of the size floor the download falls.
                    using var entry = zip.CreateEntry(name, CompressionLevel.NoCompression).Open();
                    entry.Write(new byte[size]);
                }
            }
            using var web = new HttpPeer { PackagePath = package };
            // The version answer is version, download URL and folder name, comma-separated. The
            // request goes through http_proxy, and HttpPeer serves the package for any request
            // other than the address page.
            using var server = new LinePeer(7070, Server("Exist", "101,http://127.0.0.1:" + HttpPeer.Port + "/BoraTelescope_Demo.zip,BoraTelescope_Demo"));
            new hadler().REPORT_TO_SERVER();
            return server.Lines.ToArray();
        }

        /// <summary>
        /// One byte over 52428800 (50 × 1024 × 1024). A package holding this filler passes the size
        /// floor, while one holding only 10-byte entries does not.
        /// </summary>
        const int OverSizeFloor = 52428800 + 1;

        [Fact]
        public void Newer_version_replaces_the_old_folder_and_is_confirmed()
        {
            using var work = new WorkFolder("1");
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Folder + "/old.txt", "old");

            // The filler sits under the data subfolder, only to push the package past the floor.
            var lines = Update(work, ("BoraTelescope.exe", 10), ("BoraTelescope_Data/filler.bin", OverSizeFloor));

            Assert.True(File.Exists(Folder + "/BoraTelescope.exe"));
            // The old contents are removed, not merged with the new ones.
            Assert.False(File.Exists(Folder + "/old.txt"));
            Assert.Equal("client_ver_id 101 Demo", work.Info[1]);
            Assert.Contains("CONFIRM_INSTAL_RECOMMAND_CLIENT_VER,업데이트 성공", lines);
        }

        [Fact]
        public void Package_under_the_size_floor_is_a_failed_download_and_not_extracted()
        {
            using var work = new WorkFolder("1");

            var lines = Update(work, ("BoraTelescope.exe", 10));

            Assert.False(Directory.Exists(Folder));
            // A failed download leaves both the version line and the folder untouched.
            Assert.Equal("client_ver_id 100 Demo", work.Info[1]);
            Assert.Contains(lines, line => line.StartsWith("CONFIRM_INSTAL_RECOMMAND_CLIENT_VER,파일 정상적으로 다운로드 실패 / 사이즈 : "));
        }

        [Fact]
        public void Package_that_fails_to_extract_is_reported_as_such()
        {
            using var work = new WorkFolder("1");

            // A 10-byte file entry is followed by an entry that needs a folder of the same name,
            // so extraction fails after a download that passed the size check.
            var lines = Update(work, ("BoraTelescope_Data", 10), ("BoraTelescope_Data/filler.bin", OverSizeFloor));

            Assert.Equal("client_ver_id 100 Demo", work.Info[1]);
            Assert.Contains("CONFIRM_INSTAL_RECOMMAND_CLIENT_VER,파일 압축 풀기 실패", lines);
        }

        [Fact]
        public void Package_with_an_entry_outside_the_folder_is_refused()
        {
            using var work = new WorkFolder("1");

            // The install folder is a single entry in the work folder, so one level up from it is
            // the work folder itself.
            Update(work, ("BoraTelescope.exe", 10), ("../outside.txt", OverSizeFloor));

            Assert.False(File.Exists(Path.Combine(work.Path, "outside.txt")));
            // Even the valid entry is not extracted, so the refusal happens before anything is
            // written.
            Assert.False(File.Exists(Folder + "/BoraTelescope.exe"));
            Assert.Equal("client_ver_id 100 Demo", work.Info[1]);
        }
    }
}
