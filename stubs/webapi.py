"""Stand-in for the product's web API: the server that GARTALIN.Client.Core's ApiObjectBase posts to.

Python 3 standard library only, on 127.0.0.1. It answers what SoftLoad asks and nothing more:
POST /SoftAttribute/GetAttributeInfo gives {"Data": {"SoftAttributeData": {...}, "UpdateData": {...}}},
built from a JSON data file of the same two parts. UpdateData is left out when the file holds none.
Anything else gets 404.

Usage: python3 stubs/webapi.py <port> <data file>   (port 0 takes a free one; the first line printed names it)
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

SOFT_FIELDS = ("SAID", "SoftName", "SoftNewVersion", "SoftTitle", "CreateTime", "OfficialUrl")
UPDATE_FIELDS = ("PackDownUrl", "UpdateTitle", "UpdateVersion", "UpdateState", "UpdateMode", "UnzipPath",
                 "CompleteRun", "CompleteIsDeletePack", "PackName", "AbnormalOpenUrl", "IsMustUpdate", "UpdateMsg")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path != "/SoftAttribute/GetAttributeInfo":
            self.send_error(404)
            return
        with open(self.server.data_file, encoding="utf-8") as f:
            data = json.load(f)
        reply = {"SoftAttributeData": {k: v for k, v in data["SoftAttributeData"].items() if k in SOFT_FIELDS}}
        if data.get("UpdateData"):
            reply["UpdateData"] = {k: v for k, v in data["UpdateData"].items() if k in UPDATE_FIELDS}
        body = json.dumps({"Data": reply}, ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.send_error(404)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.data_file = sys.argv[2]
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
