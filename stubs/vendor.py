#!/usr/bin/env python3
"""Stand-in for the vendor's web service, not the real one, on 127.0.0.1 (--port):
GetAMCDetails is a licence check and always refuses (Status "0", a ToDate already past);
BackUpTaken records the OrgId and date it is sent and answers with what it recorded;
generate_204 answers the program's internet check."""
import argparse, datetime, json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

recorded = []


class Handler(BaseHTTPRequestHandler):
    def log_message(self, format, *args):
        pass

    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path == "/generate_204":
            self.send_response(204)
            self.end_headers()
            return
        if url.path == "/GetAMCDetails":
            today = datetime.date.today()
            body = [{"FromDate": str(today - datetime.timedelta(days=366)), "ToDate": str(today - datetime.timedelta(days=1)), "Status": "0"}]
        elif url.path == "/BackUpTaken":
            recorded.append({"OrgId": query.get("OrgId"), "date": query.get("date")})
            body = recorded[-1]
        else:
            self.send_error(404)
            return
        data = json.dumps(body).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=18080)
    ThreadingHTTPServer(("127.0.0.1", parser.parse_args().port), Handler).serve_forever()
