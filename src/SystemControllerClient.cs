/*
 * Runs as a single instance per machine, reports to the server through the handler object and then
 * starts three background threads: a receiver for the controller server, a one-shot network check,
 * and a local server for the Bora client. It launches the BoraTelescope program and then
 * supervises the receiver through two flags on the shared handler, `exit_system_controller` and
 * `exit_recieve_server`. It restarts the receiver when only the receiver has ended, and stops once
 * both flags are set.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Ionic.Zip;
using System.Threading.Channels;
using System.Diagnostics;


namespace System_Controller
{
	class SystemControllerClient
	{
		const int SW_HIDE = 0;
		const int SW_SHOW = 1;

		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		static extern IntPtr GetConsoleWindow();
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);


		static void Main(string[] args)
		{
			// The value 2 is the Win32 minimize show command, so the console window is minimized
			// rather than hidden.
			ShowWindow(GetConsoleWindow(), 2);

			AppDomain.CurrentDomain.ProcessExit += new EventHandler(ProcessExitHandler);
			Console.CancelKeyPress += new ConsoleCancelEventHandler(CancelKeyPressHandler);

			// `createdNew` is false when another process already holds this name, so a second copy
			// only logs a message and returns.
			Mutex mutex = new Mutex(true, "System_Controller_Clinet", out bool createdNew);
			if (createdNew)
			{
				hadler h = new hadler();
				h.REPORT_TO_SERVER();

				Thread server_reciever = new Thread(h.RECIEVE_FROM_SYSTEM_CONTROLLER_SERVER); // 서버(코디네이터)에게서수신받는 스레드
				server_reciever.Start();
				Console.WriteLine("서버 수신 대기 작업 시작!");
				Logger.Instance.Info("서버 수신 대기 작업 시작!");

				//네트워크 점검 스레드
				Thread network_thread = new Thread(NetworkCheckThread);
				network_thread.Start();

				Thread bora_local_server_reciever = new Thread(h.LOCALSERVER_FOR_BORA_CLIENT); // 보라 로컬 서버 수신 스레드
				bora_local_server_reciever.Start();
				Console.WriteLine("보라 로컬 서버 수신 대기 시작");
				Logger.Instance.Info("보라 로컬 서버 수신 대기 시작");

				// 보라 실행을 관리하기 위한 프로세스
				Process process = new Process();

				// The folder comes from `h.bora_ver_name`: with "2" the working directory is
				// C:\BoraTelescope\BoraTelescope_2.
				string bora_version = "BoraTelescope_" + h.bora_ver_name;
				process.StartInfo = new ProcessStartInfo
				{
					UseShellExecute = true,
					WorkingDirectory = @"C:\BoraTelescope\" + bora_version,
					FileName = "BoraTelescope.exe"
				};

				// A failed launch is logged but does not stop the controller, and the supervision
				// loop still runs.
				try
				{
					process.Start();
					Console.WriteLine("보라 클라이언트 실행 중입니다.");
					Logger.Instance.Info("보라 클라이언트 실행 중입니다.");
				}
				catch (Exception e1)
				{
					Logger.Instance.Error(e1);
					Console.WriteLine("보라 클라이언트 실행 실패");
					Logger.Instance.Info("보라 클라이언트 실행 실패");
					Console.WriteLine("보라 클라이언트 켜주세요....");
				}
				// Polls once a second. The exit request is checked first, and the loop then waits,
				// in 500 ms steps, until the receiver reports it has ended before leaving.
				while (true)
				{
					if (h.exit_system_controller)
					{
						Console.WriteLine("프로그램 종료 중....");
						Logger.Instance.Info("프로그램 종료 중....");
						while (true)
						{
							if (h.exit_recieve_server)
							{
								break;
							}
							Thread.Sleep(500);
						}
						break;
					}

					// 다시 시작 요청 보고 종료 시
					if (h.exit_recieve_server)
					{
						// The flag is cleared before the new thread starts, so the next pass does
						// not start a second receiver.
						h.exit_recieve_server = false;
						server_reciever = new Thread(h.RECIEVE_FROM_SYSTEM_CONTROLLER_SERVER);
						server_reciever.Start();

						Console.WriteLine("서버 수신 대기 작업 시작!");
						Logger.Instance.Info("서버 수신 대기 작업 시작!");
					}
					Thread.Sleep(1000);
				}
				Thread.Sleep(1000);
				Console.WriteLine("시스템 컨트롤러 프로그램을 종료합니다.");
				Logger.Instance.Info("시스템 컨트롤러 프로그램을 종료합니다.");
			}
			else
			{
				Console.WriteLine("프로그램이\u00A0이미\u00A0실행되고\u00A0있습니다.");
				Logger.Instance.Info("프로그램이\u00A0이미\u00A0실행되고\u00A0있습니다.");
			}
			// Keeps the mutex until Main ends, so that no garbage collection closes it while this copy runs.
			GC.KeepAlive(mutex);
		}

		//프로그램 종료 시 핸들러
		static void ProcessExitHandler(object sender, EventArgs e)
		{
			// Both handlers write the same timestamped end line, with millisecond precision, to
			// the console and the log.
			DateTime Now = DateTime.Now;
			string timeWithMilliseconds = Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			Console.WriteLine(timeWithMilliseconds + "`^[NORMAL]`^9999`^BoraEnd");
			Logger.Instance.Info(timeWithMilliseconds + "`^[NORMAL]`^9999`^BoraEnd");
		}
		static void CancelKeyPressHandler(object sender, ConsoleCancelEventArgs e)
		{
			DateTime Now = DateTime.Now;
			string timeWithMilliseconds = Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			Console.WriteLine(timeWithMilliseconds + "`^[NORMAL]`^9999`^BoraEnd");
			Logger.Instance.Info(timeWithMilliseconds + "`^[NORMAL]`^9999`^BoraEnd");
		}

		private static void NetworkCheckThread()
		{
			// Rechecks availability every 60 seconds, sleeping in 100 ms steps, and waits
			// indefinitely while no network is reported.
			bool is_network = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
			while (!is_network)
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();
				while (sw.ElapsedMilliseconds < 60 * 1000)
				{
					Thread.Sleep(100);
				}
				is_network = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
			}

			// 데이터 클라이언트 실행
			Console.WriteLine("데이터 업로드 시작!");
			Logger.Instance.Info("데이터 업로드 시작!");

			// This thread launches the data client at most once and then ends.
			ProcessStartInfo startInfo = new ProcessStartInfo
			{
				FileName = @"C:\XRTeleSpinCam\Data_Client\\Data_Client.exe",
				UseShellExecute = true
			};

			try
			{
				// 프로그램 실행
				Process.Start(startInfo);
				Console.WriteLine("데이터 업로드 성공!");
				Logger.Instance.Info("데이터 업로드 성공!");
			}
			catch (Exception e)
			{
				Console.WriteLine("프로그램 실행 중 오류가 발생했습니다: " + e.Message);
				Logger.Instance.Info("프로그램 실행 중 오류가 발생했습니다: " + e.Message);
			}
		}
	}
}
