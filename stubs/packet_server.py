#!/usr/bin/env python3
"""Stand-in of the update web server that LibX.AppPacket reads; not the real server.

Usage: python3 stubs/packet_server.py FOLDER PORT
Serves FOLDER on 127.0.0.1:PORT. Files are sent as they are (PRODUCT/version.xml,
PRODUCT/SUB/VERSION.txt, PRODUCT/SUB/PACKET.zip). PRODUCT/appPacket.php is built from the
files found under each sub-product folder of PRODUCT, in name order:
<SUB name>FILE</SUB name> and <SUB size>BYTES</SUB size>.
"""
import os
import sys
import urllib.parse
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer


class Handler(SimpleHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path).strip("/")
        product, _, page = path.rpartition("/")
        if page != "appPacket.php":
            return super().do_GET()
        folder = os.path.join(self.directory, product)
        if not product or not os.path.isdir(folder):
            return self.send_error(404)
        lines = []
        for sub in sorted(os.listdir(folder)):
            sub_folder = os.path.join(folder, sub)
            if os.path.isdir(sub_folder):
                for name in sorted(os.listdir(sub_folder)):
                    size = os.path.getsize(os.path.join(sub_folder, name))
                    lines.append(f"<{sub} name>{name}</{sub} name><br>")
                    lines.append(f"<{sub} size>{size}</{sub} size><br>")
        body = "\n".join(lines).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    root, port = sys.argv[1], int(sys.argv[2])
    server = ThreadingHTTPServer(("127.0.0.1", port), lambda *a: Handler(*a, directory=root))
    print(f"serving {root} on http://127.0.0.1:{port}/", flush=True)
    server.serve_forever()
