# Stand-in for the inNote update server, which can't be had here: serves one version and its
# changelog as plain text (version on the first line, changelog on the rest) on 127.0.0.1.
# Usage: python3 server.py PORT VERSION "CHANGELOG"
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

port, version, changelog = int(sys.argv[1]), sys.argv[2], sys.argv[3]
body = f"{version}\n{changelog}".encode("utf-8")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", port), Handler).serve_forever()
