using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

using System.Net.NetworkInformation;
using System.Security.Cryptography;

using System.Runtime.InteropServices;

namespace System_Controller
{
    class hadler
    {
        public bool server_send_mode_status_flag_change_flag = false;
        public bool exit_system_controller = false;
        public bool exit_recieve_server = false;
        public bool local_log_record_mode = false;   // 0(false) - 기록 X, 1(true) - 기록 o

        // 04-30 추가
        public bool IsdownloadCompleted = false;
        private string new_mode_status_flag = null;


        //04-19 추가
        private string error_id_from_bora = null;
        private string error_occur_time_from_bora = null;
        private string error_comment_from_bora = null;
        private string before_error_comment_from_bora = null;
        private string before_error_id_from_bora = null;
        private string before_error_occur_time_from_bora = null;

        // 에러 억제 관련 변수들(5/8)
        private int count_error_log_repeat = 0;
        private bool report_error_log_to_server = false;
        private bool start_suppress_error = false;
        private int MaxSuppressNumber = 100;
        private int RepeatedSuppressNumber = 0;

        // 로그 변수(5/8)
        private string log_id_from_bora = null;

        // Output Message
        private string strMsg_error = null;
        // 에러 보고 스레드가 하나씩 차례로 strMsg_error 와 에러 억제 변수들을 쓰도록 잠금
        private readonly object error_lock = new object();
        private string my_pc_system_id = null;
        private string my_client_ver_id = null;
        private string my_mode_status_flag = null;

        private string[] my_bora_info = null;

        // 딜레이 변수 선언(5/20)
        int delay = 0;
        int max_delay = 1024;
        
        //질문 : 전역변수 선언 - C#에서는 이렇게 하는건가...전역변수...
        public string bora_ver_name = null;

        // 접속할 서버 아이피 및 포트 선언
        private string server_ipv4_address = Environment.GetEnvironmentVariable("SYSTEM_CONTROLLER_SERVER_IP") ?? "203.0.113.10";
        private int server_port_number = 7070;

        // 기다림 용도 변수 선언
        int extract_print_count = 3;
        int count2 = 0;

        //서버와 통신 함수 선언
        public void REPORT_TO_SERVER()
        {
            //REPORT_TO_SERVER - 시스템 컨트롤러 시직 시 소프트웨어 최신 버전 확인,  PC IP 등록 작업을 위해 서버 연결
            // 로컬 변수 선언
            TcpClient client = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            string msg_toServer = null;
            string msg_fromServer = null;

            // Success Flag
            bool success = true;

            // 02_03 추가
            string _Cmsg = null;

            //====================== 보라 정보 파일 읽기 Start ===============================
            // 보라 정보 텍스트 파일 읽기
            string f_path_bora_info = "C:\\XRTeleSpinCam\\bora_info.txt";
            string[] readText = File.ReadAllLines(f_path_bora_info);
            my_bora_info = new string[readText.Length];

            for (int i = 0; i < readText.Length; i++)
            {
                string[] splitText = readText[i].Split(' ');
                // 전역변수 global로 바꾸기
                my_bora_info[i] = splitText[1];

                if (i == 1) bora_ver_name = splitText[2];
                if (i == 3)
                {
                    break;
                }
            }

            my_pc_system_id = my_bora_info[0];
            my_client_ver_id = my_bora_info[1];
            my_mode_status_flag = my_bora_info[2];

            Console.WriteLine("현재 버전 : " + my_client_ver_id + " " + bora_ver_name);
            Logger.Instance.Info("현재 버전 : " + my_client_ver_id + " " + bora_ver_name);

            Console.WriteLine("보라 정보 파일 읽기 완료");
            Logger.Instance.Info("보라 정보 파일 읽기 완료");
            //====================== 보라 정보 파일 읽기 End =================================

            if (my_bora_info[3] == "0")
            {
                success = false;

                Console.WriteLine("접속 설정 값 : 0");
                Logger.Instance.Info("접속 설정 값 : 0");

            }
            else
            {
                //====================== 서버 연결 Start =========================================
                Console.WriteLine("시스템 컨트롤러 서버로 접속 시도");
                Logger.Instance.Info("시스템 컨트롤러 서버로 접속 시도");

                // 클라이언트 생성
                client = new TcpClient();

                // 서버 아이피 설정
                if (my_bora_info[3] == "2") server_ipv4_address = Environment.GetEnvironmentVariable("SYSTEM_CONTROLLER_REMOTE_SERVER_IP") ?? "203.0.113.20"; // 원격 서버 아이피

                try
                {
                    // 접속할 서버 설정
                    client.Connect(server_ipv4_address, server_port_number);  // 원본

                    // 정보 전송용 stream 생성
                    NetworkStream stream = client.GetStream();

                    // encoding type 지정
                    Encoding enc = Encoding.GetEncoding("utf-8");

                    // message 송수신용 StreamReader, StreamWriter 생성
                    sr = new StreamReader(stream, enc);
                    sw = new StreamWriter(stream, enc);
                    sw.AutoFlush = true;

                    Console.WriteLine("서버 연결 완료");
                    Logger.Instance.Info("서버 연결 완료");
                    //====================== 서버 연결 End ==========================================

                    //================ PC 시스템 유효성 체크 Start ====================
                    //서버에 pc key 전송하여 검증 받기
                    msg_toServer = "CHECK_PC_SYSTEM_ID," + my_pc_system_id;

                    //메시지 송/수신
                    try
                    {
                        sw.WriteLine(msg_toServer);
                        msg_fromServer = sr.ReadLine();

                        Console.WriteLine("From Server : " + msg_fromServer);
                        Logger.Instance.Info("From Server : " + msg_fromServer);

                        // Not exist의 경우 - 비정상적인 pc_system_id 값 존재 또는 고객님이 등록해주지 않은경우 - 연결 종료
                        if (msg_fromServer == "Not exist")
                        {
                            Console.WriteLine("존재 하지 않는 pc_system_id 입니다. - 서버 연결 불가능");
                            Logger.Instance.Info("존재 하지 않는 pc_system_id 입니다. - 서버 연결 불가능");

                            success = false;

                            // 서버 접속 닫기
                            client.Close();
                        }
                        else
                        {
                            Console.WriteLine("PC 등록여부 확인 완료");
                            Logger.Instance.Info("PC 등록여부 확인 완료");
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                        Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                        // 연결 불가능
                        success = false;

                        // 서버 접속 닫기
                        client.Close();

                    }
                    //================ PC 시스템 유효성 체크 End =====================
                }

                //예외 처리 - 연결 실패
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("해당 서버 주소로 접속할 수 없습니다."+ server_ipv4_address + " : " + server_port_number.ToString());
                    Logger.Instance.Info("해당 서버 주소로 접속할 수 없습니다." + server_ipv4_address + " : " + server_port_number.ToString());

                    // 연결 불가능
                    success = false;
                    client.Close();
                }
            }


            //========== (서버 연결 이후의 통신) PC IP 등록 및 소프트웨어 최신 버전 유무 확인 하기 Start ===========
            if (success)
            {
                //============================== IPv4 주소 가져오기 Start ==================================
                string _ipv4_address = null;
                bool IsGetIPv4Success = false;

                Console.WriteLine("로컬 IPv4 주소 가져오기 시작");
                Logger.Instance.Info("로컬 IPv4 주소 가져오기 시작");

                try
                {
                    string url = "http://checkip.dyndns.org/";
                    WebClient wc = new WebClient();
                    UTF8Encoding utf8 = new UTF8Encoding();
                    string request = utf8.GetString(wc.DownloadData(url));
                    request = request.Substring(request.IndexOf("Current IP Address:"));
                    request = request.Substring(0, request.IndexOf("</body>"));
                    request = request.Split(':')[1].Trim();

                    _ipv4_address = request;
                    IsGetIPv4Success = true;

                }

                catch(Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("외부 IPv4 주소 얻기 실패");
                    Logger.Instance.Info("외부 IPv4 주소 얻기 실패");
                    IsGetIPv4Success = false;
                }
                //============================== IPv4 주소 가져오기 End ==================================
                if(IsGetIPv4Success)
                {
                    //============================== IPv4 서버 주소 보고 Start =================================
                    msg_toServer = "REPORT_PC_IPV4_ADDRESS," + _ipv4_address;

                    // 메시지 송/수신
                    try
                    {
                        sw.WriteLine(msg_toServer);
                        msg_fromServer = sr.ReadLine();

                        // 받은 것 출력
                        Console.WriteLine(msg_fromServer);
                        Logger.Instance.Info(msg_fromServer);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버로 전송 실패");
                        Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                        // 연결 불가능
                        success = false;

                        // 서버 접속 닫기 - 할 필요 없음
                        client.Close();
                    }
                    //============================== IPv4 서버 주소 보고 End ===================================
                }


                //======== 소프트웨어 최신 버전 체크 및 소프트웨어 다운로드, 설치, 확인 Start ==========
                msg_toServer = "CHECK_RECOMMAND_CLIENT_VER," + my_client_ver_id;

                //메시지 송/수신
                try
                {
                    sw.WriteLine(msg_toServer);
                    msg_fromServer = sr.ReadLine();

                    Console.WriteLine(msg_fromServer);

                    if (msg_fromServer.Contains("?"))
                    {
                        Console.WriteLine("포함");
                    }

                    //질문 - "==" 사용 불가능한 거 같다.. friend와 문자 비교..
                    // 받은 메세지 권장 버전 ver id인지 확인 -> if 그렇다면 무시하고 아니라 권장 버전 ver id면 로컬 IP 보고 -> URL 얻기 
                    if (msg_fromServer == "최신 클라이언트 버전")
                    {
                        Console.WriteLine("최신 클라이언트 버전입니다.");
                        Logger.Instance.Info("최신 클라이언트 버전입니다.");

                    }
                    else
                        //최신 버전이 아니면
                    {
                        // 최신 버전이 아닐 시 영향을 받는 변수들 정리
                        // 사실 my_client_ver_id, bora_ver_name 은 받기 전 갖고 있는 값
                        string url_file_download = null;

                        string[] recvMsg_Recommand_Version = msg_fromServer.Split(',');

                        my_client_ver_id = recvMsg_Recommand_Version[0];
                        url_file_download = recvMsg_Recommand_Version[1];

                        string[] SplitSentence = recvMsg_Recommand_Version[2].Split('_');
                        bora_ver_name = SplitSentence[SplitSentence.Length - 1]; // 이상한 값 나옴 - 변경(4/26)

                        if (!IsPlainFileName(bora_ver_name))
                        {
                            throw new InvalidDataException("잘못된 버전 이름 : " + bora_ver_name);
                        }

                        Console.WriteLine("권장 클라이언트 버전 : " + my_client_ver_id + " " + bora_ver_name);
                        Logger.Instance.Info("권장 클라이언트 버전: " + my_client_ver_id + " " + bora_ver_name);

                        //파일 다운로드 및 설치
                        Console.WriteLine("URL 링크 값 저장");
                        Logger.Instance.Info("URL 링크 값 저장");

                        // 다운받는 zip 파일 이름 정의
                        string downloadFileName = "BoraTelescope_" + bora_ver_name;

                        // 2월 4일 추가(원본)
                        string destFileName = @"C:\XRTeleSpinCam\imp_bora_zip\" + downloadFileName + ".zip";

                        // 업데이트 성공 여부
                        bool IsUpdateSuccess = false;

                        //파일 다운로드
                        try
                        {
                            Console.WriteLine("파일 다운로드 시작");
                            Logger.Instance.Info("파일 다운로드 시작");

                            WebClient wc = new WebClient();

                            // 비동기 방식으로 파일 다운로드 할 수 있도록 설정하기 - 다운로드 완료시 – DownloadFileCompleted 이벤트 발생
                            wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(fileDownloadCompleted);
                            wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(fileDownloadProgressChanged);

                            wc.DownloadFileAsync(new Uri(url_file_download), destFileName);

                            IsdownloadCompleted = false;

                            while (true)
                            {
                                if (IsdownloadCompleted) break;
                                else Thread.Sleep(1000); //4/30 추가 - 안하면 바로 다음 줄(except ~ if까지)코드 넘어감
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Instance.Error(e);
                            Console.WriteLine("파일 다운로드 실패");
                            Logger.Instance.Info("파일 다운로드 실패");

                            _Cmsg = "파일 다운로드 실패";

                            // 업데이트 실패
                            IsUpdateSuccess = false;
                        }

                        //다운로드 완료 확인(혼동하지 말기!!!! C#의 File은 File Stream을 생성하기 전 경로에 파일이 존재하는지 판별해주는 name space, 우리가 파일을 열 수 있도록 통로를 만드는 게 FileStream)
                        FileInfo checkFileExist = new FileInfo(destFileName);

                        bool Isexits = false;
                        try
                        {
                            Isexits = File.Exists(destFileName);
                        }
                        catch (Exception e)
                        {
                            Logger.Instance.Error(e);
                            Console.WriteLine("다운로드한 파일 존재하지 않음");
                            Isexits = false;
                            _Cmsg = "다운로드한 파일 존재하지 않음";
                        }

                        if (Isexits)
                        {
                            if (checkFileExist.Length > 52428800 && IsdownloadCompleted)
                            {
                                // 다운로드 완료 시
                                IsUpdateSuccess = true;

                                Console.WriteLine("권장 클라이언트 버전 다운로드 완료");
                                Logger.Instance.Info("권장 클라이언트 버전 다운로드 완료");

                                //========= 업데이트 전 라벨 이동을 위한 라벨 위치 Json 백업 Start ==========

                                Console.WriteLine("라벨 위치 Json 파일들 백업 시작 및 파일 유무 체크");
                                Logger.Instance.Info("라벨 위치 Json 파일들 백업 시작 및 파일 유무 체크");

                                bool exist_label_information1 = File.Exists("C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + ".json");
                                bool exist_label_information2 = File.Exists("C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + "_1.json");

                                if (exist_label_information1)
                                {
                                    try
                                    {
                                        File.Copy("C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + ".json",
            "C:\\XRTeleSpinCam\\imp_bora_zip\\XRModeLabelPosition_" + bora_ver_name + ".json", true);

                                        Console.WriteLine("라벨 위치 Json 파일 백업 완료");
                                        Logger.Instance.Info("라벨 위치 Json 파일 백업 완료");
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Instance.Error(e);
                                        Console.WriteLine("라벨 위치 Json 파일 백업 실패");
                                    }
                                }
                                else
                                {
                                    Logger.Instance.Error("Json 파일 없음");
                                    Console.WriteLine("Json 파일 없음");
                                }

                                if (exist_label_information2)
                                {
                                    try
                                    {
                                        File.Copy("C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + "_1.json",
            "C:\\XRTeleSpinCam\\imp_bora_zip\\XRModeLabelPosition_" + bora_ver_name + "_1.json", true);

                                        Console.WriteLine("라벨 위치 Json 파일 백업 완료");
                                        Logger.Instance.Info("라벨 위치 Json 파일 백업 완료");
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Instance.Error(e);
                                        Console.WriteLine("라벨 위치 Json_1 파일 백업 실패");
                                    }
                                }
                                else
                                {
                                    Logger.Instance.Error("Json_1 파일 없음");
                                    Console.WriteLine("Json_1 파일 없음");
                                }
                                //========= 업데이트 전 라벨 이동을 위한 라벨 위치 Json 백업 End ==========


                                //==================== BoraTelescope 폴더에 있던 파일 혹은 폴더 모두 삭제 Start =======================
                                // Bora_Telescope 폴더에 있는 이전 파일들 삭제
                                Console.WriteLine("BoraTelescope 폴더에 있는 기존 파일 삭제 시작");
                                Logger.Instance.Info("BoraTelescope 폴더에 있는 기존 파일 삭제 시작");
                                try
                                {
                                    Directory.Delete("C:\\BoraTelescope\\" + downloadFileName, true);

                                    Console.WriteLine("기존 파일 삭제 완료");
                                    Logger.Instance.Info("기존 파일 삭제 완료");
                                }
                                catch (Exception e)
                                {
                                    Logger.Instance.Error(e);
                                    Console.WriteLine("기존 파일 삭제 실패");
                                }

                                //==================== BoraTelescope 폴더에 있던 파일 혹은 폴더 모두 삭제 End ===================

                                //==================== zip 파일 압축 풀기 Start =========================
                                Console.WriteLine("파일 압축 풀기 시작");
                                Logger.Instance.Info("파일 압축 풀기 시작");

                                //zip 파일 압축 풀기
                                try
                                {
                                    //압축 풀 파일 경로 지정
                                    string zipPath = @"C:\BoraTelescope\" + downloadFileName;

                                    // 압축 풀 파일 불러와서 압축 풀기
                                    using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(destFileName))
                                    {
                                        zip.Password = "ZIP_PASSWORD_PLACEHOLDER"; // 비밀번호 입력
                                        zip.StatusMessageTextWriter = Console.Out;
                                        zip.ExtractProgress += ExtractProgress;

                                        // 압축 항목이 압축 풀 폴더 안에 있는지 확인
                                        string extractRoot = Path.GetFullPath(zipPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                        foreach (Ionic.Zip.ZipEntry entry in zip)
                                        {
                                            string entryTarget = Path.GetFullPath(Path.Combine(zipPath, entry.FileName));
                                            if (!entryTarget.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                                            {
                                                throw new InvalidDataException("압축 풀 폴더 밖의 항목 : " + entry.FileName);
                                            }
                                        }

                                        zip.ExtractAll(zipPath);


                                    }

                                    Console.WriteLine("파일 압축 풀기 완료");
                                    Logger.Instance.Info("파일 압축 풀기 완료");


                                    //========== 파일 압축 풀기 후 Label 위치 Json 파일 복사 붙여넣기 Start ==========
                                    Console.WriteLine("라벨 위치 Json 파일 복사 붙여넣기 시작");
                                    Logger.Instance.Info("라벨 위치 Json 파일 복사 붙여넣기 시작");

                                    if (exist_label_information1)
                                    {
                                        try
                                        {
                                            File.Copy("C:\\XRTeleSpinCam\\imp_bora_zip\\XRModeLabelPosition_" + bora_ver_name + ".json",
            "C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + ".json", true);

                                            Console.WriteLine("라벨 위치 Json 파일 덮어씌우기 완료");
                                            Logger.Instance.Info("라벨 위치 Json 파일 덮어씌우기 완료");
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.Instance.Error(e);
                                            Console.WriteLine("라벨 위치 Json 파일 덮어씌우기 실패");
                                        }
                                    }

                                    if (exist_label_information2)
                                    {
                                        try
                                        {
                                            File.Copy("C:\\XRTeleSpinCam\\imp_bora_zip\\XRModeLabelPosition_" + bora_ver_name + "_1.json",
            "C:\\BoraTelescope\\" + downloadFileName + "\\BoraTelescope_Data\\XRModeLabelPosition_" + bora_ver_name + "_1.json", true);

                                            Console.WriteLine("라벨 위치 Json_1 파일 덮어씌우기 완료");
                                            Logger.Instance.Info("라벨 위치 Json_1 파일 덮어씌우기 완료");
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.Instance.Error(e);
                                            Console.WriteLine("라벨 위치 Json_1 파일 덮어씌우기 실패");
                                        }
                                    }
                                    //========== 파일 압축 풀기 후 Label 위치 Json 파일 복사 붙여넣기 End ==========

                                    //====================== 소프트웨어 완료 단계 Start ======================
                                    // 업데이트 성공했다고 서버로 보고하기
                                    _Cmsg = "업데이트 성공";

                                    // 현재 버전 정보 바꾸기
                                    f_path_bora_info = "C:\\XRTeleSpinCam\\bora_info.txt";
                                    readText = File.ReadAllLines(f_path_bora_info);
                                    readText[1] = "client_ver_id " + my_client_ver_id + " " + bora_ver_name;
                                    File.WriteAllLines(f_path_bora_info, readText);

                                    Console.WriteLine("보라 클라이언트 버전 정보 업데이트");
                                    Logger.Instance.Info("보라 클라이언트 버전 정보 업데이트");
                                    //====================== 소프트웨어 완료 단계 End ======================

                                    //======================= 작업 완료 이후 zip 파일들 모두 삭제 시작 Start ================================

                                    Console.WriteLine("imp_bora_zip 폴더에 있는 기존 zip 파일 삭제 시작");
                                    Logger.Instance.Info("imp_bora_zip 폴더에 있는 기존 zip 파일 삭제 시작");
                                    try
                                    {
                                        System.IO.DirectoryInfo di = new DirectoryInfo(@"C:\XRTeleSpinCam\imp_bora_zip");
                                        FileInfo[] files = di.GetFiles();

                                        foreach (FileInfo file in files)
                                        {
                                            file.Delete();
                                        }

                                        Console.WriteLine("기존 zip 파일 모두 삭제 완료");
                                        Logger.Instance.Info("기존 zip 파일 모두 삭제 완료");
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Instance.Error(e);
                                        Console.WriteLine("기존 zip 파일 모두 삭제 실패");
                                    }
                                    //======================= 작업 완료 이후 zip 파일들 모두 삭제 시작 End ================================
                                }
                                catch (Exception e)
                                {
                                    Logger.Instance.Error(e);
                                    Console.WriteLine("파일 압축 풀기 실패");

                                    _Cmsg = "파일 압축 풀기 실패";

                                    // 업데이트 실패
                                    IsUpdateSuccess = false;
                                }

                            }
                            else
                            {
                                Console.WriteLine("파일 정상적으로 다운로드 실패 / 사이즈 : " + checkFileExist.Length.ToString() + " Bytes");
                                Logger.Instance.Info("파일 정상적으로 다운로드 실패 / 사이즈 : " + checkFileExist.Length.ToString() + " Bytes");

                                _Cmsg = "파일 정상적으로 다운로드 실패 / 사이즈 : " + checkFileExist.Length.ToString() + " Bytes";

                                //실패
                                IsUpdateSuccess = false;
                            }
                        }

                        //======= 다운로드 완료, 설치 완료 후 결과 서버로 보고하기 Start ============
                        msg_toServer = "CONFIRM_INSTAL_RECOMMAND_CLIENT_VER," + _Cmsg;

                        //메시지 송/수신
                        try
                        {
                            sw.WriteLine(msg_toServer);
                            msg_fromServer = sr.ReadLine();

                            // 받은 것 출력(필요없긴함..지워도 됨)
                            Console.WriteLine("From Server : " + msg_fromServer);

                            Logger.Instance.Info("From Server : " + msg_fromServer);
                        }
                        catch (Exception e)
                        {
                            Logger.Instance.Error(e);
                            Console.WriteLine("서버로 전송 실패");
                            Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                            success = false;

                            // 서버 접속 닫기 - 할 필요 없음
                            client.Close();
                        }
                        //======= 다운로드 완료, 설치 완료 후 결과 서버로 보고하기 End =============
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                    success = false;
                    client.Close();
                }
                //======== 소프트웨어 최신 버전 체크 및 소프트웨어 다운로드, 설치, 확인 End ==========


                //========================= 모드 상태 플래그 값 받기 Start ============================
                msg_toServer = "CHECK_RECOMMAND_MODE_STATUS_FLAG," + my_mode_status_flag;

                //메시지 송/수신
                try
                {
                    sw.WriteLine(msg_toServer);
                    msg_fromServer = sr.ReadLine();

                    //받은 메세지가 최신 상태 값 플래그 확인
                    if (msg_fromServer == "최신 모드 상태 플래그 값")
                    {
                        Console.WriteLine("최신 모드 상태 플래그 값 입니다.");
                        Logger.Instance.Info("최신 모드 상태 플래그 값 입니다.");
                    }
                    else //최신이 아닐 시 영향을 받는 변수들 변경
                    {
                        Console.WriteLine("권장 값이 있습니다. : " + msg_fromServer);
                        Logger.Instance.Info("권장 값이 있습니다. : " + msg_fromServer);
                        my_mode_status_flag = msg_fromServer;

                        // 로컬 변수 모드 플래그 값 바꾸기
                        f_path_bora_info = "C:\\XRTeleSpinCam\\bora_info.txt";
                        readText = File.ReadAllLines(f_path_bora_info);
                        readText[2] = "mode_status_flag " + my_mode_status_flag;
                        File.WriteAllLines(f_path_bora_info, readText);
                    }

                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                    success = false;

                    // 서버 접속 닫기 - 할 필요 없음 - 17_01_31 변경
                    client.Close();
                }
                //========================= 모드 상태 플래그 값 받기 End ============================
            }
            //========== (서버 연결 이후의 통신) PC IP 등록 및 소프트웨어 최신 버전 유무 확인 하기 End =========

            //========== 확인 후 서버 연결 종료 후 시스템 컨트롤러는 다른 작업들 진행 Start =============
            if (success)
            {
                // 서버 전송 사용 끄기(보라 관련 서버 함수들 사용하지 않도록)
                local_log_record_mode = false;


                Console.WriteLine("최신버전 확인 완료");
                Logger.Instance.Info("최신버전 확인 완료");

                //=============== 로그 파일 출력 및 서버 연결 닫기 Start ===========
                // 프로그램 정상 종료 보고(TCP)
                try
                {
                    sw.WriteLine("클라이언트 종료");
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");
                }
       
                // 연결 완료 시에도 연결 종료 됨
                success = false;

                // 서버 접속 닫기
                client.Close();

                Console.WriteLine("서버 접속 닫기 완료");
                Logger.Instance.Info("서버 접속 닫기 완료");
                //=============== 로그 파일 출력 및 서버 연결 닫기 End ===========
            }
            else
            {
                // 서버 전송 사용 끄기(보라 관련 서버 함수들 사용하지 않도록)
                local_log_record_mode = true;

                Console.WriteLine("자제 로그 기록 모드 변경");
                Logger.Instance.Info("자제 로그 기록 모드 변경");
            }
            //========== 확인 후 서버 연결 종료 후 시스템 컨트롤러는 다른 작업들 진행 End ===============
        }

        //====================== 파일 다운로드 및 압축 풀기 관련 함수 Start =====================
        // 버전 이름이 경로 구분자 없는 단일 파일 이름인지 확인
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name.IndexOf('/') < 0
                && name.IndexOf('\\') < 0
                && name != "."
                && name != "..";
        }

        //파일 다운로드 완료 시 함수
        public void fileDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // 파일 다운로드 완료 시
            Console.WriteLine("파일 다운로드 완료");
            IsdownloadCompleted = true;
        }

        public void fileDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            delay++;
            if (delay > max_delay)
            {
                delay = 0;
                Console.WriteLine("현재 받은 데이터 : " + (e.BytesReceived / 1048576).ToString() + " MB,  원본 데이터 크기 : " + (e.TotalBytesToReceive / 1048576).ToString() + " MB");
            }
        }

        public void ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {
            // 압축 풀기 현향을 확인하여 화면에 출력하는 부분(callback 함수)
            // extract 이벤트 type에 따라 화면에 출력하는 부분이 달라짐
            if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractAll)
            {
                Console.WriteLine("압축 풀기 시작");
                Logger.Instance.Info("압축 풀기 시작");
            }
            // 이벤트 EventType == Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractEntry가 발생할 때마다 아래 실행
            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                double entries_total = e.EntriesTotal;
                double entries_extracted = e.EntriesExtracted + 1;

                extract_print_count++;
                if (extract_print_count > 3)
                {
                    extract_print_count = 0;
                    Console.WriteLine(entries_extracted + " / " + entries_total);
                }
            }
            // 압축 풀기 완료 이벤트 발생 시 아래 실행
            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractAll)
            {
                Console.WriteLine("압축 풀기 완료 : " + e.ArchiveName);
                Console.WriteLine("압축 풀기 완료");
            }
        }
        //====================== 파일 다운로드 및 압축 풀기 관련 함수 End ======================


        //====================서버 접속 함수 변수 선언 Start =========================================
        //클라이언트한테 보드에서 추출된 명령을 받아 서버로 전송하는 함수
        public void RECIEVE_FROM_SYSTEM_CONTROLLER_SERVER()
        {
            //RECIEVE_TO_SYSTEM_CONTROLLER_SERVER - 서버로 모드 상태 플래그 권고 값을 받기 위한 서버 연결
            // 로컬 변수 선언
            TcpListener server_listen = null;
            Socket socketforclient = null;
            NetworkStream networkstream = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            //====================서버 접속 함수 변수 선언 End =========================================


            // 클라이언트 접속 대기 하기
            server_listen = new TcpListener(IPAddress.Any, 5002);

            // recieve 서버 무한 루프 시작
            while (true)
            {
                server_listen.Start();
                Console.WriteLine("Recieve Server 수신 대기 시작 및 연결 대기중...");
                Logger.Instance.Info("Recieve Server 수신 대기 시작 및 연결 대기중...");

                // tcp 접속 요청 수락
                socketforclient = server_listen.AcceptSocket();


                // 클라이언트 전용 소켓 생성 및 연결 수락 및 아이피 정보 얻기
                IPEndPoint client_endpoint = (IPEndPoint)socketforclient.RemoteEndPoint;
                string ipv4_address = client_endpoint.Address.ToString();
                string port_number = client_endpoint.Port.ToString();
                Console.WriteLine("RECIEVE 서버 - 클라이언트 접속 : IPv4 = " + ipv4_address + ", Port = " + port_number);
                Logger.Instance.Info("RECIEVE 서버 - 클라이언트 접속 : IPv4  " + ipv4_address + ", Port = " + port_number);

                // 조건을 만족하는 경우 서버에 연결 허락
                if (ipv4_address == "203.0.113.20" || ipv4_address == "172.30.1.69" || ipv4_address == "203.0.113.10" || ipv4_address == "127.0.0.1" || ipv4_address == "172.30.1.254")
                {
                    //=============== 연결 설정  Start ===========================
                    // 수신용 stream 생성
                    networkstream = new NetworkStream(socketforclient);

                    // encoding type 지정
                    Encoding enc = Encoding.GetEncoding("utf-8");

                    // message 송수신용 StreamReader, StreamWriter 생성
                    sr = new StreamReader(networkstream, enc);
                    sw = new StreamWriter(networkstream, enc);
                    sw.AutoFlush = true;

                    //=============== 연결 설정  End ===========================

                    string msg_fromClient = null;

                    bool client_ok = false;

                    //메시지 송/수신
                    try
                    {
                        msg_fromClient = sr.ReadLine();
                        Console.WriteLine("From Client (RECIEVE 서버): " + msg_fromClient);
                        Logger.Instance.Info("From Client (RECIEVE 서버): " + msg_fromClient);

                        // 문자열 포함에 따른 함수 작동(4/19 추가)
                        if (msg_fromClient.Contains("CHANGE_MODE_STATUS_FLAG"))
                        {
                            client_ok = true;
                            string[] splitText = msg_fromClient.Split(',');
                            new_mode_status_flag = splitText[1];

                            Console.WriteLine("새로운 모드 상태 플래그 값 : " + new_mode_status_flag);
                            Logger.Instance.Info("새로운 모드 상태 플래그 값 : " + new_mode_status_flag);

                            // 보라 프로그램에 해당 신호 보내기
                            SEND_MODE_STATUS_FLAG_TO_BORA();

                            //=============== 보라 정보 파일 읽기 Start ================
                            // 보라 정보 텍스트 파일 읽기
                            string f_path_bora_info = "C:\\XRTeleSpinCam\\bora_info.txt";
                            string[] readText = File.ReadAllLines(f_path_bora_info);

                            // 새로운 값으로 변경
                            readText[2] = "mode_status_flag " + new_mode_status_flag;
                            File.WriteAllLines(f_path_bora_info, readText);

                            Console.WriteLine("모드 상태 플래그 " + new_mode_status_flag + "로 변경 완료!");
                            Logger.Instance.Info("모드 상태 플래그 " + new_mode_status_flag + "로 변경 완료!");

                            //=============== 보라 정보 파일 읽기 End ================

                            sw.WriteLine("보라 프로그램에게 값 전달 완료");

                            //=============== 클라이언트 정상 테스크!!! Start =======================
                            // recieve 서버 연락했던 클라이언트 연결 끊기
                            socketforclient.Close();

                            Console.WriteLine("RECIEVE 서버 종료");
                            Logger.Instance.Info("RECIEVE 서버 종료");
                            //=============== 클라이언트 정상 테스크!!! End =========================
                        }

                        //클라이언트 정상 테스크!!! Start =======================
                        else if (msg_fromClient == "프로그램 종료")
                        {
                            client_ok = true;

                            // RECIEVE 서버 연락했던 클라이언트 연결 끊기
                            socketforclient.Close();
                            Console.WriteLine("RECIEVE 서버 정상 종료");
                            Logger.Instance.Info("RECIEVE 서버 정상 종료");
                            //클라이언트 정상 테스크!!! End =========================
                        }

                        // 해킹이 의심될 시(예외) - 클라이언트 연결 끊기
                        else
                        {
                            if (!client_ok)
                            {
                                // 클라이언트 연결 끊기
                                socketforclient.Close();
                                Console.WriteLine("해킹이 의심되어 RECIEVE 서버를 종료합니다.");
                                Logger.Instance.Info("해킹이 의심되어 RECIEVE 서버를 종료합니다");
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버가 비정상 종료");
                        Logger.Instance.Info("서버가 비정상 종료");
                        socketforclient.Close();
                    }
                }
                else //해킹 클라이언트가 접속을 했을 시 - 클라이언트 연결 끊기
                {
                    Console.WriteLine("해킹 접속 - 리시브 서버 종료");
                    Logger.Instance.Info("해킹 접속 - 리시브 서버 종료");
                    socketforclient.Close();
                }


                // 대기 중 연결 요청이 들어오는 것을 막기 위함(실험을 통해서 딜레이 타이밍을 결정해야함)
                server_listen.Stop();

                if (exit_system_controller == true)
                    break;
            }

            exit_recieve_server = true;
        }

        // 보라 클라이언트과 정보 교환하는 함수
        public void LOCALSERVER_FOR_BORA_CLIENT()
        {
            //LOCALSERVER - 모드 상태 플래그 권고 값을 보라 프로그램에 실시간 전송하기 위한 로컬 서버
            // 로컬 변수 선언
            TcpListener server_listen = null;
            Socket socketforclient = null;
            NetworkStream networkstream = null;
            StreamReader sr = null;
            StreamWriter sw = null;

            IPAddress ip_loopback = IPAddress.Parse("127.0.0.1");

            //클라이언트 접속 대기 하기
            server_listen = new TcpListener(ip_loopback, 5003);
            server_listen.Start();
            Console.WriteLine("BORA_Local_Server 수신 대기 시작 및 BORA_Client 연결 대기중...");
            Logger.Instance.Info("BORA_Local_Server 수신 대기 시작 및 BORA_Client 연결 대기중...");

            //tcp 접속 요청 수락
            socketforclient = server_listen.AcceptSocket();

            Console.WriteLine("보라 클라이언트 접속");
            Logger.Instance.Info("보라 클라이언트 접속");

            //=============== 연결 설정  Start =====================================
            //수신용 stream 생성
            networkstream = new NetworkStream(socketforclient);

            //encoding type 지정
            Encoding enc = Encoding.GetEncoding("utf-8");

            //message 송수신용 StreamReader, StreamWriter 생성
            sr = new StreamReader(networkstream, enc);
            sw = new StreamWriter(networkstream, enc);
            sw.AutoFlush = true;
            //=============== 연결 설정  End ========================================

            string msg_fromClient = null;
            bool client_ok = false;
            while (true)
            {
                //메시지 송/수신
                // 예외 - 보라 프로그램 비정상 종료
                try
                {
                    msg_fromClient = sr.ReadLine();

                    // 보라 클라이언트 연결 후 모드 상태 플래그 값 송신
                    if (!client_ok)
                    {
                        Console.WriteLine("모드 상태 플래그 값 및 클라이언트 버전 ID 송신");
                        Logger.Instance.Info("모드 상태 플래그 값 클라이언트 버전 ID 송신");

                        if (msg_fromClient.Contains("GIVE_ME_MODE_STATUS_FLAG_AND_ClIENT_VER_ID"))
                        {
                            msg_fromClient = my_client_ver_id + ",";
                            msg_fromClient += Convert_Mode_Status_Flag_Sentence(my_mode_status_flag);

                            sw.WriteLine(msg_fromClient);
                            client_ok = true;
                        }
                    }

                    // NORMAL / ERROR 로그 출력 코드(4/18일 추가)
                    // NORMAL_ERROR_LOG - 정상 작동 / 오류 신호 분류하여 화면 출력하기(4/18일 끝냄)
                    if (msg_fromClient.Contains("NORMAL"))
                    {
                        Console.WriteLine(msg_fromClient);
                        Logger.Instance.Info(msg_fromClient);
                    }
                    if (msg_fromClient.Contains("ERROR"))
                    {
                        string error_line = msg_fromClient;

                        //질문 - 원래 이렇게 뒤에 () 주나..? 보통?/other이런 부분은 0 주는건가..?
                        Thread t_error = new Thread(new ThreadStart(() => { lock (error_lock) { strMsg_error = error_line; DO_ON_ERROR_ID(); } }));
                        t_error.Start();
                    }

                    // 보라 프로그램 정상 종료 신호 수신 시 RECIEVE 서버 종료
                    if (msg_fromClient == "접속 종료")
                    {
                        //1단계. 현재 연결된 서버 연결 종료
                        socketforclient.Close();
                        Console.WriteLine("보라 프로그램 정상 종료");
                        Logger.Instance.Info("보라 프로그램 정상 종료");

                        //2단계. RECIEVE 서버 종료를 결정하는 전역 변수는 true, 즉 보라 프로그램이 정상 종료됨을 확인
                        exit_system_controller = true;

                        //3단계. RECIEVE 서버에 연결하여 강제로 RECIEVE 서버 종료
                        QUIT_RECIEVE_SERVER();

                        //4단계. 현재 LOCAL 서버 종료시킴
                        break;
                    }

                }
                // 예외 - 보라 프로그램 비정상 종료 시
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("보라 프로그램 비정상 종료");
                    Logger.Instance.Info("보라 프로그램 비정상 종료");

                    //1단계. 현재 연결된 서버 연결 종료
                    socketforclient.Close();

                    //2단계. RECIEVE 서버 전역 변수는 true, 즉 보라 프로그램이 비정상 종료됨을 확인
                    exit_system_controller = true;

                    //3단계. RECIEVE 서버에 연결하여 강제로 RECIEVE 서버 종료 (질문 : Dispose 활동으로 추가 문제는?)
                    QUIT_RECIEVE_SERVER();

                    //4단계. 현재 LOCAL 서버 종료시킴
                    break;
                }
            }

            // LOCAL 서버 수신 대기 종료
            server_listen.Stop();
        }

        //질문 : 함수 파라미터 자료구조 관련..
        public void QUIT_RECIEVE_SERVER()
        {
            //RECIEVE_TO_SYSTEM_CONTROLLER_SERVER - 서버로 모드 상태 플래그 권고 값을 받기 위한 서버 연결
            // 로컬 변수 선언
            TcpClient client = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            string msg_toServer = null;

            //클라이언트 생성
            client = new TcpClient();

            // 접속할 서버 설정
            client.Connect("localhost", 5002);

            // 정보 전송용 stream 생성
            NetworkStream stream = client.GetStream();
            // encoding type 지정
            Encoding enc = Encoding.GetEncoding("utf-8");

            // message 송수신용 StreamReader, StreamWriter 생성
            //질문 : 전역 변수로 선언안하면 굳이 다시 상단에 선언해줘야하나..?//시스템 컨트롤러, recieve 서버간 다른 접근이라서..?
            sr = new StreamReader(stream, enc);
            sw = new StreamWriter(stream, enc);
            sw.AutoFlush = true;

            Console.WriteLine("RECIEVE 서버 연결 완료");
            Logger.Instance.Info("RECIEVE 서버 연결 완료");


            msg_toServer = "프로그램 종료";

            try
            {
                sw.WriteLine(msg_toServer);

                // 서버 접속 닫기
                client.Close();
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                Console.WriteLine("로컬 서버로 전송 실패 및 연결 불가능");
                Logger.Instance.Info("로컬 서버로 전송 실패 및 연결 불가능");

                // 서버 접속 닫기
                client.Close();
            }
        }

        public void SEND_MODE_STATUS_FLAG_TO_BORA()
        {
            //RECIEVE_TO_SYSTEM_CONTROLLER_SERVER - 서버로 모드 상태 플래그 권고 값을 받기 위한 서버 연결
            // 로컬 변수 선언
            TcpClient client = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            string msg_toServer = null;
            string msg_fromServer = null;

            //클라이언트 생성
            client = new TcpClient();

            // 접속할 서버 설정
            client.Connect("localhost", 5004);

            // 정보 전송용 stream 생성
            NetworkStream stream = client.GetStream();
            // encoding type 지정
            Encoding enc = Encoding.GetEncoding("utf-8");

            // message 송수신용 StreamReader, StreamWriter 생성
            sr = new StreamReader(stream, enc);
            sw = new StreamWriter(stream, enc);
            sw.AutoFlush = true;

            // 포맷
            // 모드상태플래그 & 플래그 문장

            msg_toServer = "MODE_STATUS_FLAG," + Convert_Mode_Status_Flag_Sentence(new_mode_status_flag);

            //질문 : 원래 서버 보낼 때 try catch를 사용하나? 아니면 보통, 추출, 보내기, 추출들을 묶어서 한 번에 예외처리 하나..? 
            // 언제 try로 감싸는건지..
            try
            {
                sw.WriteLine(msg_toServer);
                msg_fromServer = sr.ReadLine();

                Console.WriteLine(msg_fromServer);
                Logger.Instance.Info(msg_fromServer);
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                Console.WriteLine("보라 로컬 서버로 전송 실패 및 연결 불가능");
                Logger.Instance.Info("보라 로컬 서버로 전송 실패 및 연결 불가능");
            }
            finally
            {
                // 서버 접속 닫기
                client.Close();
            }


        }

        // 모드 상태 문장 변경용 함수(4/17)
        public string Convert_Mode_Status_Flag_Sentence(string mode_status_flag)
        {
            string mode_status_flag_sentence = null;

            // XR 라이브 on('1') / off -> off할 경우 (수동으로 끈 경우 / 카메라 off)
            if (mode_status_flag.Substring(0, 1) == "1")
            {
                mode_status_flag_sentence += "LiveTrue";
            }
            else
            {
                mode_status_flag_sentence += "LiveFalse";
            }
            mode_status_flag_sentence += "/";

            // XR AR on('1') / off
            if (mode_status_flag.Substring(1, 1) == "1")
            {
                mode_status_flag_sentence += "ARTrue";
            }
            else
            {
                mode_status_flag_sentence += "ARFalse";
            }
            mode_status_flag_sentence += "/";

            // 화질 개선 clear
            if (mode_status_flag.Substring(2, 1) == "1")
            {
                mode_status_flag_sentence += "ClearTrue";
            }
            else
            {
                mode_status_flag_sentence += "ClearFalse";
            }
            mode_status_flag_sentence += "/";

            // 자동촬영 AutoPhoto
            if (mode_status_flag.Substring(3, 1) == "1")
            {
                mode_status_flag_sentence += "AutoPhotoTrue";
            }
            else
            {
                mode_status_flag_sentence += "AutoPhotoFalse";
            }
            mode_status_flag_sentence += "/";

            // 고급설정 Adv
            if (mode_status_flag.Substring(4, 1) == "1")
            {
                mode_status_flag_sentence += "AdvTrue";
            }
            else
            {
                mode_status_flag_sentence += "AdvFalse";
            }
            mode_status_flag_sentence += "/";

            // 전 / 안내 Guide
            if (mode_status_flag.Substring(5, 1) == "1")
            {
                mode_status_flag_sentence += "GuideTrue";
            }
            else
            {
                mode_status_flag_sentence += "GuideFalse";
            }
            mode_status_flag_sentence += "/";

            // 유산 문화유산 관람정보 Heritage
            if (mode_status_flag.Substring(6, 1) == "1")
            {
                mode_status_flag_sentence += "HeritageTrue";
            }
            else
            {
                mode_status_flag_sentence += "HeritageFalse";
            }

            return mode_status_flag_sentence;
        }

        public void DO_ON_LOG_ID()
        {
        }

        //DO_ON_ERROR_ID
        public void DO_ON_ERROR_ID()
        {
            //============= 서버 연결을 위한 변수 선언 및 파싱(4/19 추가) Start ================
            //로컬 변수 선언
            TcpClient client = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            string msg_toServer = null;
            string msg_fromServer = null;

            //success 시에만 else문 이후 서버 메시지 msg_fromserver 판단하기
            bool success = true;

            string[] error_parsing = strMsg_error.Split(new string[] { "`^" }, System.StringSplitOptions.None);

            error_occur_time_from_bora = error_parsing[0];
            error_id_from_bora = error_parsing[2];

            error_comment_from_bora = null;
            for (int i = 3; i < error_parsing.Length; i++)
            {
                error_comment_from_bora += error_parsing[i] + " ";
            }

            report_error_log_to_server = true;

            // 내가 에러 보고 함수에 들어온 경우
            if (error_comment_from_bora == before_error_comment_from_bora)
            {
                count_error_log_repeat++;

                // error 변수 다시 초기화
                before_error_id_from_bora = error_id_from_bora;
                before_error_occur_time_from_bora = error_occur_time_from_bora;
                before_error_comment_from_bora = error_comment_from_bora;

                // 반복 에러 보고 카운트 10번 이상부터 억제 실시
                if (count_error_log_repeat >= 10 || start_suppress_error == true)
                {
                    report_error_log_to_server = false;

                    // 억제적으로 반복되는 에러 문구 초기화
                    start_suppress_error = true;
                }
            }
            else
            {
                // 만약 에러 억제 시작된 경우(억제 시작부터 카운트 중)
                if (start_suppress_error == true)
                {
                    // 이전 에러 억제 결과 전송
                    Supress_Repeat_Error_Log(before_error_id_from_bora, before_error_occur_time_from_bora, before_error_comment_from_bora);
                }

                // error 문장 초기화
                // 새로운 반복 에러 발생 할 경우

                // 반복 에러 방지를 위한 변수 초기화(카운트 0 시작 및 서버 전송 결과)
                before_error_id_from_bora = error_id_from_bora;
                before_error_occur_time_from_bora = error_occur_time_from_bora;
                before_error_comment_from_bora = error_comment_from_bora;
                count_error_log_repeat = 0;

                // 서버 로그 기록을 100번으로 설정
                MaxSuppressNumber = 100;

                // 에러 발생 시 서버로 로그 기록이 정상적으로 나감
                report_error_log_to_server = true;

                // 에러 억제 하지 않기
                start_suppress_error = false;
            }


            // MaxSuppressNumber번 반복한 에러에 대해 서버로 문장 전송
            if (count_error_log_repeat >= MaxSuppressNumber - 1)
            {
                report_error_log_to_server = true;
                error_comment_from_bora = "Suppress : " + (count_error_log_repeat + 1).ToString();

                Console.WriteLine(error_comment_from_bora);
                Logger.Instance.Info(error_comment_from_bora);

                count_error_log_repeat = -1;
                MaxSuppressNumber += 100;
            }

            // 에러 억제 시작한 경우 중간 에러문 출력하지 않기
            if (start_suppress_error)
            {
            }
            else
            {
                // 수신된 strMsg_error 메세지 1차 출력
                Console.WriteLine(strMsg_error);
                Logger.Instance.Info(strMsg_error);
            }
            //============= 서버 연결을 위한 변수 선언 및 파싱(4/19 추가) End =================


            //1. 에러 보고하기 Start(주석 특징)
            // NORMAL/ ERROR 내용
            // 보라 프로그램에서 파싱한 에러 등록/미등록중 에러들을 TCP로 서버에 전송 하기
             
            //========== 에러 보고 TCP ===============================
            if (report_error_log_to_server && my_bora_info[3] != "0")
            {
                Console.WriteLine("에러 보고 시작");
                Logger.Instance.Info("에러 보고 시작");

                //클라이언트 생성
                client = new TcpClient();

                success = true;
                //서버와 연결
                try
                {
                    //접속할 서버 설정
                    client.Connect(server_ipv4_address, server_port_number);  // 원본

                    NetworkStream stream = client.GetStream();
                    // encoding type 지정
                    Encoding enc = Encoding.GetEncoding("utf-8");

                    // message 송수신용 StreamReader, StreamWriter 생성
                    sr = new StreamReader(stream, enc);
                    sw = new StreamWriter(stream, enc);
                    sw.AutoFlush = true;

                    Console.WriteLine("서버 연결 완료");
                    Logger.Instance.Info("서버 연결 완료");



                    //================ PC 시스템 유효성 체크 Start ====================
                    //서버에 pc key 전송하여 검증 받기
                    msg_toServer = "CHECK_PC_SYSTEM_ID," + my_pc_system_id;

                    //메시지 송/수신
                    try
                    {
                        sw.WriteLine(msg_toServer);
                        msg_fromServer = sr.ReadLine();

                        Console.WriteLine("From Server : " + msg_fromServer);
                        Logger.Instance.Info("From Server : " + msg_fromServer);

                        // Not exist의 경우 - 비정상적인 pc_system_id 값 존재 또는 고객님이 등록해주지 않은경우 - 연결 종료
                        if (msg_fromServer == "Not exist")
                        {
                            Console.WriteLine("존재 하지 않는 pc_system_id 입니다.  - 서버 연결 불가능");
                            Logger.Instance.Info("존재 하지 않는 pc_system_id 입니다. - 서버 연결 불가능");

                            success = false;

                            // 서버 접속 닫기
                            client.Close();
                        }
                        else
                        {
                            Console.WriteLine("PC 등록여부 확인 완료");
                            Logger.Instance.Info("PC 등록여부 확인 완료");
                        }

                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                        Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");


                        // 연결 불가능
                        success = false;

                        // 서버 접속 닫기
                        client.Close();

                    }
                    //================ PC 시스템 유효성 체크 End =====================
                }

                //예외 처리 - 연결 실패
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("해당 서버 주소로 접속할 수 없습니다." + server_ipv4_address + " : " + server_port_number.ToString());
                    Logger.Instance.Info("해당 서버 주소로 접속할 수 없습니다." + server_ipv4_address + " : " + server_port_number.ToString());

                    // 연결 불가능
                    success = false;
                    client.Close();
                }
                //success면 LOG 보고 \ 실패하면 전에 보고 \ 출력을 서버로보고하도록 수정(프론트에서 보고)
                if (success)
                {
                    //======================= 프로그램 종료 이상 여부 보고 Start ===================
                    // "로그 아이디, 시간, 시스템컨트롤러 메시지" 형태로 전송함
                    //질문 : strMsg_error 변수의 용도는 보고용으로 사용하면 안되겠죠..?

                    msg_toServer = "REPORT_ERROR_ID," + error_id_from_bora + ", " + error_occur_time_from_bora + "," + error_comment_from_bora;

                    // 메시지 송/수신
                    //질문 - catch 밖에서 메시지 정의해줘도 되나..?
                    try
                    {
                        sw.WriteLine(msg_toServer);
                        msg_fromServer = sr.ReadLine();

                        // 받은 것 출력
                        Console.WriteLine(msg_fromServer);
                        Logger.Instance.Info(msg_fromServer);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                        Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                        // 연결 불가능
                        success = false;

                        // 서버 접속 닫기
                        client.Close();

                    }

                    //================= 프로그램 종료 상태 여부 보고 End ==================
                }
                else
                {
                    Console.WriteLine("서버로 오류 보고 실패");
                    Logger.Instance.Info("서버로 오류 보고 실패");
                    Logger.Instance.Error(msg_toServer);
                }

                //============ 서버 연결 닫기 Start ====================
                if (success)
                {
                    // 프로그램 정상 종료 보고
                    try
                    {
                        sw.WriteLine("클라이언트 종료");
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.Error(e);
                        Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                        Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");
                    }

                    // 연결 불가능
                    success = false;

                    // 서버 접속 닫기
                    client.Close();

                    Console.WriteLine("서버와 접속 종료 완료");
                    Logger.Instance.Info("서버와 접속 종료 완료");
                }
                //============ 서버 연결 닫기 End ====================
            }

        }

        public void Supress_Repeat_Error_Log(string error_id, string error_occur_time, string error_comment)
        {
            //로컬 변수 선언
            TcpClient client = null;
            StreamReader sr = null;
            StreamWriter sw = null;
            string msg_toServer = null;
            string msg_fromServer = null;

            bool success = true;

            //1. 에러 보고하기 Start(주석 특징)
            // NORMAL/ ERROR 내용
            // 보라 프로그램에서 파싱한 에러 등록/미등록중 에러들을 TCP로 서버에 전송 하기
            
            Console.WriteLine("에러 보고 시작");
            Logger.Instance.Info("에러 보고 시작");

            error_comment = "Suppress : " + (count_error_log_repeat + 1).ToString();

            //클라이언트 생성
            client = new TcpClient();

            success = true;
            try
            {
                //접속할 서버 설정
                client.Connect(server_ipv4_address, server_port_number);  // 원본

                NetworkStream stream = client.GetStream();
                // encoding type 지정
                Encoding enc = Encoding.GetEncoding("utf-8");

                // message 송수신용 StreamReader, StreamWriter 생성
                sr = new StreamReader(stream, enc);
                sw = new StreamWriter(stream, enc);
                sw.AutoFlush = true;

                Console.WriteLine("서버 연결 완료");
                Logger.Instance.Info("서버 연결 완료");

                //================ PC 시스템 유효성 체크 Start ====================
                //서버에 pc key 전송하여 검증 받기
                msg_toServer = "CHECK_PC_SYSTEM_ID," + my_pc_system_id;

                //메시지 송/수신
                try
                {
                    sw.WriteLine(msg_toServer);
                    msg_fromServer = sr.ReadLine();

                    Console.WriteLine("From Server : " + msg_fromServer);
                    Logger.Instance.Info("From Server : " + msg_fromServer);

                    // Not exist의 경우 - 비정상적인 pc_system_id 값 존재 또는 고객님이 등록해주지 않은경우 - 연결 종료
                    if (msg_fromServer == "Not exist")
                    {
                        Console.WriteLine("존재 하지 않는 pc_system_id 입니다.  - 서버 연결 불가능");
                        Logger.Instance.Info("존재 하지 않는 pc_system_id 입니다. - 서버 연결 불가능");

                        success = false;

                        // 서버 접속 닫기
                        client.Close();
                    }
                    else
                    {
                        Console.WriteLine("PC 등록여부 확인 완료");
                        Logger.Instance.Info("PC 등록여부 확인 완료");
                    }

                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");


                    // 연결 불가능
                    success = false;

                    // 서버 접속 닫기
                    client.Close();

                }
                //================ PC 시스템 유효성 체크 End =====================
            }

            //예외 처리 - 연결 실패
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                Console.WriteLine("해당 서버 주소로 접속할 수 없습니다." + server_ipv4_address + " : " + server_port_number.ToString());
                Logger.Instance.Info("해당 서버 주소로 접속할 수 없습니다." + server_ipv4_address + " : " + server_port_number.ToString());

                // 연결 불가능
                success = false;
                client.Close();
            }
            //success면 LOG 보고 \ 실패하면 전에 보고 \ 출력을 서버로보고하도록 수정(프론트에서 보고)
            if (success)
            {
                //질문 : strMsg_error 변수의 용도는 보고용으로 사용하면 안되겠죠..?

                msg_toServer = "REPORT_ERROR_ID," + error_id + ", " + error_occur_time + "," + error_comment;

                // 메시지 송/수신
                //질문 - catch 밖에서 메시지 정의해줘도 되나..?
                try
                {
                    sw.WriteLine(msg_toServer);
                    msg_fromServer = sr.ReadLine();

                    // 받은 것 출력
                    Console.WriteLine(msg_fromServer);
                    Logger.Instance.Info(msg_fromServer);
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");

                    // 연결 불가능
                    success = false;

                    // 서버 접속 닫기
                    client.Close();

                }

                //================= 프로그램 종료 상태 여부 보고 End ==================
            }
            else
            {
                Console.WriteLine("서버로 오류 보고 실패");
                Logger.Instance.Info("서버로 오류 보고 실패");
                Logger.Instance.Error(msg_toServer);
            }

            //============ 서버 연결 닫기 Start ====================
            if (success)
            {
                // 프로그램 정상 종료 보고
                try
                {
                    sw.WriteLine("클라이언트 종료");
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Console.WriteLine("서버로 전송 실패 및 연결 불가능");
                    Logger.Instance.Info("서버로 전송 실패 및 연결 불가능");
                }

                // 연결 불가능
                success = false;

                // 서버 접속 닫기
                client.Close();

                Console.WriteLine("서버와 접속 종료 완료");
                Logger.Instance.Info("서버와 접속 종료 완료");
            }
            //============ 서버 연결 닫기 End ====================
        }
    }

}
