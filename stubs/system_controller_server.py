#!/usr/bin/env python3
# Stand-in for the system controller server, which commands many kiosks and is not rebuilt here.
# "serve" answers the client's check-in and error reports on 127.0.0.1:7070 from the state given
# on its command line, and serves over HTTP on 127.0.0.1 the client package (a zip of a client
# folder, made at start) and the public-address page the client reads from http://checkip.dyndns.org/
# (the client reaches it through http_proxy). "push FLAG" sends a mode flag to a client's port 5002.
import argparse, http.server, os, shutil, socket, socketserver, tempfile, threading, zipfile

SIZE_FLOOR = 52428800  # the client takes no package at or under this size


def make_package(folder, name):
    path = os.path.join(folder, "BoraTelescope_" + name + ".zip")
    with zipfile.ZipFile(path, "w", zipfile.ZIP_STORED) as zf:
        zf.write(os.path.join(os.path.dirname(os.path.abspath(__file__)), "BoraTelescope.exe"), "BoraTelescope.exe")
        zf.writestr("BoraTelescope_Data/XRModeLabelPosition_" + name + ".json", '{"labels": []}\n')
        zf.writestr("BoraTelescope_Data/filler.bin", bytes(SIZE_FLOOR + 1))
    return path


def answer(state, line):
    command, _, value = line.partition(",")
    if command == "CHECK_PC_SYSTEM_ID":
        return "Not exist" if value not in state.pc else "등록된 PC 입니다."
    if command == "REPORT_PC_IPV4_ADDRESS":
        return "PC IPv4 주소 등록 완료 : " + value
    if command == "CHECK_RECOMMAND_CLIENT_VER":
        if value == state.version:
            return "최신 클라이언트 버전"
        return "%s,http://127.0.0.1:%d/BoraTelescope_%s.zip,BoraTelescope_%s" % (state.version, state.http_port, state.name, state.name)
    if command == "CONFIRM_INSTAL_RECOMMAND_CLIENT_VER":
        return "설치 결과 확인 : " + value
    if command == "CHECK_RECOMMAND_MODE_STATUS_FLAG":
        return "최신 모드 상태 플래그 값" if value == state.flag else state.flag
    if command == "REPORT_ERROR_ID":
        return "에러 보고 완료"
    return "알 수 없는 명령"


def serve(state):
    folder = tempfile.mkdtemp()
    package = make_package(folder, state.name)

    class Client(socketserver.StreamRequestHandler):
        def handle(self):
            for raw in self.rfile:
                line = raw.decode("utf-8").lstrip("\ufeff").rstrip("\r\n")  # the client starts with a BOM
                print("[server] from %s: %s" % (self.client_address[0], line), flush=True)
                if line == "클라이언트 종료":
                    return
                self.wfile.write((answer(state, line) + "\n").encode("utf-8"))

    class Web(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            if self.path.endswith(os.path.basename(package)):
                with open(package, "rb") as f:
                    body = f.read()
            elif "checkip" in self.path or "checkip" in self.headers.get("Host", ""):
                body = ("<html><body>Current IP Address: %s</body></html>" % self.client_address[0]).encode()
            else:
                return self.send_error(404)
            self.send_response(200)
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    socketserver.ThreadingTCPServer.allow_reuse_address = True
    web = http.server.ThreadingHTTPServer(("127.0.0.1", state.http_port), Web)
    threading.Thread(target=web.serve_forever, daemon=True).start()
    print("[server] listening on 127.0.0.1:7070, HTTP on 127.0.0.1:%d; PCs %s, version %s %s, flag %s"
          % (state.http_port, ",".join(state.pc), state.version, state.name, state.flag), flush=True)
    try:
        socketserver.ThreadingTCPServer(("127.0.0.1", 7070), Client).serve_forever()
    finally:
        shutil.rmtree(folder)


def push(flag):
    with socket.create_connection(("127.0.0.1", 5002)) as s, s.makefile("rw", encoding="utf-8") as f:
        f.write("CHANGE_MODE_STATUS_FLAG," + flag + "\n")
        f.flush()
        print("[server] " + f.readline().lstrip("\ufeff").rstrip("\r\n"), flush=True)


parser = argparse.ArgumentParser()
commands = parser.add_subparsers(dest="command", required=True)
s = commands.add_parser("serve")
s.add_argument("--pc", default="PC0001", type=lambda v: v.split(","), help="registered PC ids, comma separated")
s.add_argument("--version", default="100", help="recommended client version id")
s.add_argument("--name", default="Demo", help="recommended package name (BoraTelescope_<name>)")
s.add_argument("--flag", default="1010101", help="recommended mode flag")
s.add_argument("--http-port", default=8070, type=int)
p = commands.add_parser("push")
p.add_argument("flag")
args = parser.parse_args()
serve(args) if args.command == "serve" else push(args.flag)
