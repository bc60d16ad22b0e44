/*
 * Starts the receiver (5002) and kiosk-client (5003) threads after a check-in, in the same order
 * the program's entry does. The tests then talk to those threads over loopback with LineClient.
 * One test pushes a mode flag from the server side. The other streams repeated error lines from
 * the kiosk side and checks how the reports are thinned out. Both end by sending the kiosk's end
 * line, which must stop both threads within 20 seconds so the ports are free for the next test.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace System_Controller.Tests
{
    // hadler's receiver (5002) and kiosk-client (5003) threads as Main starts them, after the check-in.
    public class ServerPushAndErrorTests
    {
        static Thread[] StartLikeMain(hadler h)
        {
            // The check-in runs on the test thread first, so the info file and record mode are
            // settled before either listener starts.
            h.REPORT_TO_SERVER();
            var threads = new[] { new Thread(h.RECIEVE_FROM_SYSTEM_CONTROLLER_SERVER), new Thread(h.LOCALSERVER_FOR_BORA_CLIENT) };
            foreach (var thread in threads) thread.Start();
            return threads;
        }

        static void EndLikeKioskClient(LineClient kiosk, Thread[] threads)
        {
            // This one line on the kiosk connection has to stop both threads, not just the kiosk
            // one.
            kiosk.Send("접속 종료");
            foreach (var thread in threads) Assert.True(thread.Join(20000));
        }

        [Fact]
        public void Pushed_flag_reaches_the_kiosk_client_and_bora_info_and_other_lines_change_nothing()
        {
            using var work = new WorkFolder("0");
            using var kiosk_listener = new LinePeer(5004, line => "OK");
            var threads = StartLikeMain(new hadler());

            using (var other = new LineClient(5002))
            {
                other.Send("HELLO");
                // A line the receiver doesn't recognise gets no answer: the connection is closed,
                // so Read returns null.
                Assert.Null(other.Read());
            }
            Thread.Sleep(500); // the receiver listens again once it has closed that connection
            using (var push = new LineClient(5002))
            {
                push.Send("CHANGE_MODE_STATUS_FLAG,0101011");
                Assert.Equal("보라 프로그램에게 값 전달 완료", push.Read());
            }

            // Each digit of 0101011 becomes one named switch, in order, with 0 as False and 1 as
            // True: Live 0, AR 1, Clear 0, AutoPhoto 1, Adv 0, Guide 1, Heritage 1.
            Assert.Equal(new[] { "MODE_STATUS_FLAG,LiveFalse/ARTrue/ClearFalse/AutoPhotoTrue/AdvFalse/GuideTrue/HeritageTrue" }, kiosk_listener.Lines);
            Assert.Equal("mode_status_flag 0101011", work.Info[2]);
            Thread.Sleep(500); // and so for the program's own last connection to it
            EndLikeKioskClient(new LineClient(5003), threads);
        }

        [Fact]
        public void Repeated_error_is_reported_ten_times_then_summed_up_before_the_next_error()
        {
            using var work = new WorkFolder("1");
            using var server = new LinePeer(7070, CheckInTests.Server("Exist"));
            var threads = StartLikeMain(new hadler());
            // This re-filters on every call, because the server peer records lines from another
            // task.
            string[] Reports() => server.Lines.Where(line => line.StartsWith("REPORT_ERROR_ID,")).ToArray();

            using var kiosk = new LineClient(5003);
            for (int i = 1; i <= 12; i++)
            {
                kiosk.Send("2026-12-18 10:00:00.000`^[ERROR]`^2001`^Camera lost");
                // The first ten repeats are each reported, so the test waits for each one. The
                // eleventh and twelfth produce no report, so a sleep stands in for a wait.
                if (i <= 10) WorkFolder.WaitFor(() => Reports().Length == i);
                else Thread.Sleep(500);
            }
            kiosk.Send("2026-12-18 10:00:01.000`^[ERROR]`^2002`^Motor stuck");
            // A different error first flushes the summary of the suppressed repeats and then
            // reports itself: 10 + 1 + 1 = 12.
            WorkFolder.WaitFor(() => Reports().Length == 12);

            var expected = Enumerable.Repeat("REPORT_ERROR_ID,2001, 2026-12-18 10:00:00.000,Camera lost ", 10)
                .Append("REPORT_ERROR_ID,2001, 2026-12-18 10:00:00.000,Suppress : 12")
                .Append("REPORT_ERROR_ID,2002, 2026-12-18 10:00:01.000,Motor stuck ");
            Assert.Equal(expected, Reports());
            EndLikeKioskClient(kiosk, threads);
        }
    }
}
